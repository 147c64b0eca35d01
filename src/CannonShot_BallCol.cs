/*
 * Runs one pooled ball, from the moment the "Ball" pool enables it until it is despawned back to
 * that pool. On enable it resets its state, adds itself to CannonShot_GameCol.Balls and starts a
 * once-per-second check that despawns it after it leaves the camera's view. It also despawns the
 * ball after 3 seconds of near-stillness or on touching a "Destroy" or "TongDi" trigger. A
 * "TongDi" hit adds to the score, tests every tong against the level's WinCount and may fly star
 * effects to the UI. On disable it clears its timer, resets itself for reuse and, 0.2 seconds
 * later, leaves Balls and may end the level.
 */
using DG.Tweening;
using PathologicalGames;
using Timers;
using UnityEngine;
using UnityEngine.Events;

public class CannonShot_BallCol : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake so OnEnable can switch gravity back on before any physics runs.
    /// </summary>
    private Rigidbody rigid;
    [Header("小球标号")]
    public int Index;
    /// <summary>
    /// Seconds spent below 0.1 speed; reset to 0 on enable and whenever the ball moves faster
    /// again.
    /// </summary>
    [Header("小球碰到遮挡物的持续时间")]
    public float StayTime;
    /// <summary>
    /// Set by a "Feng" trigger; FixedUpdate pushes the ball along FengObj.right with fengForce only
    /// while this is true.
    /// </summary>
    bool IsFeng;
    int fengForce;
    Transform FengObj;
    CannonShot_GameData data;

    private Timer timer;
    private PhysicMaterial material;

    Transform Star1;
    Transform Star2;
    Vector3 v3;
    Vector3 v2;

    private void Awake()
    {
        // Loaded once per instance; OnEnable puts it back on the SphereCollider each time the ball
        // is reused.
        material = Resources.Load("Material/ElasticityMaterial_Ball") as PhysicMaterial;
        rigid = GetComponent<Rigidbody>();
    }
    private void OnEnable()
    {
        StayTime = 0;
        DesTime = 0;
        rigid.useGravity= true;
        // This must pair with the delayed Remove in RemoveBall, because an empty Balls list is how
        // the end of a level is found.
        MonoSingleton<CannonShot_GameCol>.Instance.Balls.Add(gameObject);

        // Checked once a second, not every frame; the handle is kept so OnDisable can clear it.
        timer= MonoSingleton<TimersManager>.Instance.SetLoopableTimer(this, 1f, () => { IsXiangJi(); });
        transform.localScale = new Vector3(1.2f,1.2f,1.2f);
        data=Singleton<CannonShot_DataManager>.Instance.data;
        transform.GetComponent<SphereCollider>().center = new Vector3(0,0,0);
        transform.GetComponent<SphereCollider>().material = material;
    }




    void IsXiangJi()
    {
        // Viewport space runs 0 to 1 across the visible area, so x = 1.05 means the ball is just
        // past the right edge.
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(transform.position);
        if (screenPoint.x < 0 || screenPoint.x > 1 ||
        screenPoint.y < 0 || screenPoint.y > 1)
        {
            print("超出屏幕wai");
            PoolManager.Pools["Ball"].Despawn(transform);
        }
    }

    void FixedUpdate()
    {
        if (IsFeng)
        {
            rigid.AddForce(FengObj.right * fengForce, ForceMode.Acceleration);
        }
    }

    private void Update()
    {
        // Example: at 60 fps, StayTime grows by about 0.0167 per still frame and passes 3 after
        // about 180 frames, and then the ball is despawned.
        if (rigid.velocity.magnitude < 0.1f)
        {
            StayTime += Time.deltaTime;
            if (StayTime >= 3)
            {
                PoolManager.Pools["Ball"].Despawn(transform);
            }
        }
        else
        {
            StayTime = 0;
        }
        // Keeps the ball in the z = 0 plane whatever the physics did this frame.
        transform.position=new Vector3(transform.position.x,transform.position.y,0);
    }

    /// <summary>
    /// Walks the tongs in step with the WinCount entries, so the k-th valid tong is checked against
    /// WinCount[k].
    /// </summary>
    int PassIndex;//后面用于 判断需要几个到达终点
    bool isPass;//用于判断是否可以是否过关 完成
    private void OnTriggerEnter(Collider other)
    {
        PassIndex = 0;
        isPass = true;
        if (other.tag == "Destroy")
        {
            PoolManager.Pools["Ball"].Despawn(transform);
        }


        //判断是否可以得到同
        if (other.tag == "TongDi")
        {
            // Every ball that reaches a TongDi counts, whether or not the level is now passed.
            Singleton<CannonShot_DataManager>.Instance.currentCount++;
            MonoSingleton<CannonShot_GamePanel>.Instance.UpdateTongUI();

            // Only entries that exist and carry CannonShot_TongCol move PassIndex forward.
            // Example: WinCount {3,2} with tongs holding 3 and 1 balls makes the second test fail,
            // so isPass becomes false.
            foreach (var item in MonoSingleton<CannonShot_GameCol>.Instance.Tongs)
            {
                if (item && item.GetComponent<CannonShot_TongCol>())
                {
                    if (item.GetComponent<CannonShot_TongCol>().CurrentPassBallCounts < Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigData(MonoSingleton<CannonShot_GameCol>.Instance.lvIndex).WinCount[PassIndex])
                    {
                        isPass = false;
                    }
                    PassIndex++;
                }
            }

            if (isPass)
            {
                MonoSingleton<CannonShot_GamePanel>.Instance.ActiveStarUI();
                // Stars fly only once currentCount is above the panel's winCount.
                if (Singleton<CannonShot_DataManager>.Instance.currentCount > MonoSingleton<CannonShot_GamePanel>.Instance.winCount)
                {
                    // The local star1 is what the lambda captures, so the OnComplete despawns the
                    // star from this call even after the Star1 field is overwritten.
                    Transform star1 = Star1 = PoolManager.Pools["TX"].Spawn("star");
                    // Starts the star at a random point within radius 3 of the tong, in x and y
                    // only.
                    Vector2 vv = Random.insideUnitCircle * 3;
                    Star1.position = new Vector3(other.transform.position.x + vv.x, other.transform.position.y + vv.y, other.transform.position.z);
                    v3 = MonoSingleton<CannonShot_GamePanel>.Instance.starImg[MonoSingleton<CannonShot_GamePanel>.Instance.index].transform.position;
                    // The UI star's world position goes to screen space through UICamera, then
                    // back onto that RectTransform's plane as Camera.main sees it, so the 3D star
                    // lands where the icon is drawn.
                    v2 = MonoSingleton<CannonShot_GamePanel>.Instance.UICamera.WorldToScreenPoint(v3);
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(MonoSingleton<CannonShot_GamePanel>.Instance.starImg[MonoSingleton<CannonShot_GamePanel>.Instance.index].transform as RectTransform, v2, Camera.main, out v3);
                    // Moves 1.5 in front along z over 1.2 s, easing in sharply, then goes back to
                    // the "TX" pool.
                    Star1.transform.DOMove(v3 + new Vector3(0, 0, -1.5f), 1.2f).SetEase(Ease.InQuint).OnComplete(() =>
                    {
                        PoolManager.Pools["TX"].Despawn(star1);
                    });

                    Transform star2 = Star2 = PoolManager.Pools["TX"].Spawn("star");
                    Vector2 vv1 = Random.insideUnitCircle * 3;
                    Star2.position = new Vector3(other.transform.position.x + vv1.x, other.transform.position.y + vv1.y, other.transform.position.z);
                    v3 = MonoSingleton<CannonShot_GamePanel>.Instance.starImg[MonoSingleton<CannonShot_GamePanel>.Instance.index].transform.position;
                    v2 = MonoSingleton<CannonShot_GamePanel>.Instance.UICamera.WorldToScreenPoint(v3);
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(MonoSingleton<CannonShot_GamePanel>.Instance.starImg[MonoSingleton<CannonShot_GamePanel>.Instance.index].transform as RectTransform, v2, Camera.main, out v3);
                    MonoSingleton<CannonShot_GamePanel>.Instance.UpdateUI();
                    Star2.transform.DOMove(v3 + new Vector3(0, 0, -1.5f), 1.2f).SetEase(Ease.InQuint).OnComplete(() =>
                    {
                        PoolManager.Pools["TX"].Despawn(star2);
                    });
                }
                
            }
            // Despawned after scoring, whether or not the pass check succeeded.
            PoolManager.Pools["Ball"].Despawn(transform);
        }

        //是否触碰到风扇
        if (other.tag == "Feng")
        {
            // Reads the force once on entry; OnTriggerExit only clears IsFeng.
            IsFeng = true;
            FengObj = other.transform;
            fengForce=   FengObj.GetComponent<CannonShot_FengShanCol>().FengForce;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Feng")
        {
            IsFeng = false;

        }
    }


    float DesTime;

    private void OnCollisionEnter(Collision collision)
    {
        //弹床效果
        if (collision.transform.tag == "TanChuang")
        {
            // A bounce bed plays QuanKaiShi and vibrates when data.isShake is on; any other hit
            // plays PengZhuang.
            AudioManager.Instance.PlaySound((int)Sounds.QuanKaiShi, 1);
            if (data.isShake)
            {
                lygame.LyGames.vibrate(10, -1);
            }
            
            

        }
        else
        {
            AudioManager.Instance.PlaySound((int)Sounds.PengZhuang, 1);
        }

    }
    private void OnCollisionExit(Collision collision)
    {
        
        if (collision.transform.tag == "TanChuang")
        {
            // Scales the speed with which the ball leaves the bed. Example: BouncyValue 1.5 turns
            // a speed of 4 into 6. The parent must hold CannonShot_BouncyBedCol, with an Animator
            // on its second child.
            rigid.velocity *= collision.transform.parent.GetComponent<CannonShot_BouncyBedCol>().BouncyValue;
            // Restarts "dianzi" on layer 0 from normalized time 0, even if it is already playing.
            collision.transform.parent.GetChild(1).GetComponent<Animator>().Play("dianzi",0,0);
        }
    }

    private void OnCollisionStay(Collision collision)
    {


    }

    private void OnDisable()
    {
        // Cancels any earlier pending RemoveBall, so only the one scheduled below is left.
        CancelInvoke();
        MonoSingleton<TimersManager>.Instance.ClearTimer(timer.Delegate());
        IsFeng = false;
        // Puts the ball at the origin and asleep with no gravity, ready for the next spawn.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        rigid.Sleep();
        rigid.useGravity = false;
        Invoke("RemoveBall", 0.2f);

    }

    void RemoveBall()
    {
        // The level check runs only while playing, with Balls empty and CurrentBallCount at 0, so
        // the last ball to settle triggers PanDuanIsPass.
        MonoSingleton<CannonShot_GameCol>.Instance.Balls.Remove(this.gameObject);
        //如何球都已经从第三方队列里面消失了 说明最后一个球也滑行完毕 游戏失败
        if ( MonoSingleton<CannonShot_GameCol>.Instance.IsPlaying && MonoSingleton<CannonShot_GameCol>.Instance.Balls.Count == 0 &&
            MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount == 0)
        {
            print("最后一个球用 检测关卡方法");
            MonoSingleton<CannonShot_GameCol>.Instance.PanDuanIsPass();
        }
    }
}
