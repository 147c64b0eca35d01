/*
 * Controls one cannon. Fire starts a FireBall coroutine that shoots pooled balls from firePos
 * until StopFire is called, this gun's CurrentBallCounts runs out, or the shared CurrentBallCount
 * on CannonShot_GameCol reaches zero. firePos and animator are set by CannonShot_GameCol when it
 * attaches a gun model. Each shot spawns smoke and a ball, pushes the ball, decrements both
 * counters and refreshes the gun UI. In rotating mode, Update spins the gun around AroundPos and
 * marks it as pressed for the trajectory preview.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class CannonShot_GunCol : MonoBehaviour
{
    //发射力度
    [Header("发射力度")] 
    public int Force = 500;
    //旋转速度
    [Header("旋转速度")] 
    public float RotateSpeed = 30;
    // 当前炮剩余的子弹数量
    [Header("当前炮剩余的子弹数量")] 
    public int CurrentBallCounts = 50;
    // 开炮间隔
    [Header("开炮间隔")] 
    public float FireJiange = 0.3f;
    // 开炮间隔跨度
    [Header("开炮间隔跨度")] 
    public float FireKuaDu = 0.02f;
    
    // 发射位置
    [Header("发射位置")][HideInInspector] 
    public Transform firePos;
    /// <summary>
    /// These are read once by the trajectory preview at its Start; isGunRotate also makes Update
    /// spin the gun.
    /// </summary>
    public bool isBallMove;
    public bool isGunRotate;
    // 是否按住了
    public bool isPress;
    // 围绕点
    [Header("围绕点")] 
    public Transform AroundPos;
    
    private CannonShot_GameData data;

    private Transform ball;

    private Transform Yan;
    public Animator animator;
    
    
    // Use this for initialization
    void Start ()
    {
        GunInfo();
        data = Singleton<CannonShot_DataManager>.Instance.data;
    }
    /// <summary>
    /// 获取炮的信息
    /// </summary>
    public void GunInfo()
    {
        // Without a set pivot, the gun turns around its own position.
        if (AroundPos == null)
        {
            AroundPos = transform;
        }
    }

    /// <summary>
    /// A gap of more than 0.5 seconds since this shot resets the fire delay to 0.3.
    /// </summary>
    private float LastFireTime;
    private Vector3 v3Yan;
    // Update is called once per frame
    void Update () {
        if (isGunRotate)
        {
            // While rotating, isPress stays true every frame, and the preview relies on it to keep
            // relaunching its guide ball.
            isPress = true;
            transform.RotateAround(AroundPos.position, -Vector3.forward, RotateSpeed * Time.deltaTime);
            return;
        }
        isPress = false;
        
    }

    public void Fire()
    {
        // Starting to fire marks the level as in play, which PassLv requires.
        MonoSingleton<CannonShot_GameCol>.Instance.IsPlaying = true;
        // Started by name so StopFire can stop it with the same string.
        StartCoroutine("FireBall");
    }

    public void StopFire()
    {
        StopCoroutine("FireBall");
    }

    IEnumerator FireBall()
    {
        // The first shot fires at once, without waiting for the interval.
        if (CurrentBallCounts > 0 && MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount > 0)
        {
            AudioManager.Instance.PlaySound(1);
            
            if (data.isShake)
            {
                lygame.LyGames.vibrate(10, -1);
            }
            animator.Play("P", 0, 0);
            if (Time.time - LastFireTime > 0.5f)
            {
                FireJiange = 0.3f;
            }
            else
            {
                FireJiange -= FireKuaDu;
                Mathf.Clamp(FireJiange, 0.1f, FireJiange);
            }
            LastFireTime = Time.time;
            Yan = PoolManager.Pools["TX"].Spawn("Yan");
            Yan.rotation = firePos.rotation;
            v3Yan = firePos.position;
            // Smoke goes one unit behind the muzzle along its forward and half a unit down along
            // its up.
            v3Yan += firePos.transform.forward * -1;
            Yan.position = v3Yan+ firePos.transform.up * -0.5f;
            // The prefab name is the bullet ID plus 1 and a random variant from 1 to 3, since the
            // upper bound is exclusive. ID 0 gives Ball1.1 to Ball1.3.
            ball = PoolManager.Pools["Ball"].Spawn("Ball" + (data.currentBulletID + 1) +"."+ Random.Range(1,4));
            ball.position = firePos.position;
            ball.rotation = Quaternion.identity;
            ball.gameObject.SetActive(true);
            // Velocity is zeroed so a reused pooled ball does not keep its last motion. The force
            // uses only the X and Y of the muzzle direction, keeping the shot in the plane.
            ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
            ball.GetComponent<Rigidbody>().AddForce(new Vector3(firePos.forward.x, firePos.forward.y) * Force);
            // Index takes the shared count before it drops, so in a 30-ball level the first ball
            // gets 30 and the last gets 1.
            ball.GetComponent<CannonShot_BallCol>().Index = MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount;
            MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount--;
            // 玩家当前炮的子弹数量
            CurrentBallCounts--;
            MonoSingleton<CannonShot_GamePanel>.Instance.UpdateGunUI();
            // When the shared count reaches zero, the settlement button appears two seconds later.
            if (MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount == 0)
            {
                
                Invoke("ActiveJieBtn", 2);
            }
        }
        // LastFireTime is set just before each wait, so the next gap is under 0.5 seconds and the
        // delay keeps falling by FireKuaDu. With the defaults it goes 0.28, 0.26 and so on down to
        // the 0.1 floor. Releasing the button for more than 0.5 seconds starts again at 0.3.
        while (CurrentBallCounts > 0 && MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount > 0)
        {
            if (Time.time - LastFireTime > 0.5f)
            {
                FireJiange = 0.3f;
            }
            else
            {
                FireJiange -= FireKuaDu;
                FireJiange = Mathf.Clamp(FireJiange, 0.1f, FireJiange);
            }
            
            LastFireTime = Time.time;
            yield return new WaitForSeconds(FireJiange);
            AudioManager.Instance.PlaySound(1);
            if (data.isShake)
            {
                lygame.LyGames.vibrate(10, -1);
            }
            animator.Play("P", 0, 0);
            Yan = PoolManager.Pools["TX"].Spawn("Yan");
            Yan.rotation = firePos.rotation;

            v3Yan = firePos.position;
            v3Yan += firePos.transform.forward * -1;
            Yan.position = v3Yan+ firePos.transform.up * -0.5f;
            ball = PoolManager.Pools["Ball"].Spawn("Ball" + (data.currentBulletID + 1) +"."+ Random.Range(1,4));
            ball.gameObject.SetActive(true);
            ball.position = firePos.position;
            ball.rotation = Quaternion.identity;
            ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
            ball.GetComponent<Rigidbody>().AddForce(new Vector3(firePos.forward.x,firePos.forward.y) * Force);
            ball.GetComponent<CannonShot_BallCol>().Index = MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount;
            MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount--;
            // 玩家当前炮的子弹数量
            CurrentBallCounts--;
            MonoSingleton<CannonShot_GamePanel>.Instance.UpdateGunUI();
            if (MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount == 0)
            {
                Invoke("ActiveJieBtn",2);
            }

        }
    }

    /// <summary>
    /// Runs two seconds after the last shared ball is fired.
    /// </summary>
    private void ActiveJieBtn()
    {
        MonoSingleton<CannonShot_GamePanel>.Instance.btnJieSuan.gameObject.SetActive(true);
    }
}
