/*
 * Gives the player a ten-second chance to continue a failed run. A real-time countdown runs while
 * the revive button pulses. A rewarded ad adds 50 balls to the game controller and its first gun;
 * timing out or giving up opens the fail panel instead.
 */
using System.Collections;
using DG.Tweening;
using lygame;
using UnityEngine;
using UnityEngine.UI;

public class CannonShot_RevivePanel : MonoBehaviour
{
    public GameObject gamePanel;
    public GameObject failPanel;
    public Button reviveBtn;
    public Button giveUpBtn;
    public Transform imgQuan;
    public Text JiShiTxt;
    /// <summary>
    /// Seconds left; reset in OnEnable because disabling the panel stops the countdown partway.
    /// </summary>
    int time = 10;

    void OnEnable()
    {
        time = 10;
        PlayTweenToBig();
        StartCoroutine("JiShi");
    }

    // Use this for initialization
    void Start()
    {
        reviveBtn.onClick.AddListener(ReviveGameByAds);
        giveUpBtn.onClick.AddListener(GiveUpToRevive);
    }

    private void Update()
    {
        // Turns 2.5 degrees per frame, so the spin speed follows the frame rate.
        imgQuan.Rotate(Vector3.back * 2.5f);
    }

    IEnumerator JiShi()
    {
        JiShiTxt.text = time + "";
        while (time >= 0)
        {
            // Real-time waits keep the countdown going even when timeScale is zero. The text shows
            // 10, then 9, and so on, and gives up after ten seconds.
            yield return new WaitForSecondsRealtime(1);
            time--;
            JiShiTxt.text = time + "";
            if (time == 0)
            {
                StopCoroutine("JiShi");
                // GiveUpToRevive disables this object, which also ends the coroutine.
                GiveUpToRevive();
            }
        }
    }

    private void ReviveGameByAds()
    {
        OpenAdResultCallback callback = delegate(bool isSucces)
        {
            if (!isSucces)
            {
                LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };
        OnAdCloseCallback close = delegate(bool isReward)
        {
            Debug.Log(isReward);
            if (isReward)
            {
                // The 50 balls go to both the controller's total and the first gun, when that gun
                // exists, so both counts stay in step.
                MonoSingleton<CannonShot_GameCol>.Instance.CurrentBallCount += 50;
                if (MonoSingleton<CannonShot_GameCol>.Instance.Guns[0] != null)
                {
                    MonoSingleton<CannonShot_GameCol>.Instance.Guns[0].GetComponent<CannonShot_GunCol>()
                        .CurrentBallCounts += 50;
                }

                MonoSingleton<CannonShot_GamePanel>.Instance.UpdateGunUI();
                gameObject.SetActive(false);
            }
        };
        LyAds.openAd(Singleton<Const>.Instance.AdList[10], callback, close);
    }

    private void GiveUpToRevive()
    {
        failPanel.SetActive(true);
        MonoSingleton<CannonShot_GamePanel>.Instance.CloseCurrentPage();
        gameObject.SetActive(false);
    }

    public void PlayTweenToBig()
    {
        reviveBtn.transform.DOScale(1f, 1.5f).SetEase(Ease.InOutCirc)
            .OnComplete(() => { PlayTweenToSmall(); }).Play();
    }

    public void PlayTweenToSmall()
    {
        reviveBtn.transform.DOScale(.85f, 1.5f).SetEase(Ease.InOutCirc)
            .OnComplete(() => { PlayTweenToBig(); }).Play();
    }

    private void OnDisable()
    {
        // Kills the endless ping-pong tween chain and restores full scale so the next showing
        // starts cleanly.
        reviveBtn.transform.DOKill();
        reviveBtn.transform.localScale = new Vector3(1, 1, 1);
    }
}
