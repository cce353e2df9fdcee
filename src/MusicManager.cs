/*
 * Plays background music through two AudioSources and swaps tracks by crossfading between them,
 * keeping a single instance alive across scene loads. ActiveSource says which source is audible.
 * ChangeSong fades that source out, loads the new clip on the other source at a matching playback
 * position, fades it in and flips ActiveSource. Requests that arrive mid-crossfade are queued and
 * replayed in order once the fade-in finishes. Outside a crossfade, Update eases the audible
 * source toward musicVolume, which SetVolume tweens.
 */
using NaughtyAttributes;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    #region Variable Declarations / Accessors

    /// <summary>
    /// Set by the first Awake. The static methods log a warning and do nothing while it is null.
    /// </summary>
    public static MusicManager instance;

    public AudioSource musicSource;
    public AudioSource musicSourceAux;
    /// <summary>
    /// The current target volume of the audible source. SetVolume animates it, so it may sit
    /// between two values for up to three seconds.
    /// </summary>
    [Range(0,1)] public float musicVolume;
    /// <summary>
    /// Holds the final volume of the latest SetVolume call. It is the fade-in target, so a
    /// crossfade lands on the end value rather than a mid-tween one.
    /// </summary>
    private float rawMusicVolume;

    [Header("Clips")]
    public AudioClip menuMusic;
    public AudioClip gameplayMusic;
    public AudioClip fightMusic;
    public AudioClip victoryMusic;
    /// <summary>
    /// True from the start of a crossfade until its fade-in completes. While set, ChangeSong queues
    /// requests and Update leaves the volumes to the tweens.
    /// </summary>
    private bool changingSong;

    private bool mute;
    public bool IsMute => mute;

    [Button]
    public void ChangeSongTest()
    {
        switch (ActiveSource)
        {
            case 0: ChangeSong(gameplayMusic); break;
            case 1: ChangeSong(menuMusic); break;
        }
    }

    /// <summary>
    /// 0 means musicSource is audible and 1 means musicSourceAux. It defaults to 0, so musicSource
    /// starts first.
    /// </summary>
    private int activeSource;
    public static int ActiveSource
    {
        get { return instance.activeSource;}
        set { instance.activeSource = value;}

    }

    #endregion

    #region Awake/OnDestroy

    private void Awake()
    {
        // A second copy, such as one placed in a scene loaded later, removes itself so the music
        // already playing is not restarted.
        if(instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        instance = this;
        // Until SetVolume is called, a crossfade fades the incoming source to the inspector volume.
        rawMusicVolume = musicVolume;
        // Stopping the silent source and zeroing its volume lets the first crossfade fade it up
        // from silence.
        switch (ActiveSource)
        {
            case 0: 
                musicSource.Play();
                musicSourceAux.Stop();
                musicSourceAux.volume = 0;
            break;
            case 1: 
                musicSourceAux.Play();
                musicSource.Stop();
                musicSource.volume = 0;
            break;
        }
        instance.musicSource.mute = instance.mute;
        instance.musicSourceAux.mute = instance.mute;
    }

    #endregion

    #region Methods

    public static void ToggleMute()
    {
        if(instance != null)
        {

            instance.mute = !instance.mute;
            instance.musicSource.mute = instance.mute;
            instance.musicSourceAux.mute = instance.mute;
            return;
        }

        Debug.LogWarning("MusicManager instance is null");
    }

    public static void SetVolume(float volumeTarget)
    {
        if(instance != null)
        {
            // Cancels a SetVolume tween that is still running, so two tweens never write
            // musicVolume at once.
            DOTween.Kill("musicVolume");
            DOTween.To(() => instance.musicVolume, x => instance.musicVolume = x, volumeTarget, 3).SetId("musicVolume");
            instance.rawMusicVolume = volumeTarget;
            return;
        }

        Debug.LogWarning("MusicManager instance is null");
    }
    
    [Range(0,6)] public float blendDuration = 1;
    public Queue<AudioClip> musicQueue = new Queue<AudioClip>();


    public static void ChangeSong(AudioClip song)
    {
        if(instance != null)
        {
            // Only the audible clip is compared. Mid-crossfade, asking again for the incoming clip
            // is rejected, while asking for the outgoing one is queued.
            if((ActiveSource == 0 && instance.musicSource.clip == song) || (ActiveSource == 1 && instance.musicSourceAux.clip == song))
            {
                Debug.LogWarning("Trying to play same music: " + song);
                return;
            }

            if(instance.changingSong) 
            {
                instance.musicQueue.Enqueue(song);
                return;
            }

            instance.changingSong = true;
            switch (ActiveSource)
            {
                case 0:
                    instance.musicSource.DOFade(0, instance.blendDuration).SetId("musicManager");
                    instance.musicSourceAux.clip = song;
                    // Starts the new clip at the old clip's position wrapped to the new clip's
                    // length, so tracks of equal length stay in step. For example, 95 s into the
                    // old track, a 60 s clip starts at 35 s.
                    instance.musicSourceAux.time = instance.musicSource.time % instance.musicSourceAux.clip.length;
                    if(!instance.musicSourceAux.isPlaying) instance.musicSourceAux.Play();
                    // Both fades use the same duration, so the completion of this fade-in also
                    // marks the end of the fade-out.
                    instance.musicSourceAux.DOFade(instance.rawMusicVolume, instance.blendDuration).SetId("musicManager").OnComplete(()=>{instance.changingSong = false; OnSongChangeComplete();});
                    ActiveSource = 1;
                break;
                case 1:
                    instance.musicSourceAux.DOFade(0, instance.blendDuration).SetId("musicManager");
                    instance.musicSource.clip = song;
                    instance.musicSource.time = instance.musicSourceAux.time % instance.musicSource.clip.length;
                    if(!instance.musicSource.isPlaying) instance.musicSource.Play();
                    instance.musicSource.DOFade(instance.rawMusicVolume, instance.blendDuration).SetId("musicManager").OnComplete(()=>{instance.changingSong = false; OnSongChangeComplete();});
                    ActiveSource = 0;
                break;
            }
            return;
        }

        Debug.LogWarning("MusicManager instance is null");
    }

    static void OnSongChangeComplete()
    {
        // Requests are played in order, one crossfade each. A queued clip that matches the
        // then-active one is dropped with a warning, and the next one is tried.
        while(instance.musicQueue.Count > 0 && !instance.changingSong) ChangeSong(instance.musicQueue.Dequeue());
    }

    public static void PlayMenuMusic()
    {
        if(instance == null)
        {
            Debug.LogWarning("MusicManager instance is null.");
            return;
        }
        ChangeSong(instance.menuMusic);
        print("menu music...");
    }

    public static void PlayGameplayMusic()
    {
        if(instance == null)
        {
            Debug.LogWarning("MusicManager instance is null.");
            return;
        }
        ChangeSong(instance.gameplayMusic);
        print("gameplay music...");
    }

    public static void PlayFightMusic()
    {
        if(instance == null)
        {
            Debug.LogWarning("MusicManager instance is null.");
            return;
        }
        ChangeSong(instance.fightMusic);
    }

    public static void PlayVictoryMusic()
    {
        if(instance == null)
        {
            Debug.LogWarning("MusicManager instance is null.");
            return;
        }
        ChangeSong(instance.victoryMusic);
        
    }

    private void Update()
    {
        if (!changingSong)
        {
            switch (ActiveSource)
            {
                // Moves the volume by a fraction 4*deltaTime of the remaining gap each frame. At
                // 60 fps that closes about 6.7% per frame, so the volume approaches smoothly
                // instead of jumping.
                case 0: musicSource.volume = Mathf.Lerp(musicSource.volume, musicVolume, 4 * Time.deltaTime); break;
                case 1: musicSourceAux.volume = Mathf.Lerp(musicSourceAux.volume, musicVolume, 4 * Time.deltaTime); break;
            }
        }
        
    }

    #endregion
}
