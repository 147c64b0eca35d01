using UnityEngine;

/// <summary>
/// 声音的编号: the sounds that are played by name rather than by number.
/// </summary>
public enum Sounds
{
    QuanKaiShi = 3,
    PengZhuang = 4
}

/// <summary>
/// 声音管理: plays the numbered sounds of Resources/Sounds at the current volume.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    private AudioSource source;
    private AudioClip[] sounds;
    private float volume = 1;

    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        sounds = Resources.LoadAll<AudioClip>("Sounds");
    }

    public void PlaySound(int index, float pitch = 1)
    {
        source.pitch = pitch;
        source.PlayOneShot(sounds[index], volume);
    }

    /// <summary>
    /// 0 is silent.
    /// </summary>
    public void ChangeSoundVolume(float value)
    {
        volume = value;
    }
}
