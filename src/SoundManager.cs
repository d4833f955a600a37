/*
 * Plays background music and sound effects through four AudioSources and saves the music and sound
 * on/off switches in PlayerPrefs. Awake registers the static instance and keeps it across scene
 * loads; Start reads the saved switches and starts the login music. Short effects go through
 * sound1 with PlayOneShot, while longer or looping ones take whichever of sound2 and sound3 is
 * free. Each effect clip is loaded from Resources once and then cached in soundList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    public AudioSource bgmSound;
    public AudioSource sound1;
    public AudioSource sound2;
    public AudioSource sound3;
    public List<AudioClip> bgmList = new List<AudioClip>();
    public static SoundManager instance;

    private List<SoundGroup> soundList = new List<SoundGroup>();

    /// <summary>
    /// The switches are ints where only 1 means on; Start replaces both with the saved values,
    /// which default to 1.
    /// </summary>
    private int _isBgMusicOn = 1;
    private int _isSoundOn;
    private float _bgmVolume = 0.5f;
    private float _soundVolume = 1f;
    /// <summary>
    /// This holds the volume of the music last started, so that turning music back on restores it
    /// rather than bgmVolume.
    /// </summary>
    private float _curBgmVolume;

    [Serializable]
    public class SoundGroup
    {
        public AudioClip audioClip;
        public SoundType sountType;
    }

    public enum BgmType
    {
        NONE,
        BGM_LOGIN,
        BGM_MAIN,
        BGM_FOOD,
        BGM_HATCH,
        BGM_TOY,
        BGM_SETTING,
        BGM_HELP,
        BGM_MESSAGE
    }
    public enum SoundType
    {
        NONE,
        SOUND_OPEN_LID,
        SOUND_FLUSH_TOILET,
        SOUND_FRESH_AIR,
        SOUND_TOILET_DROP,
        SOUND_AR_SCAN_SUCCESS,
        SOUND_COMBINE_THUMB,
        SOUND_AR_SCAN,
        SOUND_LETTER_PICK,
        SOUND_SUCCESS_NAME,
        SOUND_RECORD_SUCC,
        SOUND_BUTTON,
        SOUND_FEED_OUT_WINDOW,
        SOUND_FEED_SUCCESS_PAY,
        SOUND_FEED_SCALE,
        SOUND_FEED_FALL,
        SOUND_GAIN_ITEM,
        SOUND_BITE,
        SOUND_EAT_FOOD,
        SOUND_SUCK,
        SOUND_EAT_TOUGH_FOOD,
        SOUND_REBOUND_FOOD,
        SOUND_REBOUND_GLASS,
        SOUND_REBOUND_TOUGH_STUFF,
        SOUND_REBOUND_BALL,
        SOUND_Collide_SOFT_STUFF,
        SOUND_BATH_JIAOSHIGUN,
        SOUND_BATH_THROW,
        SOUND_BATH_STOVE_BUBBLE,
        SOUND_BATH_BUBBLE_SHOOT,
        SOUND_BATH_FLUSH_SHOOT,
        SOUND_BATH_STAR_BLINK,
        SOUND_BATH_BUBBLE_BOOM,
        SOUND_BATH_STOVE_BOOM,
        SOUND_BATH_FAZHEN_START,
        SOUND_BATH_FAZHEN_LIGHT,
        SOUND_BATH_ENERGYBALL_IN,
        SOUND_CURE_BLINK,
        SOUND_CURE_MASK,
        SOUND_CURE_FONT_PARTICLE,
        SOUND_CURE_GUN_SUCTION,
        SOUND_CURE_ENERGY_IN,
        SOUND_CURE_SHOOT_ENERGY,
        SOUND_FONT,
        SOUND_CURE_STARTMAGIC,
        SOUND_MAIN_ENERGY_RISE,
        SOUND_MAIN_ENERGY_FULL,
        SOUND_BTN_BLINK,
        SOUND_EGG_APPEAR,
        SOUND_FIRE_TYPE_1,
        SOUND_FIRE_TYPE_2,
        SOUND_FIRE_TYPE_3,
        SOUND_BOSS_APPEAR,
        SOUND_FIRE_TYPE_9,
        SOUND_FIRE_9_EXP,
        SOUND_TUTORIAL,
        COMMON_CONFIRM,
        COMMON_SELECT,
    };

    public int isBgMusicOn
    {
        get { return _isBgMusicOn; }

        set
        {
            _isBgMusicOn = value;

            PlayerPrefs.SetInt("isBgMusicOn", _isBgMusicOn);

            SetMusicVolume(_isBgMusicOn);
        }

    }

    public int isSoundOn
    {
        get { return _isSoundOn; }

        set
        {
            _isSoundOn = value;

            PlayerPrefs.SetInt("isSoundOn", _isSoundOn);

            SetSoundVolume(_isSoundOn);
        }

    }

    /// <summary>
    /// Changing bgmVolume or soundVolume changes no AudioSource; the new value applies from the
    /// next play call.
    /// </summary>
    public float bgmVolume
    {
        get { return _bgmVolume; }

        set
        {
            _bgmVolume = value;
        }

    }

    public float soundVolume
    {
        get { return _soundVolume; }

        set
        {
            _soundVolume = value;
        }

    }

    void Awake()
    {
        // Other classes reach this object through instance, which exists only after this Awake has
        // run.
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        _isBgMusicOn = PlayerPrefs.GetInt("isBgMusicOn", 1);
        _isSoundOn = PlayerPrefs.GetInt("isSoundOn", 1);
        instance.PlayingBackMusic(BgmType.BGM_LOGIN);
    }

    private void SetMusicVolume(int isOn)
    {
        // Any value other than 1 mutes; e.g. after PlayingBackMusic(type, 0.3f), switching music
        // back on restores 0.3 and not bgmVolume.
        bgmSound.volume = isOn == 1 ? _curBgmVolume : 0;
    }

    private void SetSoundVolume(int isOn)
    {
        sound1.volume = isOn == 1 ? soundVolume : 0;
        sound2.volume = isOn == 1 ? soundVolume : 0;
        sound3.volume = isOn == 1 ? soundVolume : 0;
    }

    public void PlayingBackMusic(BgmType type)
    {
        PlayingBackMusic(type, bgmVolume);
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="type"></param>
    /// <param name="volume">音量</param>
    public void PlayingBackMusic(BgmType type, float volume)
    {
        bgmSound.loop = true;
        // The clip comes from bgmList indexed by the enum value, so the list must follow the
        // BgmType order with a slot for NONE at 0; BGM_LOGIN reads bgmList[1].
        bgmSound.clip = bgmList[(int)type];
        bgmSound.volume = isBgMusicOn == 1 ? volume : 0;
        // This is stored even while music is muted, so SetMusicVolume can apply it later.
        _curBgmVolume = volume;
        bgmSound.Play();
    }

    /// <summary>
    /// 获得背景音乐
    /// </summary>
    /// <param name="type"></param>
    public AudioClip GetBgmAudioClip(BgmType type)
    {
        return (AudioClip)Resources.Load("Audio/" + GameDefine.BgmKeyList[type], typeof(AudioClip));
    }

    /// <summary>
    /// 播放一般音效  只能播放短音效
    /// </summary>
    /// <param name="type"></param>
    public void PlayingSound(SoundType type)
    {
        PlayingSound(type, soundVolume);
    }

    /// <summary>
    /// 播放一般音效  只能播放短音效
    /// </summary>
    /// <param name="type"></param>
    /// <param name="volume">音量</param>
    public void PlayingSound(SoundType type, float volume)
    {
        // PlayOneShot lets effects overlap on sound1; the volume passed is scaled by
        // sound1.volume, which SetSoundVolume sets.
        sound1.PlayOneShot(GetSoundAudioClip(type), isSoundOn == 1 ? volume : 0f);
    }

    public void PlayingSound(SoundType type, bool isLoop)
    {
        PlayingSound(type, isLoop, soundVolume);
    }

    /// <summary>
    /// 播放一般音效  可以播放长音效、循环音效
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isLoop">是否循环</param>
    /// <param name="volume">音量</param>
    public void PlayingSound(SoundType type, bool isLoop, float volume)
    {
        // If both sound2 and sound3 are already playing, the request is dropped and nothing plays.
        if (!sound2.isPlaying)
        {
            sound2.loop = isLoop;
            sound2.clip = GetSoundAudioClip(type);
            sound2.volume = isSoundOn == 1 ? volume : 0f;
            sound2.Play();
        }
        else if (!sound3.isPlaying)
        {
            sound3.loop = isLoop;
            sound3.clip = GetSoundAudioClip(type);
            sound3.volume = isSoundOn == 1 ? volume : 0f;
            sound3.Play();
        }
    }

    /// <summary>
    /// 停止播放循环的声音
    /// </summary>
    /// <param name="type"></param>
    public void StopSound(SoundType type)
    {
        // Clips are matched by name. PlayOneShot does not assign sound1.clip, so this check
        // matches only a clip set on sound1 some other way, and Stop there also halts every
        // one-shot still playing.
        if (sound1.clip != null && sound1.clip.name == GetSoundAudioClip(type).name)
        {
            sound1.Stop();
        }
        if (sound2.clip != null && sound2.clip.name == GetSoundAudioClip(type).name)
        {
            sound2.Stop();
        }
        if (sound3.clip != null && sound3.clip.name == GetSoundAudioClip(type).name)
        {
            sound3.Stop();
        }
    }

    /// <summary>
    /// 获取一般音效，注意声音文件路径：Scripts\\Resources\\Audio\\
    /// </summary> 
    public AudioClip GetSoundAudioClip(SoundType type)
    {
        AudioClip clip = null;
        // The cache is keyed by sound type and searched in order, one entry at a time.
        SoundGroup group = soundList.Find(c => c.sountType == type);
        if (group != null)//2次以上播放同一个声音，直接从列表中获取
        {
            clip = group.audioClip;
        }
        else//1次播放声音
        {
            // A failed load returns null, and that null is cached too, so later calls keep
            // returning it until ClearSoundList empties the cache.
            clip = (AudioClip)Resources.Load("Audio/" + GameDefine.soundKeyList[type], typeof(AudioClip));
            SoundGroup newGroup = new SoundGroup();
            newGroup.audioClip = clip;
            newGroup.sountType = type;
            soundList.Add(newGroup);
        }
        return clip;
    }

    public void ClearSoundList()
    {
        // Clearing drops only the cached references; the next request for each type loads its clip
        // again.
        soundList.Clear();
    }

    /// <summary>
    /// 停止播放所有的声音
    /// </summary>
    public void StopAllSound()
    {
        // Stops all four sources but leaves the on/off switches and volumes as they are.
        bgmSound.Stop();
        sound1.Stop();
        sound2.Stop();
        sound3.Stop();
    }

    /// <summary>
    /// 停止播放背景音乐
    /// </summary>
    public void StopBackMusic()
    {
        bgmSound.Stop();
    }
}
