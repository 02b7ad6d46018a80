/*
 * Plays background music through two child audio sources that crossfade, and plays one-shot sound
 * effects through the audio source on this object. It also keeps the music, sound, fast-animation
 * and Fow toggles plus the last camera size. Static entry points forward to the singleton
 * instance, which the first Awake sets up after loading saved options. Each frame, Update
 * multiplies each player's fade level by the global music volume, so muting music silences
 * playback without stopping it. The toggle methods flip a flag, play a click, save the options and
 * can refresh a UI label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zalronex.Core;

public class MCMusicManager : Singleton<MCMusicManager>
{
	/// <summary>
	/// Tracks are looked up in MusicDatas by FindMusicClipData; Undef is the value
	/// CurrentPlayedMusicID holds before any track is requested.
	/// </summary>
	public enum MusicID
	{
		Undef                    = 0,
		MainMenu                 = 1,
		ComicsAndLevelChoose     = 2,
		Gameplay                 = 3,
		GameplayBoss             = 4,
	}

	/// <summary>
	/// Keys matched against SoundDatas by FindAudioClip when a sound is played through
	/// PlayOneShot(SoundID).
	/// </summary>
	public enum SoundID
	{
		Undef                    = 0,
		StartEngine              = 1,
		TutorialWrong            = 2,
	}

	[System.Serializable]
	public class SoundData
	{
		public SoundID      id;
		public AudioClip    clip;
	}

	[System.Serializable]
	public class MusicClipData
	{
		public MusicID      id;
		public AudioClip    clip;
	}
    
    // The classic sound of the mouse left button
	public AudioClip        AudioSourceKlikJ = null;

    // The classic sound of the mouse right button
    public AudioClip        AudioSourceKlikB = null;

    // The acknowledgment sound.
    public AudioClip        AudioSourceAccept = null;

	/// <summary>
	/// Searched front to back, so for a duplicated id only the first entry is used; a missing id
	/// makes FindMusicClipData log an error and return null.
	/// </summary>
	public MusicClipData[]	MusicDatas = null;

	/// <summary>
	/// Searched front to back by FindAudioClip; an id with no entry yields null and nothing is
	/// played.
	/// </summary>
	public SoundData[]		SoundDatas = null;

    // For debugging only. Changing this will change the behavior of a lot of things.
    [ShowOnly] public bool GlobalFow = false;
    [ShowOnly] public bool FastAnimation = false;

    /// <summary>
    /// Only LoadByPlayerPrefs compares this with the stored version; any other stored version
    /// leaves the current settings untouched.
    /// </summary>
    private const int   SaveDataVersion = 99;

    /// <summary>
    /// Multiplies each music player's volume every frame in Update; the setters in this class store
    /// only 0 or 1, and IsMusicOn compares it with 1.
    /// </summary>
    [ShowOnly] public float GlobalMusicVolume = 1f;
    /// <summary>
    /// Used as the volume scale of every one-shot, so at 0 one-shots are silent; Play(AudioSource,
    /// float) checks IsSfxOn instead, because it plays at the source's own volume.
    /// </summary>
    [ShowOnly] public float GlobalSfxVolume = 1f;
    /// <summary>
    /// When set, LoadByPlayerPrefs turns sound back on after reading the saved values, whatever was
    /// stored.
    /// </summary>
    public bool ForceSfxOn = false;

    /// <summary>
    /// Read by Load and written by Save; 6.5 is also the fallback when the PlayerPrefs key is
    /// absent.
    /// </summary>
    [ShowOnly] public float LastCameraSize = 6.5f;

    /// <summary>
    /// Records the last requested track, not what is audible; IsPlaying and PlayIfIsntPlaying rely
    /// on it.
    /// </summary>
    public MusicID CurrentPlayedMusicID = MusicID.Undef;

    /// <summary>
    /// The AudioSource on this object, used only for one-shot sound effects so they never interrupt
    /// the music sources.
    /// </summary>
    AudioSource AudioSourceHelper = null;
    AudioPlayer AudioPlayer0;
    AudioPlayer AudioPlayer1;
    /// <summary>
    /// The player holding the track now; a crossfade fades it out and swaps it with
    /// nextAudioPlayer, so the two roles alternate between AudioPlayer0 and AudioPlayer1.
    /// </summary>
    AudioPlayer currentAudioPlayer;
    AudioPlayer nextAudioPlayer;

    /// <summary>
    /// Volume units per second for VolumeFade; at 1, a fade from 0 to 1 takes one second and a fade
    /// from 0.4 to 1 takes 0.6 seconds.
    /// </summary>
    float volumeChangeSpeed = 1f;

    /// <summary>
    /// Wraps one music AudioSource with its own fade level Volume (0 to 1) and the coroutine
    /// driving it; the coroutine runs on the manager, which is why StopVolumeFade stops it through
    /// mgr.
    /// </summary>
    class AudioPlayer
	{
		private AudioSource	myAudioSource;
        [ShowOnly]
        public float        Volume;
		public Coroutine	VolumeFade = null;
		MCMusicManager 		mgr;

		public AudioPlayer(MCMusicManager musicManager, AudioSource audioSource)
		{
			mgr = musicManager;
			myAudioSource = audioSource;
			// Calling Stop here makes each player start silent, with no clip and no fade.
			Stop();
		}

		public void Play(MusicID id, bool instant)
		{
			MusicClipData mcd = mgr.FindMusicClipData(id);
			Play(mcd, instant);
		}

		/// <summary>
		/// With instant the fade level jumps to 1; otherwise it keeps its current value, 0 after
		/// Stop, and the caller's VolumeFade raises it. The volume set here is not yet scaled by
		/// the global music volume; Update applies that scale.
		/// </summary>
		public void Play(MusicClipData mcd, bool instant)
		{
			if(mcd == null)
			{
				Debug.LogError("Play(MusicClipData mcd, bool instant) ");
				return;
			}

			// Cancels any fade still running on this player, so an earlier fade-out cannot lower
			// the new track.
			StopVolumeFade();

            if(instant) Volume = 1f;

			myAudioSource.clip = mcd.clip;
            myAudioSource.volume = Volume;
			myAudioSource.Play();
		}

		public void Stop()
		{
			// The fade is cancelled first, so a running coroutine cannot write Volume back after
			// it is zeroed.
			StopVolumeFade();
            Volume = 0f;
			myAudioSource.clip = null;
            myAudioSource.volume = Volume;
			myAudioSource.Stop();
        }

        public bool IsPlaying
		{
			get { return myAudioSource.isPlaying; }
		}

		public  void StopVolumeFade()
		{
			if(VolumeFade != null)
			{
				mgr.StopCoroutine(VolumeFade);
				VolumeFade = null;
			}
		}      

        /// <summary>
        /// Called every frame by the manager's Update; for example, a fade level of 0.5 gives 0.5
        /// with music on and 0 with music off.
        /// </summary>
        public void UpdateVolume()
        {
            MyAudioSource.volume = Volume * mgr.GlobalMusicVolume;
        }

        public AudioSource MyAudioSource
		{
			get { return myAudioSource; }
		}
	}

    public bool IsMusicOn
    {
        get
        {
            return Utils.IsEqual(GlobalMusicVolume, 1f);
        }
    }

    public bool IsSfxOn
    {
        get
        {
            return Utils.IsEqual(GlobalSfxVolume, 1f);
        }
    }

    public bool IsFastAnimationOn
    {
        get
        {
            return FastAnimation;
        }
    }

    public bool IsFowOn
    {
        get
        {
            return GlobalFow;
        }
    }

    /// <summary>
    /// Clicks, flips, saves and returns the new state; the click uses the sound volume, which this
    /// toggle does not change.
    /// </summary>
    bool ToggleMusic()
    {
        PlayOneShot(AudioSourceKlikB, 1f);
        SetMusicOnOff(!IsMusicOn);
        Singleton<MCMusicManager>.Instance.Save();

        return IsMusicOn;
    }

    /// <summary>
    /// Returns false without touching the label when no instance exists; otherwise it toggles,
    /// saves, refreshes the given label and returns the new state.
    /// </summary>
    public static bool ToggleMusic(Text text)
    {
        if (Singleton<MCMusicManager>.Instance == null)
        {
            return false;
        }
        bool isOn = Singleton<MCMusicManager>.Instance.ToggleMusic();
        Singleton<MCMusicManager>.Instance.UpdateToggleMusicButtonText(text);
        return isOn;
    }

    /// <summary>
    /// The click plays before the flag flips, so it uses the old sound volume: switching sound off
    /// is heard, while switching it on from 0 is silent.
    /// </summary>
    bool ToggleSfx()
    {
        PlayOneShot(AudioSourceKlikB, 1f);
        SetSfxOnOff(!IsSfxOn);
        Singleton<MCMusicManager>.Instance.Save();

        return IsSfxOn;
    }

    public static bool ToggleSfx(Text text)
    {
        if (Singleton<MCMusicManager>.Instance == null)
        {
            return false;
        }
        bool isOn = Singleton<MCMusicManager>.Instance.ToggleSfx();
        Singleton<MCMusicManager>.Instance.UpdateToggleSfxButtonText(text);
        return isOn;
    }

    bool ToggleFastAnimation()
    {
        PlayOneShot(AudioSourceKlikB, 1f);
        SetFastAnimationOnOff(!IsFastAnimationOn);
        Singleton<MCMusicManager>.Instance.Save();

        return IsFastAnimationOn;
    }

    public static bool ToggleFastAnimation(Text text)
    {
        if (Singleton<MCMusicManager>.Instance == null)
        {
            return false;
        }
        bool isOn = Singleton<MCMusicManager>.Instance.ToggleFastAnimation();
        Singleton<MCMusicManager>.Instance.UpdateToggleFastAnimationButtonText(text);
        return isOn;
    }

    /// <summary>
    /// Unlike the other toggles, this plays no click and does not save, and Save does not write the
    /// Fow flag.
    /// </summary>
    public bool ToggleFow()
    {
        SetFowOnOff(!IsFowOn);
        return IsFowOn;
    }
    
    public void UpdateToggleMusicButtonText(Text musicOnOffText)
    {
        if (IsMusicOn)
        {
            musicOnOffText.text = "Music ON";
        }
        else
        {
            musicOnOffText.text = "Music OFF";                    
        }
    }

    public void UpdateToggleSfxButtonText(Text gameSoundOnOffText)
    {
        if (IsSfxOn)
        {
            gameSoundOnOffText.text = "Sound ON";
        }
        else
        {
            gameSoundOnOffText.text = "Sound OFF";                    
        }
    }

    public void UpdateToggleFastAnimationButtonText(Text gameFastAnimationOnOffText)
    {
        if (IsFastAnimationOn)
        {
            gameFastAnimationOnOffText.text = "Fast animation ON";
        }
        else
        {
            gameFastAnimationOnOffText.text = "Fast animation OFF";
        }
    }

    public void UpdateToggleFowButtonText(Text fowOnOffText)
    {
        if (IsFowOn)
        {
            fowOnOffText.text = "Fow ON";
        }
        else
        {
            fowOnOffText.text = "Fow OFF";
        }
    }

    /// <summary>
    /// Resets the given source to volume and pitch 1, so earlier settings on it do not change the
    /// one-shot, whose loudness comes from GlobalSfxVolume alone.
    /// </summary>
    public static void PlayOneShot(AudioSource audioSource, AudioClip audioClip)
    {
        if (CheckInstance(true))
        {
            Instance.PlayOneShotInternal(audioSource, audioClip);
        }
    }

    void PlayOneShotInternal(AudioSource audioSource, AudioClip audioClip)
    {
        if (audioSource && audioClip)
        {
            audioSource.volume = 1f;
            audioSource.pitch = 1f;
            audioSource.PlayOneShot(audioClip, GlobalSfxVolume);
        }
    }

    /// <summary>
    /// Plays the clip already assigned to the source at the given pitch; the IsSfxOn check is
    /// needed because the source's volume is not scaled by GlobalSfxVolume.
    /// </summary>
    public static void Play(AudioSource audioSource, float pitch)
    {
        if (CheckInstance(true))
        {
            Instance.PlayInternal(audioSource, pitch);
        }
    }

    void PlayInternal(AudioSource audioSource, float pitch)
    {
        if (audioSource && IsSfxOn && audioSource.clip)
        {
            audioSource.pitch = pitch;
            audioSource.Play();
        }
    }

    /// <summary>
    /// For example, withVolume 0.5 plays at 0.5 with sound on and at 0 with sound off.
    /// </summary>
    public static void PlayOneShot(AudioClip audioClip, float withVolume = 1f)
    {
        if(CheckInstance(true))
        {
            Instance.PlayOneShotInternal(audioClip, withVolume);
        }
    }

    void PlayOneShotInternal(AudioClip audioClip, float withVolume)
    {
        if(AudioSourceHelper && audioClip)
        {
            AudioSourceHelper.volume = 1f;
            AudioSourceHelper.pitch = 1f;
            AudioSourceHelper.PlayOneShot(audioClip, GlobalSfxVolume * withVolume);
        }
    }

    public static void PlayOneShot(SoundID soundId)
    {
        if (CheckInstance(true))
        {
            Instance.PlayOneShotInternal(soundId);
        }
    }

    void PlayOneShotInternal(SoundID soundId)
    {
        AudioClip clip = FindAudioClip(soundId);
        if (AudioSourceHelper && clip)
        {
            AudioSourceHelper.volume = 1f;
            AudioSourceHelper.pitch = 1f;
            AudioSourceHelper.PlayOneShot(clip, GlobalSfxVolume);
        }
    }

    /// <summary>
    /// Returns the clip of the first entry with a matching id, or null when none matches.
    /// </summary>
    AudioClip FindAudioClip(SoundID searchedID)
    {
        for (int i = 0; i < SoundDatas.Length; i++)
        {
            if (SoundDatas[i].id == searchedID)
            {
                return SoundDatas[i].clip;
            }
        }
        return null;
    }

    public void SetMusicOnOff(bool onOff)
    {
        if (onOff)
        {
            SetMusicOn();
        }
        else
        {
            SetMusicOff();
        }
    }
    
    public void SetMusicOn()
    {
        GlobalMusicVolume = 1f; 
    }
    
    public void SetMusicOff()
    {
        GlobalMusicVolume = 0f;        
    }    

    public void SetSfxOnOff(bool onOff)
    {
        if (onOff)
        {
            SetSfxOn();
        }
        else
        {
            SetSfxOff();
        }
    }

    public void SetSfxOn()
    {
        GlobalSfxVolume = 1f; 
    }

    public void SetSfxOff()
    {
        GlobalSfxVolume = 0f;        
    }

    public void SetFastAnimationOnOff(bool onOff)
    {
        if (onOff)
        {
            SetFastanimationOn();
        }
        else
        {
            SetFastAnimationOff();
        }
    }
    
    public void SetFastanimationOn()
    {
        FastAnimation = true;
    }
    
    public void SetFastAnimationOff()
    {
        FastAnimation = false;
    }

    public void SetFowOnOff(bool onOff)
    {
        if (onOff)
        {
            SetFowOn();
        }
        else
        {
            SetFowOff();
        }
    }

    public void SetFowOn()
    {
        GlobalFow = true;
    }

    public void SetFowOff()
    {
        GlobalFow = false;
    }

    /// <summary>
    /// Awake calls this for the first instance only; the Fow flag is not read here, so it keeps its
    /// field value.
    /// </summary>
    public void Load()
    {
        Debug.Log("MCMusicManager.Loading...");

        SetSfxOnOff(PortablePlayerPrefs.GetSoundOptions());
        SetMusicOnOff(PortablePlayerPrefs.GetMusicOptions());
        SetFastAnimationOnOff(PortablePlayerPrefs.GetFastAnimationOptions());
        LastCameraSize = PortablePlayerPrefs.GetLastCameraSize();
    }

    /// <summary>
    /// The toggles and camera size are written when the kept instance is destroyed; a duplicate
    /// never loaded them.
    /// </summary>
    void OnDestroy()
    {
        if (instance == this)
            Save();
        
    }

    /// <summary>
    /// Writes the sound, music and fast-animation toggles in that argument order, then the camera
    /// size.
    /// </summary>
    public void Save()
    {
        Debug.Log("MCMusicManager.Saving...");

        PortablePlayerPrefs.SaveOptions(IsSfxOn, IsMusicOn, IsFastAnimationOn);
        PortablePlayerPrefs.SaveLastCameraSize(LastCameraSize);
    }

    /// <summary>
    /// Stores every flag, Fow included, as 1 or 0 under keys prefixed with the class name, tagged
    /// with SaveDataVersion, then flushes them with PlayerPrefs.Save.
    /// </summary>
    void SaveByPlayerPrefs()
    {
        Debug.Log("MCMusicManager.Save");

        PlayerPrefs.SetInt("MCMusicManager.SaveDataVersion", SaveDataVersion);
        PlayerPrefs.SetInt("MCMusicManager.IsMusicOn", IsMusicOn ? 1 : 0);
        PlayerPrefs.SetInt("MCMusicManager.IsSfxOn", IsSfxOn ? 1 : 0);
        PlayerPrefs.SetInt("MCMusicManager.IsFowOn", IsFowOn ? 1 : 0);
        PlayerPrefs.SetInt("MCMusicManager.IsFastAnimationOn", IsFastAnimationOn ? 1 : 0);
        PlayerPrefs.SetFloat("MCMusicManager.LastCameraSize", LastCameraSize);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Applies stored values only when the version key exists and equals SaveDataVersion, and a
    /// flag counts as on only when it is exactly 1. ForceSfxOn is applied afterwards in every case.
    /// </summary>
    void LoadByPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("MCMusicManager.SaveDataVersion"))
        {
            Debug.Log("MCMusicManager.Load");

            int currentVersion = PlayerPrefs.GetInt("MCMusicManager.SaveDataVersion");
            if (currentVersion == SaveDataVersion)
            {
                int onOff = -1;

                onOff = PlayerPrefs.GetInt("MCMusicManager.IsMusicOn");
                SetMusicOnOff(onOff == 1 ? true : false);

                onOff = PlayerPrefs.GetInt("MCMusicManager.IsSfxOn");
                SetSfxOnOff(onOff == 1 ? true : false);

                onOff = PlayerPrefs.GetInt("MCMusicManager.IsFastAnimationOn");
                SetFastAnimationOnOff(onOff == 1 ? true : false);
                
                onOff = PlayerPrefs.GetInt("MCMusicManager.IsFowOn");
                SetFowOnOff(onOff == 1 ? true : false);

                LastCameraSize = PlayerPrefs.GetFloat("MCMusicManager.LastCameraSize", 6.5f);
            }
        }

        if(ForceSfxOn)
        {
            SetSfxOnOff(true);
        }
    }

    /// <summary>
    /// Only the instance that runs while instance is still null loads options and builds the two
    /// players. Children named AudioSource0 and AudioSource1 must exist, otherwise Find returns
    /// null and the GetComponent call throws. Both sources start at volume 0 before base.Awake
    /// runs.
    /// </summary>
    protected override void Awake()
    {
        if (instance == null)
        {
            Load();

            AudioSourceHelper = null;
            AudioSourceHelper = GetComponent<AudioSource>();
            AudioSource as0 = transform.Find("AudioSource0").GetComponent<AudioSource>();
            AudioSource as1 = transform.Find("AudioSource1").GetComponent<AudioSource>();
            as0.volume = 0f;
            as1.volume = 0f;

            AudioPlayer0 = new AudioPlayer(this, as0);
            AudioPlayer1 = new AudioPlayer(this, as1);
            currentAudioPlayer = AudioPlayer0;
            nextAudioPlayer = AudioPlayer1;
        }
        base.Awake();
    }

    void Update()
    {
        AudioPlayer0.UpdateVolume();
        AudioPlayer1.UpdateVolume();
    }
    
	/// <summary>
	/// The check reads CurrentPlayedMusicID, so a track counts as playing once requested, even
	/// while it is still fading in.
	/// </summary>
	public static void PlayIfIsntPlaying(MusicID musicID, bool instant = false)
	{
		if(IsPlaying(musicID))
		{
			// Don't interrupt song if requested song is alredy played
			return;
		}

		Play(musicID, instant);
	}

	/// <summary>
	/// Does nothing when no instance exists.
	/// </summary>
	public static void Play(MusicID musicID, bool instant)
	{
		if(Instance)
		{
			Instance.PlayMusic(musicID, instant);
		}
	}

	public static bool IsPlaying(MusicID musicID)
	{
		if(Instance)
		{
            return Instance.CurrentPlayedMusicID == musicID;
        }
		return false;
	}

	void PlayMusic(MusicID musicID, bool instant)
	{
        // Change the current song type
        CurrentPlayedMusicID = musicID;

        // The new song with no fadein
        if (instant)
		{
			// Always restarts on AudioPlayer0 at full level and stops AudioPlayer1, then resets
			// the roles so the next crossfade fades out AudioPlayer0.
			AudioPlayer0.Play(musicID, true);

			AudioPlayer1.Stop();

			currentAudioPlayer = AudioPlayer0;
			nextAudioPlayer = AudioPlayer1;
		}
		
        // New music song with fadein to the old one
		else
		{
			// Both fades are cancelled, so a crossfade started during another one begins from the
			// current levels; for example, a player left at 0.5 mid fade-out that now comes in
			// fades from 0.5 to 1 in 0.5 seconds.
			StopVolumeFadeCouroutines();
            // The outgoing player fades to 0 and its source is stopped at the end.
            currentAudioPlayer.VolumeFade = StartCoroutine(VolumeFade(currentAudioPlayer, 0f, false, true));
			nextAudioPlayer.Play(musicID, false);
			nextAudioPlayer.VolumeFade = StartCoroutine(VolumeFade(nextAudioPlayer, 1f, true, false));


			// Roles are swapped so the player just faded in is the one faded out by the next
			// change.
			if(currentAudioPlayer == AudioPlayer0)
			{
				currentAudioPlayer = AudioPlayer1;
				nextAudioPlayer = AudioPlayer0;
			}
			else
			{
				currentAudioPlayer = AudioPlayer0;
				nextAudioPlayer = AudioPlayer1;
			}
		}

	}

	/// <summary>
	/// The first entry with a matching id wins; when none matches, it logs an error and returns
	/// null.
	/// </summary>
	public MusicClipData FindMusicClipData(MusicID searchID)
	{
		foreach(MusicClipData mcd in MusicDatas)
		{
			if(mcd.id == searchID)
			{
				return mcd;
			}
		}
		Debug.LogError("FindMusicClipData id: " + searchID);
		return null;
	}

	void StopVolumeFadeCouroutines()
	{
		AudioPlayer0.StopVolumeFade();
		AudioPlayer1.StopVolumeFade();
	}

    /// <summary>
    /// Moves the player's fade level linearly from its current value to targetVolume over
    /// |difference| / volumeChangeSpeed seconds, one step per frame, and Update turns that level
    /// into the source volume. When the level already equals the target, the duration is 0, the
    /// loop is skipped and the target is set at once.
    /// </summary>
    IEnumerator VolumeFade(AudioPlayer audioPlayer, float targetVolume, bool playOnBegin, bool stopOnFinish)
    {
		if(playOnBegin && !audioPlayer.MyAudioSource.isPlaying)
		{
			audioPlayer.MyAudioSource.Play();
		}

        float startVolume = audioPlayer.Volume;
		float volumeDiff = targetVolume - startVolume;
		float volumeFadeDuration = Mathf.Abs(volumeDiff / volumeChangeSpeed);
        float tm = 0f;
		// For example, fading from 0 to 1 at speed 1, after 0.25 s the ratio is 0.25 and the level
		// is 0.25.
		while(tm < volumeFadeDuration)
		{
            float ratio = tm / volumeFadeDuration;
            audioPlayer.Volume = startVolume + ratio * volumeDiff;

			tm += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
        // The exact target is set because the last loop step stops short of it.
        audioPlayer.Volume = targetVolume;

		// Stops the source but leaves its clip assigned.
		if(stopOnFinish && audioPlayer.MyAudioSource.isPlaying)
		{
			audioPlayer.MyAudioSource.Stop();
		}

        yield return null;
    }
}
