/*
 * While enabled, listens for EasyTouch simple taps and turns a tapped object named "Cube" red. The
 * previously highlighted cube goes back to a fixed colour first, so this component leaves only the
 * last tapped cube red.
 */
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public class CubeSelect : MonoBehaviour 
	{
		private GameObject cube;

		// Subscribe to events
		void OnEnable()
		{
			EasyTouch.On_SimpleTap += On_SimpleTap;
		}
		
		// Unsubscribe
		void OnDisable()
		{
			EasyTouch.On_SimpleTap -= On_SimpleTap;
		}

		void Start(){
			cube = null;
		}

		private void On_SimpleTap(Gesture gesture)
		{
			if ( gesture.pickedObject != null){
				if ( gesture.pickedObject.name == "Cube"){
					// The reset must run before cube is reassigned, or the earlier cube's
					// reference is lost and it stays red.
					ResteColor();
					cube = gesture.pickedObject;					
					cube.GetComponent<Renderer>().material.color = Color.red;
				}
			}			
		}

        private void ResteColor() {
            if (cube != null)
            {
                cube.GetComponent<Renderer>().material.color = new Color(0.23529412f, 0.56078434f, 0.7882353f);
            }
        }
	}
}
