/*
 * Moves an object back and forth between its start position and start + V3, using one DOTween move
 * played forwards and backwards, with a Tranform_JianGeTime pause at each end.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CannonShot_GoBackTranformCol : MonoBehaviour {
    [Header("位移过程的时间")]
    public float Tranform_Time = 3f;

    [Header("位移的终点位")]
    public Vector3 V3;

    [Header("位移时间间隔")]
    public float Tranform_JianGeTime = 2f;

    private bool isZheng;
    private Tweener tweener;

    // Use this for initialization
    void Start () {
        StartCoroutine("TranformObj");
    }

    // Update is called once per frame
    void Update () {

    }

    IEnumerator TranformObj()
    {
        // The end point is fixed from the position at Start. SetAutoKill(false) lets the same
        // tween be reused for every leg.
        tweener = transform.DOMove(transform.position + V3, Tranform_Time, false).SetAutoKill(false);
        // Starts false because the tween is already playing forward, so the first toggle plays it
        // backwards to the start.
        isZheng = false;
        while (true)
        {
            yield return new WaitForSeconds(Tranform_Time + Tranform_JianGeTime);
            if (isZheng)
            {
                tweener.PlayForward();
                isZheng = false;
            }
            else
            {
                tweener.PlayBackwards();
                isZheng = true;
            }
        }
    }
}
