/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public class Ball : MonoBehaviour 
	{
	}
}
