/*
 * Key pickup in the level. When a ball touches it, it records the key for this level, raises the
 * key count and saves. It then flies the key to the matching key slot in the UI and destroys
 * itself; a two-second timer destroys it as a backup.
 */
using DG.Tweening;
using UnityEngine;

public class CannonShot_YaoShiCol : MonoBehaviour
{
    private CannonShot_GameData data;
    private Transform uiKey;
    private Vector3 v3;
    private Vector2 v2;
    // Start is called before the first frame update
    void Start()
    {
        data = Singleton<CannonShot_DataManager>.Instance.data;
    }

    // Update is called once per frame
    void Update()
    {

    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Ball")
        {
            // Turning the collider off stops further balls from triggering the pickup again.
            transform.GetComponent<Collider>().enabled = false;
            AudioManager.Instance.PlaySound(5, 1);
            //创建瞬移
            v3 = MonoSingleton<CannonShot_GamePanel>.Instance.keyImg[data.keyCount].transform.position;
            v2 = MonoSingleton<CannonShot_GamePanel>.Instance.UICamera.WorldToScreenPoint(v3);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(MonoSingleton<CannonShot_GamePanel>.Instance.keyImg[data.keyCount].transform as RectTransform, v2, Camera.main, out v3);
            data.isNoKey[data.currentLv] = true;
            data.keyCount++;
            Singleton<CannonShot_DataManager>.Instance.SaveByJson();
            // Backup destroy in case the tween callback has not destroyed the key by then.
            Invoke("DesKey", 2);
            // The −1.5 z offset keeps the key in front while it flies for one second.
            transform.DOMove(v3+new Vector3(0,0,-1.5f), 1).OnComplete(() =>
            {
                AudioManager.Instance.PlaySound(6, 1);
                MonoSingleton<CannonShot_GamePanel>.Instance.UpdateKeyInfo();
                // keyCount was already increased, so keyCount−1 is the slot just filled.
                MonoSingleton<CannonShot_GamePanel>.Instance.keyImg[data.keyCount - 1].GetComponent<Animator>().Play("x", 0, 0);
                Destroy(gameObject);
            });
        }
    }
    private void DesKey()
    {
        // Unity's overloaded check is false once the object has been destroyed by the tween
        // callback.
        if (gameObject)
        {
            Destroy(gameObject);
        }
    }
}
