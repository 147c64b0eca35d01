/*
 * Boots the game. It forces portrait orientation, keeps itself alive across scene loads, sets up
 * the SDK, frame rate and leaderboard, then loads CannonShot_GameScene 0.3 seconds later. Init
 * runs whether or not the signature check passes; a failed check only shows a toast. Because the
 * object persists, its Escape handling and leaderboard retries keep running in the game scene.
 */
using lygame;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CannonShot_GameLoder : MonoBehaviour {


	private float delaty = 0.3f;

    private void Awake()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        DontDestroyOnLoad(this);
        
        if (LyGames.checkSignature())
        {
            Init();
			print("SDK 初始化");
        }
        else
        {
            Init();
            LyGames.showToast("签名无效");
        }
        Invoke("LoadNextScence", delaty);
    }
   

    private void Start() {
       
    }

    private void Init() {

        SdkLoader.init();
        QualitySettings.vSyncCount = 0;
        // With vSync off, targetFrameRate caps rendering at 120 frames per second.
        Application.targetFrameRate = 120;
        
        InitRank();
    }
    
    private void InitRank()
    {
        UserInfo userInfo = new UserInfo();
        // The guest name gets a random suffix from 1000 to 9998, because the int overload excludes
        // 9999.
        userInfo.userName = "游客" + Random.Range(1000, 9999);
        userInfo.sex = 1;
        userInfo.headImgUrl = 1 + "";
        userInfo.score_all = 0 + "";
        userInfo.score_week = 0 + "";
        GameRank.setDefaultUserInfo(Singleton<Const>.Instance.modeId, userInfo);

        // A nonzero retCode schedules a full InitRank retry after 60 seconds, repeating until an
        // update succeeds.
        GameRank.updateRankInfo(Singleton<Const>.Instance.modeId, "all", delegate (int retCode) {
            Debug.Log("UpdateRankInfo retCode: " + retCode);
            if (retCode != 0)
            {
                StartCoroutine(UpdateRankInfoDelay());
            }
        });
    }

    System.Collections.IEnumerator UpdateRankInfoDelay()
    {
        yield return new WaitForSeconds(60);
        InitRank();
    }

    private void LoadNextScence()
    {
        SceneManager.LoadScene("CannonShot_GameScene");
    }


    // Update is called once per frame
    void Update () {
      
		// Escape is the Android back button. The game quits only after the exit dialog is
		// confirmed.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnGameExit ();
			}
		}
    }
    
    public void OnGameExit()
    {
        LyGames.openExitGame(delegate(bool isConfirmExit) {
            if (isConfirmExit)
            {
                Application.Quit();
            }
        });
    }
}
