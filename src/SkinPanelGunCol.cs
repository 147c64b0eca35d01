/*
 * While enabled, fires a pooled ball from the first child's position every FireJiange seconds and
 * replays the "P" animation with each shot. On disable, it clears the loop timer.
 */
using PathologicalGames;
using Timers;
using UnityEngine;

public class SkinPanelGunCol : MonoBehaviour
{
    [Header("发射力度")]
    public int Force = 500;
    [Header("开炮间隔")]
    public float FireJiange = 0.5f;
    private Transform firePos;
    private CannonShot_GameData data;
    private Transform ball;

    private Timer timer;

    private Animator animator;
    void OnEnable()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
        firePos = transform.GetChild(0);
        animator = gameObject.GetComponent<Animator>() ;
        timer = MonoSingleton<TimersManager>.Instance.SetLoopableTimer(this, FireJiange,() =>
        {
            animator.Play("P",0,0);
            // Pool names are "Ball", then currentBulletID + 1, a dot, and 1 to 3; the integer
            // Random.Range excludes 4, so ID 0 gives Ball1.1 to Ball1.3.
            ball = PoolManager.Pools["BallSkin"].Spawn("Ball" + ((data.currentBulletID + 1) + "." + UnityEngine.Random.Range(1, 4)));
            ball.gameObject.SetActive(true);
            ball.position = firePos.position;
            ball.rotation = Quaternion.identity;
            // A reused ball may keep velocity from its last flight. The force keeps only the x and
            // y of the barrel's forward direction.
            ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
            ball.GetComponent<Rigidbody>().AddForce(new Vector3(firePos.forward.x, firePos.forward.y) * Force);

        });
    }

    public void OnDisable()
    {
        if (timer!=null)
            MonoSingleton<TimersManager>.Instance.ClearTimer(timer.Delegate());
    }

}
