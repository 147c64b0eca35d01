/*
 * Drives the main menu panel. Each time it is enabled it reads the shared game data from the data
 * manager and refreshes the coin and level labels, key icons, sign-in visibility, the ad-reward
 * button and the sound and vibration toggles. Start wires the buttons once. Start hides this panel
 * and shows the game panel, the sign and skin buttons open their panels, and the coin and toggle
 * buttons change the same data object and save it as JSON. A toggle shows its state by tinting its
 * button's first child image white for on and grey for off.
 */
using UnityEngine.UI;
using UnityEngine;

public class CannonShot_MainPanel : MonoSingleton<CannonShot_MainPanel>
{
    public Text coinCount;
    public Text currentLv;
    public Button startBtn;
    public Button signBtn;
    public Button skinBtn;

    public Button addCoinsBtn;
    public Button musicBtn;
    public Button vibrationBtn;

    public GameObject signPanel;
    public GameObject skinPanel;
    public GameObject gamePanel;
    public GameObject openBoxPanel;

    public Image[] keyImg;

    /// <summary>
    /// Refers to the data manager's data object itself, so edits here are what SaveByJson writes.
    /// Unity runs OnEnable before Start, so this is set before any button handler can fire.
    /// </summary>
    CannonShot_GameData data;
    

    private bool isOpenMusic = true;
    private bool isOpenShake = true;
    private void OnEnable()
    {
        
        data = Singleton<CannonShot_DataManager>.Instance.data;
        coinCount.text = data.coinsCount.ToString();
        currentLv.text = "" + data.currentLv;
        // Turns on one key icon per key held. For example, keyCount 2 shows keyImg[0] and
        // keyImg[1]. Icons are only switched on here; OnDisable switches them back off.
        for (int i = 0; i < data.keyCount; i++)
        {
            keyImg[i].gameObject.SetActive(true);
        }
        // The sign-in panel and its button are shown or hidden together, depending on whether
        // sign-in is needed for the current mode id.
        if (lygame.GameSign.isNeedSign(Singleton<Const>.Instance.modeId))
        {
            signPanel.SetActive(true);
            signBtn.gameObject.SetActive(true);
        }
        else
        {
            signPanel.SetActive(false);
            signBtn.gameObject.SetActive(false);
        }

        // The reward-coin button appears only if ad slot 4 is ready when the panel is enabled;
        // AddCoinByAds opens that same slot.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[4]))
        {
            addCoinsBtn.gameObject.SetActive(true);
        }
        else
        {
            addCoinsBtn.gameObject.SetActive(false);
        }
        
        // Reapplies the saved sound flag to the audio volume on every enable. Vibration only gets
        // its tint set, because it has no volume to restore.
        if (data.isSound)
        {
            musicBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
            AudioManager.Instance.ChangeSoundVolume(1);
        }
        else
        {
            musicBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
            AudioManager.Instance.ChangeSoundVolume(0);
        }
        if (data.isShake)
        {
            vibrationBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
        }
        else
        {
            vibrationBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
        }
    }
    void Start()
    {
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[7]);
        // Start runs once per component, so these listeners are added only once even though the
        // panel is enabled many times.
        startBtn.onClick.AddListener(() =>
        {
            gamePanel.SetActive(true);
            gameObject.SetActive(false);
        });

        signBtn.onClick.AddListener(() =>
        {
            signPanel.SetActive(true);
        });

        skinBtn.onClick.AddListener(() =>
        {
            skinPanel.SetActive(true);
        });

        //看视频增加金币
        addCoinsBtn.onClick.AddListener(AddCoinByAds);
        musicBtn.onClick.AddListener(SoundCol);
        vibrationBtn.onClick.AddListener(ShakeCol);
    }
    /// <summary>
    /// Opens rewarded ad slot 4. If it fails to open, a toast is shown. Only a close that reports a
    /// reward adds 100 coins (250 becomes 350), then updates the label and saves.
    /// </summary>
    private void AddCoinByAds()
    {
        lygame.OpenAdResultCallback openCallback = (isSucces) =>
        {
            if (isSucces==false) lygame.LyGames.showToast("暂无视频广告，请稍后再试");
        };
        lygame.OnAdCloseCallback closeCallback = (isReward) =>
        {
            if (isReward)
            {
                data.coinsCount+=100;
                coinCount.text = data.coinsCount.ToString();
                Singleton<CannonShot_DataManager>.Instance.SaveByJson();
            }
        };
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[4], openCallback, closeCallback);
    }
    /// <summary>
    /// Flips data.isSound and sets the tint and volume to match: grey and 0 when off, white and 1
    /// when on. It then saves, so the next OnEnable restores the same state.
    /// </summary>
    private void SoundCol()
    {
        if (data.isSound)
        {
            musicBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
            data.isSound = false;
            

            AudioManager.Instance.ChangeSoundVolume(0);


        }
        else
        {
            data.isSound = true;
            musicBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
            AudioManager.Instance.ChangeSoundVolume(1);
            
        }
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
    }
    /// <summary>
    /// Flips the vibration flag and its tint the same way as SoundCol, then saves. It makes no
    /// audio change.
    /// </summary>
    private void ShakeCol()
    {
        if (data.isShake)
        {
            data.isShake = false;
            vibrationBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
            
        }
        else
        {
            data.isShake = true;
            vibrationBtn.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
        }
        Singleton<CannonShot_DataManager>.Instance.SaveByJson();
    }
    /// <summary>
    /// Hides the first three key icons so that the next OnEnable shows exactly keyCount of them.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < 3; i++)
        {
            keyImg[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Left empty, so the MonoSingleton setup and teardown hooks add nothing for this panel.
    /// </summary>
    protected override void Init()
    {
    }

    protected override void UnInit()
    {
    }
}
