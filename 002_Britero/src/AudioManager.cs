using UnityEngine;
using Britero.Core;

/// <summary>
/// Plays the music and the sound effects, and keeps their on/off switches in PlayerPrefs (saved
/// by whoever changes them). Clips load from "audio/music/" and "audio/sound/".
/// </summary>
public class AudioManager
{
    private const string k_keyEnableBgm = "enable_bgm";
    private const string k_keyEnableSfx = "enable_sfx";

    private static AudioManager s_instance;

    private AudioSource m_bgmSource;
    private AudioSource m_sfxSource;
    private string m_bgmName;       // the music asked for last, played again when music is switched on
    private bool m_isEnableBgm;
    private bool m_isEnableSfx;

    private AudioManager()
    {
        GameObject obj = new GameObject("AudioManager");
        Object.DontDestroyOnLoad(obj);
        m_bgmSource = obj.AddComponent<AudioSource>();
        m_bgmSource.loop = true;
        m_sfxSource = obj.AddComponent<AudioSource>();

        // Both are on until the player switches them off.
        m_isEnableBgm = PlayerPrefs.GetInt(k_keyEnableBgm, 1) == 1;
        m_isEnableSfx = PlayerPrefs.GetInt(k_keyEnableSfx, 1) == 1;
    }

    public static AudioManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new AudioManager();
            }
            return s_instance;
        }
    }

    public bool IsEnableBgm
    {
        get { return m_isEnableBgm; }
        set
        {
            m_isEnableBgm = value;
            PlayerPrefs.SetInt(k_keyEnableBgm, value ? 1 : 0);
            if (value)
            {
                if (m_bgmName != null)
                {
                    PlayBGM(m_bgmName);
                }
            }
            else
            {
                m_bgmSource.Stop();
            }
        }
    }

    public bool IsEnableSfx
    {
        get { return m_isEnableSfx; }
        set
        {
            m_isEnableSfx = value;
            PlayerPrefs.SetInt(k_keyEnableSfx, value ? 1 : 0);
        }
    }

    // Loops the music; with music off it is only remembered.
    public void PlayBGM(string name)
    {
        m_bgmName = name;
        if (!m_isEnableBgm)
        {
            return;
        }
        m_bgmSource.clip = Utils.AssetBundleLoad<AudioClip>("audio/music/" + name);
        m_bgmSource.Play();
    }

    public void PlaySoundEffect(string name)
    {
        if (!m_isEnableSfx)
        {
            return;
        }
        AudioClip clip = Utils.AssetBundleLoad<AudioClip>("audio/sound/" + name);
        if (clip != null)
        {
            m_sfxSource.PlayOneShot(clip);
        }
    }

    // The fanfare for a new fighter, one per rating.
    public void PlaySoundGetFighter(int rating)
    {
        PlaySoundEffect("ui/get_fighter_" + rating);
    }
}
