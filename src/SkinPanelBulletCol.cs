/*
 * On each enable, resets local scale to one and despawns this object back to the "BallSkin" pool
 * three seconds later.
 */
using PathologicalGames;
using UnityEngine;

public class SkinPanelBulletCol : MonoBehaviour
{
    private void OnEnable()
    {
       //开启一个三秒计时器，三秒后回收对象
        Invoke("HuiShou", 3);
        transform.localScale = new Vector3(1, 1, 1);
    }
    private void HuiShou()
    {
        PoolManager.Pools["BallSkin"].Despawn(transform);
    }

}
