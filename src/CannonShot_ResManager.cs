/*
 * Thin wrappers around Resources.Load and LoadAll. Each one adds a fixed folder prefix to the
 * name, and paths are relative to a Resources folder with no file extension. Single loads give
 * null when nothing is found. LoadAll gives every sprite under the folder, including the parts of
 * sliced textures. LoadDataConfig returns the raw bytes of a TextAsset, for binary tables such as
 * the level config.
 */
using UnityEngine;

public class CannonShot_ResManager : Singleton<CannonShot_ResManager>
{
    /// <summary>
    /// 加载资源
    /// </summary>
    public GameObject LoadeGameObjectPrefabs(string name)
    {
        return Resources.Load<GameObject>(name);
    }

    public GameObject LoadGunSkin(string name)
    {
        return Resources.Load<GameObject>("Prefabs/GunSkin/" + name);
    }

    public GameObject LoadSkin(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PlayerSkin/" + name);
    }

    public GameObject LoadWeapon(string WeaponName)
    {
        return Resources.Load<GameObject>("Prefabs/Weapon/" + WeaponName);
    }

    public Material LoadeMaterial(string name)
    {
        return Resources.Load<Material>("Materials/" + name);
    }

    public Sprite LoadSprits(string name)
    {
        return Resources.Load<Sprite>("UI/" + name);
    }

    /// <summary>
    /// Finds sprites in "UI/CS_BallSkin" and anything below it.
    /// </summary>
    public Sprite[] LoadBallSprits()
    {
        return Resources.LoadAll<Sprite>("UI/CS_BallSkin");
    }

    public Sprite[] LoadGunSprits()
    {
        return Resources.LoadAll<Sprite>("UI/CS_GunSkin");
    }

    public Sprite[] LoadGunMaskSprits()
    {
        return Resources.LoadAll<Sprite>("UI/CS_ULockGunSkin");
    }

    public Sprite[] LoadGunBgSprits()
    {
        return Resources.LoadAll<Sprite>("UI/CS_GunSkin_Wai");
    }

    public Sprite[] LoadGunSkinSprits()
    {
        return Resources.LoadAll<Sprite>("UI/CS_GunSkin_Nei");
    }


    public Sprite[] LoadBulletSkinSprits()
    {
        return Resources.LoadAll<Sprite>("UI/CS_ULockBallSkin");
    }

    /// <summary>
    /// A missing asset logs two errors, one here and one below, and returns null.
    /// </summary>
    public byte[] LoadDataConfig(string path)
    {
        byte[] result = null;
        TextAsset config = Resources.Load<TextAsset>(path);
        if (config != null)
            result = config.bytes;
        else
            Debug.LogError("Cannot find data config, path: " + path);
        // A TextAsset that is present always yields a byte array, so this check fails only when
        // the asset was missing.
        if (result != null)
            return result;

        Debug.LogError("Cannot find data in path: " + path);
        return null;
    }

    protected override void Init()
    {

    }

    protected override void UnInit()
    {

    }
}
