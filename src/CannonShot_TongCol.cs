/*
 * Goal container that counts balls entering its trigger. Each ball plays a pitch-rising sound, an
 * optional vibration, a ring animation and a splash effect. Its "TX" child effect turns on when
 * the count reaches the required number.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class CannonShot_TongCol : MonoBehaviour
{
    [Header("当前此桶过关球数量")]
    public int CurrentPassBallCounts;

    [Header("需要通关小球数")]
    public int NeedBallCounts;

    private Animator animator;
    private CannonShot_GameData data;
    private Transform shui;

    // Start is called before the first frame update
    void Start()
    {
        animator = transform.GetComponentInChildren<Animator>();
    }

    private void OnEnable()
    {
        // Hides the completion effect each time the object is enabled.
        transform.Find("TX").gameObject.SetActive(false);
        data = Singleton<CannonShot_DataManager>.Instance.data;
    }
    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Time of the previous ball entry; used to tell whether balls are arriving in quick
    /// succession.
    /// </summary>
    private float LastTime;
    private float EnterTongPitch=1;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Ball")
        {
            CurrentPassBallCounts++;
            // Balls entering within one second of each other raise the pitch by 0.05; a longer gap
            // resets it. For example, three balls 0.3 s apart play at 1.00, 1.05 and 1.10.
            if (Time.time - LastTime > 1f)
            { 
                EnterTongPitch=1; 
            }
            else
            {
                EnterTongPitch += 0.05f;
            }
            AudioManager.Instance.PlaySound(2, EnterTongPitch);
            if (data.isShake)
            {
                lygame.LyGames.vibrate(10);
            }
            animator.Play("yuan", 0);
            shui = PathologicalGames.PoolManager.Pools["TX"].Spawn("shui");
            // Rotated −90° about x and placed at the container's position.
            shui.transform.rotation = Quaternion.Euler(-90, 0, 0);
            shui.transform.position = transform.position;
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            // Restarts the ring animation from the beginning if its previous run has finished.
            if (info.IsName("yuan") && info.normalizedTime >= 1.0f)
            {
                animator.Play("yuan", 0, 0f);
            }
            // Equality fires the effect only on the exact ball that reaches the target, not on
            // later ones.
            if (CurrentPassBallCounts == NeedBallCounts)
            {
                transform.Find("TX").gameObject.SetActive(true);
            }
            LastTime = Time.time;
        }
    }
}
