/*
 * Plays background music from a track list on one AudioSource and short sounds on pooled
 * AudioSources added to the same GameObject, with the last awakened component exposed as instance.
 * Each PlayBGM overload replaces the list and goes through _BGMInit to the _PlayBGMImpl coroutine,
 * which can fade out the current track with LeanTween before _PlayOperation starts the next one.
 * For lists of two or more tracks, _BGMUpdate moves to the next track each frame once the current
 * one stops or enters its fade-out window. Sound playback, volume and mute changes are queued as
 * OperationCache objects, and _SoundUpdate runs them on the next Update, then returns finished
 * sources to the free pool. Start creates _mainSource when none is serialized and starts the
 * serialized list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 2D音频管理器，可管理背景音乐（BGM）和音效（Sound），可控制双管理器的音量、播放等
/// </summary>
public class Audio2DManager : MonoBehaviour
{
    /// <summary>
    /// Length of each fade in seconds, and how long before a track's end _BGMUpdate starts the next
    /// track when the current one fades out.
    /// </summary>
    public const float fadeTime = 2.0f;

    public bool isDontDestroyOnLoad = false;

    //当前播放背景音乐的音频源
    [HideInInspector][SerializeField]
    private AudioSource _mainSource;

    private bool _fadeOutBefore;

    /// <summary>
    /// Position of the current track in _bgmList; _PlayNext wraps it back to 0.
    /// </summary>
    private int _bgmIndex;
    /// <summary>
    /// Set from the track's length and compared with _mainSource.time to detect the fade-out
    /// window.
    /// </summary>
    private float _currentEndTime = 0f;
    private Audio2DData _currentAudioData;
    /// <summary>
    /// Set from _PlayBGM until _PlayOperation starts the track, so _BGMUpdate does not start
    /// another track while a fade-out is still being waited out.
    /// </summary>
    private bool _isChangingMusic;
    
    //背景音乐播放列表
    [HideInInspector][SerializeField]
    private List<Audio2DData> _bgmList = new List<Audio2DData>();

    //背景音乐音量
    [HideInInspector][SerializeField]
    [Range(0f, 1f)]
    float _bgmVolume = 1f;
    public float bgmVolume
    {
        get
        {
            return _bgmVolume;
        }
        set
        {
            // Cancelling the fades first keeps a running tween from overwriting the new volume on
            // its next update.
            if (_bgmVolume != value)
            {
                _bgmVolume = value;
                this._CancelAllFade();
                _RefreshBGMVolume(_bgmVolume);
                
            }
        }
    }

    /// <summary>
    /// LeanTween ids of the fades that are running, so _CancelAllFade can stop them.
    /// </summary>
    List<int> _leanTweenProcess = new List<int>();

    [HideInInspector][SerializeField]
    [Range(0f, 1f)]
    float _soundVolume = 1f;
    public float soundVolume
    {
        get
        {
            return _soundVolume;
        }
        set
        {
            if (_soundVolume != value)
            {
                _soundVolume = value;
                // Playing sources get the new volume on the next Update; sources started later
                // take soundVolume when they play.
                _RefreshSoundVolume();
            }
        }
    }

    public bool soundTerminate = true;
    /// <summary>
    /// Reads and writes the mute flag of _mainSource itself, so it applies to every background
    /// track.
    /// </summary>
    public bool muteBGM
    {
        get
        {
			return _mainSource.mute;
        }
        set
        {
			if (_mainSource.mute != value)
            {
				_mainSource.mute = value;
            }
        }
    }

    [HideInInspector][SerializeField]
    bool _muteSound = false;
    public bool muteSound
    {
        get
        {
            return _muteSound;
        }
        set
        {
            if (_muteSound != value)
            {
                _muteSound = value;
            }
            // The refresh is queued even when the value did not change.
            _SoundMuteRefresh();
        }
    }

	public static Audio2DManager instance {
		get;
		private set;
	}

	[HideInInspector][SerializeField]
    List<AudioClip> _preLoadSound = new List<AudioClip>();
    /// <summary>
    /// Preloaded clips keyed by clip name, filled in Awake from _preLoadSound.
    /// </summary>
    Dictionary<string, AudioClip> _preLoadSoundDic = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Clip name to the source playing it; entries are only added while soundTerminate is set.
    /// </summary>
    Dictionary<string, AudioSource> _soundDic = new Dictionary<string, AudioSource>();
    List<AudioSource> _soundAvailablePool = new List<AudioSource>();
    List<AudioSource> _soundPlayingPool = new List<AudioSource>();

    /// <summary>
    /// These flags keep more than one refresh of each kind from being queued per frame; the queued
    /// method clears its flag.
    /// </summary>
    bool _isChangingSoundMuteState;
    bool _isChangingSoundVolume;

    /// <summary>
    /// Sound operations wait here until the next _SoundUpdate.
    /// </summary>
    Queue<BaseOperationCache> _soundSyncCache = new Queue<BaseOperationCache>();

	private void Awake()
	{
        instance = this;

		if (isDontDestroyOnLoad) {
            DontDestroyOnLoad(gameObject);
        }

        _SoundPreloadInit();
	}

	// Use this for initialization
	void Start()
    {
        if (_mainSource == null)
        {
            _mainSource = this.gameObject.AddComponent<AudioSource>();
        }

		_mainSource.playOnAwake = false;

		_BGMInit();
        _SoundMuteRefresh();
	}
	
	// Update is called once per frame
	void Update()
    {
        _BGMUpdate();
        _SoundUpdate();
    }

    void _PlayNext(bool fadeOutBefore = false)
    {
        // With three tracks, index 2 becomes 3 and wraps to 0.
        _bgmIndex++;
        if (_bgmIndex >= _bgmList.Count)
            _bgmIndex = 0;
        _PlayBGM(_bgmList[_bgmIndex], false, fadeOutBefore);
    }

    void _BGMInit(bool fadeOutBefore = false)
    {
        if (_bgmList.Count == 0)
        {
            return;
        }

        // Stops any _PlayBGMImpl still waiting out a fade, so an older request cannot start its
        // track later.
        StopAllCoroutines();
        _bgmIndex = 0;
        // A one-track list loops on the AudioSource; longer lists do not loop and rely on
        // _BGMUpdate to advance.
        _PlayBGM(_bgmList[0], (_bgmList.Count == 1), fadeOutBefore );
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="clip"></param>
    public void PlayBGM(AudioClip clip, bool fadeOutBefore = true)
    {
        PlayBGM(new Audio2DData(clip, false, false), fadeOutBefore);
    }

    /// <summary>
    /// 停止背景音乐
    /// </summary>
	public void StopBGM(){
		// An empty list stops _BGMUpdate from starting another track; the caller's own list is left
		// as it is, and a track still waiting out a fade is dropped.
		_bgmList = new List<Audio2DData>();
		StopAllCoroutines();
		_mainSource.Stop ();
	}

    /// <summary>
    /// 播放背景音乐，可以淡入淡出
    /// </summary>
    /// <param name="data"></param>
    public void PlayBGM(Audio2DData data, bool fadeOutBefore = true)
    {
        List<Audio2DData> list = new List<Audio2DData>();
        list.Add(data);
        
        PlayBGM(list, fadeOutBefore);
    }

    /// <summary>
    /// 播放音乐列表
    /// </summary>
    /// <param name="bgmList"></param>
    public void PlayBGM(List<Audio2DData> bgmList, bool fadeOutBefore = false)
    {
		// The caller's list is kept by reference, so later changes to it change what _BGMUpdate
		// plays next.
		_bgmList = bgmList;
        _BGMInit(fadeOutBefore);
    }

    void _PlayBGM(Audio2DData data, bool isLoop = false, bool fadeOutBefore = false)
    {
        _isChangingMusic = true;
        StartCoroutine(this._PlayBGMImpl(data, isLoop, fadeOutBefore));
    }

    IEnumerator _PlayBGMImpl(Audio2DData data, bool isLoop, bool fadeOutBefore = false)
    {
        _CancelAllFade();
        //如果淡出之前的歌曲，则淡出之前播放的音乐，并且暂停当协程，直到音乐淡出结束
        if (fadeOutBefore && _mainSource.isPlaying)
        {
            // The tween drives _mainSource.volume from bgmVolume down to 0 while the coroutine
            // waits the same fadeTime.
            _leanTweenProcess.Add(LeanTween.value(gameObject, bgmVolume, 0f, fadeTime).setOnUpdate(_RefreshBGMVolume).id);
            yield return new WaitForSeconds(fadeTime);
        }
        _PlayOperation(data, isLoop);
    }

    void _PlayOperation(Audio2DData data, bool isLoop)
    {
        //淡入之后播放当前音乐
        if (data.isFadeIn)
        {
            _leanTweenProcess.Add(LeanTween.value(this.gameObject, 0, bgmVolume, fadeTime).setOnUpdate(_RefreshBGMVolume).id);
        }
        else
        {
            _mainSource.volume = bgmVolume;
        }

        _currentAudioData = data;
        // With a length of 120 and fadeTime 2, a fade-out track hands over once _mainSource.time
        // reaches 118.
        _currentEndTime = data.length;
        _mainSource.clip = data.clip;
        _mainSource.loop = isLoop;
        _mainSource.Play();
        _isChangingMusic = false;
    }

    void _RefreshBGMVolume(float value)
    {
        _mainSource.volume = value;
    }

    public void _BGMUpdate()
    {
        // One-track lists loop on the AudioSource, so only lists of two or more are advanced here.
        if (_bgmList.Count == 0 || _bgmList.Count == 1)
        {
            return;
        }

        if (_isChangingMusic)
        {
            return;
        }

        //如果音乐结束，或者接近结束，则播放下一首音乐
        if (_mainSource.isPlaying)
        {
            if (_currentAudioData.isFadeOut && _currentEndTime - _mainSource.time <= fadeTime)
            {
	            _PlayNext(true);
            }
        }
        else
        {
			// The track stopped or ended without a fade-out window, so the next one starts with no
			// fade-out.
			_PlayNext(false);
        }
    }

    void _CancelAllFade()
    {
        // Walking backwards keeps the indexes still to visit valid while RemoveAt shortens the
        // list.
        for (int i = _leanTweenProcess.Count - 1; i >= 0; i--)
        {
            LeanTween.cancel(_leanTweenProcess[i]);
            _leanTweenProcess.RemoveAt(i);
        }
    }

    // Sound
    void _SoundUpdate()
    {
        while (_soundSyncCache.Count > 0)
        {
            _soundSyncCache.Dequeue().Run();
        }

        // Backwards, since _ClearSoundSource removes the source from this list.
        for (int i = _soundPlayingPool.Count - 1; i >= 0; i--)
        {
            if (!_soundPlayingPool[i].isPlaying)
            {
                _ClearSoundSource(_soundPlayingPool[i]);
            }
        }
    }

    void _RefreshSoundVolume()
    {
        if (_isChangingSoundVolume)
            return;

        _isChangingSoundVolume = true;
        OperationCache oprCache = new OperationCache(this._RefreshSoundVolumeSync);
        _soundSyncCache.Enqueue(oprCache);
    }

    void _RefreshSoundVolumeSync()
    {
        for (int i = 0; i < _soundPlayingPool.Count; i++)
        {
            // Only playing sources are updated here; free sources get the volume when they are
            // reused.
            _soundPlayingPool[i].volume = soundVolume;
        }

        _isChangingSoundVolume = false;
    }

    void _SoundMuteRefresh()
    {
        if (_isChangingSoundMuteState)
            return;

        _isChangingSoundMuteState = true;
        OperationCache oprCache = new OperationCache(this._SoundMuteRefreshSync);
        _soundSyncCache.Enqueue(oprCache);
    }

    void _SoundMuteRefreshSync()
    {
        for (int i=0;i<_soundPlayingPool.Count;i++)
        {
            _soundPlayingPool[i].mute = muteSound;
        }

        _isChangingSoundMuteState = false;
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="clip"></param>
    public void PlaySound(AudioClip clip)
    {
        // A clip with the same name as a preloaded clip plays the preloaded one instead.
        if(_preLoadSoundDic.ContainsKey(clip.name))
        {
            _PlaySound(_preLoadSoundDic[clip.name]);
        }else
        {
            _PlaySound(clip);
        }
    }

    /// <summary>
    /// Names that were not preloaded play nothing.
    /// </summary>
    public void PlaySound(string clipName)
    {
        if(_preLoadSoundDic.ContainsKey(clipName))
        {
            _PlaySound(_preLoadSoundDic[clipName]);
        } 
    }

    void _PlaySound(AudioClip clip)
    {
        OperationCache<AudioClip> oprCache = new OperationCache<AudioClip>(_PlaySoundSync, clip);
        _soundSyncCache.Enqueue(oprCache);
    }

    void _PlaySoundSync(AudioClip clip)
    {
        // While soundTerminate is set, a clip that is already playing restarts on its own source
        // instead of playing a second copy.
        if (soundTerminate == true && _soundDic.ContainsKey(clip.name) == true && _soundDic[clip.name].isPlaying)
        {
            _soundDic[clip.name].Stop();
            _soundDic[clip.name].Play();
            return;
        }

        if(_soundAvailablePool.Count > 0)
        {
            // Taking the last free source avoids shifting the rest of the list.
            AudioSource source = _soundAvailablePool[_soundAvailablePool.Count - 1];
            source.clip = clip;
            source.volume = this.soundVolume;
            source.mute = muteSound;
            source.Play();
            if(soundTerminate == true)
            {
                _soundDic[clip.name] = source;
            }
            _soundAvailablePool.RemoveAt(_soundAvailablePool.Count - 1);
            _soundPlayingPool.Add(source);
        }else
        {
            // With no free source, a new AudioSource is added to this GameObject, so the pool
            // grows to the most sounds that played at the same time.
            AudioSource source = this.gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = soundVolume;
            source.mute = muteSound;
            source.Play();
            if(soundTerminate == true)
            {
                _soundDic[clip.name] = source;
            }
            _soundPlayingPool.Add(source);
        }
    }

    void _ClearSoundSource(AudioSource souce)
    {
        // The name entry is removed whichever source it points to.
        if(_soundDic.ContainsKey(souce.clip.name))
        {
            _soundDic.Remove(souce.clip.name);
        }
        souce.Stop();
        souce.clip = null;
        _soundAvailablePool.Add(souce);
        _soundPlayingPool.Remove(souce);
    }

    void _SoundPreloadInit()
    {
        for(int i = 0; i < _preLoadSound.Count; i++)
        {
            // Clips with the same name overwrite each other, so the last one in the list is kept.
            _preLoadSoundDic[_preLoadSound[i].name] = _preLoadSound[i];
        }
    }
}

/// <summary>
/// Queued operation with no arguments; the generic forms below store up to three arguments when
/// built and pass them to the callback when run.
/// </summary>
public class OperationCache : BaseOperationCache
{
    public delegate void CallBack();

    CallBack _function;

    public OperationCache(CallBack function)
	{
        _function = function;
	}

	protected override void DoOperation()
	{
        _function();
	}
}
/// <summary>
/// Stores one argument, used to queue _PlaySoundSync with its clip.
/// </summary>
public class OperationCache<T> : BaseOperationCache
{
    public delegate void CallBack(T p);

    CallBack _function;

    T p1;

    public OperationCache(CallBack function, T p)
    {
        _function = function;
        p1 = p;
    }

    protected override void DoOperation()
    {
        _function(p1);
    }
}

public class OperationCache<T, U> : BaseOperationCache
{
    public delegate void CallBack(T p, U u);

    CallBack _function;

    T p1;
    U p2;

    public OperationCache(CallBack function, T p, U u)
    {
        _function = function;
        p1 = p;
        p2 = u;
    }

    protected override void DoOperation()
    {
        _function(p1, p2);
    }
}

public class OperationCache<T, U, V> : BaseOperationCache
{
    public delegate void CallBack(T p, U u, V v);

    CallBack _function;

    T p1;
    U p2;
    V p3;

    public OperationCache(CallBack function, T p, U u, V v)
    {
        _function = function;
        p1 = p;
        p2 = u;
        p3 = v;
    }

    protected override void DoOperation()
    {
        _function(p1, p2, p3);
    }
}
