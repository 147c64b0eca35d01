/*
 * Rocks an object about its Z axis using one DOTween rotation that is built once and then replayed
 * forwards and backwards.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
public class CannonShot_GoBackRotateCol : MonoBehaviour
{
    [Header("旋转时间")]
    public float RotateTime = 3f;
    [Header("等待时间")]
    public float WaitTime = 2f;
    [Header("旋转角度")]
    public int RoateAngle = 60;
    private bool isForward = true;
    private Tweener tw;

    private void Start()
    {
        StartCoroutine("RotateSelf");
    }

    IEnumerator RotateSelf()
    {
        // The tween targets the starting rotation minus RoateAngle on Z. SetAutoKill(false) keeps
        // it alive after it finishes so it can be replayed.
        tw = transform.DORotate(transform.rotation.eulerAngles - new Vector3(0, 0, RoateAngle), RotateTime, RotateMode.Fast).SetAutoKill(false);
        while (true)
        {
            // Each wait covers one play of RotateTime plus a WaitTime pause, for example 3 + 2 = 5
            // seconds, so each reversal begins after the previous turn has ended.
            yield return new WaitForSeconds(RotateTime + WaitTime);
            if (isForward)
            {
                tw.PlayBackwards();
                isForward = false;
            }
            else
            {
                tw.PlayForward();
                isForward = true;
            }
        }
    }
}
