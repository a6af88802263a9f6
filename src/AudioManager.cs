/*
 * Singleton audio player with one looping source for background music and one non-looping source
 * for sound effects, created as children in Awake. Clips are loaded from Resources under "Audio/"
 * by enum name and cached in a dictionary. The music and sound on/off flags are persisted in
 * PlayerPrefs and default to on. The last requested music is remembered so it can be resumed when
 * music is switched back on or after StopMusic.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager>
{
    /// <summary>
    /// 声音文件存放路径
    /// </summary>
    private const string AudioPath = "Audio/";

    /// <summary>
    /// 声音开关本地存储键值名称
    /// </summary>
    private const string SoundSwitchKey = "SoundSwitchKey";

    /// <summary>
    /// 音乐开关本地存储
    /// </summary>
    private const string MusicSwitchKey = "MusicSwitchKey";

    /// <summary>
    /// 声音池
    /// </summary>
    private Dictionary<AudioName, AudioClip> audioPools;

    /// <summary>
    /// Backing field; assigning the MusicSwitch property instead also starts or stops playback and
    /// saves the value.
    /// </summary>
    private bool musicSwitch;
    
    public bool MusicSwitch
    {
        get
        {
            return musicSwitch;
        }
        set
        {
            musicSwitch = value;
            if (musicSwitch)
            {
                // Resumes whatever music was last requested, since PlayMusic now sees the switch
                // as on.
                PlayMusic(currentMusicClip);
            }
            else
            {
                musicAudioSource.Stop();
                musicAudioSource.clip = null;
            }

            // Stored as 1 or 0; Awake reads it back with a default of 1.
            PlayerPrefs.SetInt(MusicSwitchKey, musicSwitch ? 1 : 0);
        }
    }

    private bool soundSwitch;

    public bool SoundSwitch
    {
        get
        {
            return soundSwitch;
        }
        set
        {
            soundSwitch = value;
            // Turning sounds off only clears the clip; the stored value is still saved below.
            if (!soundSwitch)
            {
                soundAudioSource.clip = null;
            }

            PlayerPrefs.SetInt(SoundSwitchKey, soundSwitch ? 1 : 0);
        }
    }

    /// <summary>
    /// 背景音乐播放源
    /// </summary>
    private AudioSource musicAudioSource;

    /// <summary>
    /// 音效播放源
    /// </summary>
    private AudioSource soundAudioSource;

    /// <summary>
    /// 当前正在播放的音乐片段
    /// </summary>
    private AudioName currentMusicClip;

    /// <summary>
    /// AddChild is an extension whose result supports AddComponent, so both sources are attached as
    /// child objects of this manager.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        musicAudioSource = new GameObject("MusicAudioSource").AddChild(transform).AddComponent<AudioSource>();
        musicAudioSource.playOnAwake = false;
        musicAudioSource.loop = true;

        soundAudioSource = new GameObject("SoundAudioSource").AddChild(transform).AddComponent<AudioSource>();
        soundAudioSource.playOnAwake = false;
        soundAudioSource.loop = false;

        audioPools = new Dictionary<AudioName, AudioClip>();

        // Going through the property runs its setter, so when the saved value is on it first plays
        // currentMusicClip (still the enum's default value) and rewrites the preference; MainBGM
        // then replaces it below.
        MusicSwitch = PlayerPrefs.GetInt(MusicSwitchKey, 1) == 1;
        // Assigned to the field directly, so the SoundSwitch setter's PlayerPrefs write and clip
        // clearing are skipped at startup.
        soundSwitch = PlayerPrefs.GetInt(SoundSwitchKey, 1) == 1;
        if (MusicSwitch == true)
        {
            PlayMusic(AudioName.MainBGM);
        }
    }

    /// <summary>
    /// 关闭音乐
    /// </summary>
    public void StopMusic()
    {
        // Leaves musicSwitch and currentMusicClip unchanged, so BackToMusic can resume the same
        // track later.
        musicAudioSource.Stop();
        musicAudioSource.clip = null;
    }

    /// <summary>
    /// 回到音乐
    /// </summary>
    public void BackToMusic()
    {
        if (musicSwitch)
        {
            PlayMusic(currentMusicClip);
        }
        else
        {
            musicAudioSource.Stop();
            musicAudioSource.clip = null;
        }
    }

    /// <summary>
    /// 播放音乐片段
    /// </summary>
    /// <param name="InName"></param>
    public void PlayMusic(AudioName InName)
    {
        if (MusicSwitch)
        {
            AudioClip ac;
            // A failed load stores null in the cache too, so a missing clip is not looked up in
            // Resources again.
            if (!audioPools.TryGetValue(InName, out ac))
            {
                ac = Resources.Load<AudioClip>(AudioPath + InName);
                audioPools.Add(InName, ac);
            }

            if (null == ac)
            {
                Debug.LogError("小明你大爷的没有这段音乐文件！");
            }

            // Remembered even when the clip is null, so later resumes retry the same name.
            currentMusicClip = InName;
            // Stopping before Play means a request for the track already playing restarts it from
            // the beginning.
            if (musicAudioSource.isPlaying)
            {
                musicAudioSource.Stop();
            }

            if (musicAudioSource.clip != ac)
            {
                musicAudioSource.clip = ac;
            }

            musicAudioSource.Play();
        }
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="InName"></param>
    public void PlaySound(AudioName InName)
    {
        if (SoundSwitch)
        {
            AudioClip ac;
            if (!audioPools.TryGetValue(InName, out ac))
            {
                ac = Resources.Load<AudioClip>(AudioPath + InName);
                audioPools.Add(InName, ac);
            }

            if (null == ac)
            {
                Debug.LogError("小明你大爷的没有这段音乐文件！" + InName);
            }

            // With a single effect source, a new sound cuts off any effect still playing.
            if (soundAudioSource.isPlaying)
            {
                soundAudioSource.Stop();
            }

            if (soundAudioSource.clip != ac)
            {
                soundAudioSource.clip = ac;
            }

            soundAudioSource.Play();
        }
    }
}
