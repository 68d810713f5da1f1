/*
 * Plays background music by cross-fading between two AudioSources on one container. An index marks
 * the source now heard, FadeInAudioSource. Each cross-fade loads the new clip into the other
 * source, swaps the index and ramps the two volumes in opposite directions. Level themes are
 * picked at random from the current world and can resume from the position that CrossFade saved
 * when leaving a main theme. Background and foreground calls lower the heard source's volume to
 * half or restore it.
 */
using System.Collections;
using UnityEngine;

public class SoundTrackManager : CustomMonoBehaviour
{
	#region Private Variables

	[Header("Common Clips:")]
	public AudioClip mainMenuClip;
	public AudioClip creditsClip;
    public AudioClip gameOverClip;
    [Header("References:")]
    public GameObject audioSourceContainer;

    static SoundTrackManager instance;
    /// <summary>
    /// Needs at least two sources on the container; the index is always 0 or 1.
    /// </summary>
    AudioSource[] audioSources;
    Coroutine sendToForegroundCoroutine;
    Coroutine sendToBakcgroundCoroutine;
    int audioSourceIndex;
    bool wasMainThemePlaying;
    string lastLevelSoundTrackName;
    bool isForeground = true;

	#endregion

	#region Public Properties

	public static SoundTrackManager Instance
	{
		get
		{
			return instance;
		}
	}

    public AudioSource FadeInAudioSource
    {
        get
        {
            return audioSources[audioSourceIndex];
        }
    }

    public AudioSource FadeOutAudioSource
    {
        get
        {
            return audioSources[1 - audioSourceIndex];
        }
    }

    public AudioClip CurrentAudioClipPlaying
    {
        get;
        private set;
    }

	public float SoundTrackLastPlayPosition
	{
		get;
		private set;
	}

    public bool IsMainThemePlaying
    {
        get;
        private set;
    }

    #endregion

    #region Private Methods

    void Awake()
	{
		if(!instance)
		{
			instance = this;
            audioSources = audioSourceContainer.GetComponents<AudioSource>();
		}
	}

    #endregion

    #region Public Methods

    public void PlaySceneMainTheme(bool continueFromLastPosition = false)
    {
        AudioClip clip = LevelManager.Instance.CurrentWorld.soundTracks.GetRandomItem();
        if(clip)
        {
            // If this is the same clip as last time and no resume was requested, nothing changes
            // and the current track plays on.
            if(clip.name != lastLevelSoundTrackName || continueFromLastPosition)
            {
                lastLevelSoundTrackName = clip.name;
                wasMainThemePlaying = true;
                IsMainThemePlaying = true;

                if(!continueFromLastPosition)
                {
                    SoundTrackLastPlayPosition = 0;
                }

                StopAllCoroutines();
                StartCoroutine(CrossFadeCoroutine(clip, 1, 1f, SoundTrackLastPlayPosition));
            }
        }
    }

    public void PlayMenuTheme()
	{
		PlayTheme(mainMenuClip);
	}

    public void PlayGameOverTheme()
    {
        CrossFade(gameOverClip, 1, 1);
        // StartCoroutine has already run the coroutine up to its first yield, so the index has
        // swapped and this source is the game-over one.
        FadeInAudioSource.loop = false;
    }

    public void PlayCreditsTheme()
	{
		PlayTheme(creditsClip);
	}

	void PlayTheme(AudioClip audioClip)
	{
        lastLevelSoundTrackName = audioClip.name;
        // A menu or credits theme is no main theme, so no later cross-fade saves its position.
        IsMainThemePlaying = false;
        wasMainThemePlaying = false;

		StopAllCoroutines();
		StartCoroutine(CrossFadeCoroutine(audioClip, 1, 1, 0));
	}

	public void CrossFade(AudioClip audioClip, float fadeDuration, float destinationVolume, float playPosition = 0)
	{
        IsMainThemePlaying = false;

		if(wasMainThemePlaying)
		{
			// Stored so that PlaySceneMainTheme(true) can start its clip from here, for example
			// 42.5 s into the track.
			SoundTrackLastPlayPosition = FadeInAudioSource.time;
			wasMainThemePlaying = false;
		}

		StopAllCoroutines();
		StartCoroutine(CrossFadeCoroutine(audioClip, fadeDuration, destinationVolume, playPosition));
	}

    public void SendToBackground()
    {
        // Repeated calls do nothing until SendToForeground; the fade moves the heard source from
        // volume 1 to 0.5.
        if(isForeground)
        {
            isForeground = false;

            if(sendToBakcgroundCoroutine != null)
            {
                StopCoroutine(sendToBakcgroundCoroutine);
            }

            // A foreground fade still running would fight this one over the volume.
            if(sendToForegroundCoroutine != null)
            {
                StopCoroutine(sendToForegroundCoroutine);
            }

            sendToBakcgroundCoroutine = StartCoroutine(LerpCoroutine((t) =>
            {
                FadeInAudioSource.volume = Mathf.Lerp(1, 0.5f, t);
            }, null, null, 0.25f, LerpOperationType.Incremental, true));
        }
    }

    public void SendToForeground()
    {
        if(!isForeground)
        {
            isForeground = true;

            if(sendToForegroundCoroutine != null)
            {
                StopCoroutine(sendToForegroundCoroutine);
            }

            if(sendToBakcgroundCoroutine != null)
            {
                StopCoroutine(sendToBakcgroundCoroutine);
            }

            sendToForegroundCoroutine = StartCoroutine(LerpCoroutine((t) =>
            {
                FadeInAudioSource.volume = Mathf.Lerp(0.5f, 1, t);
            }, null, null, 0.25f, LerpOperationType.Incremental, true));
        }
    }

    public void Stop()
	{
		// This also ends any running cross-fade or background change.
		StopAllCoroutines();

		FadeInAudioSource.Stop();
		FadeOutAudioSource.Stop();
	}

	#endregion

	#region Private Methods

	void SwitchAudioSource()
	{
		// Toggles between 0 and 1.
		audioSourceIndex = 1 - audioSourceIndex;
	}

	IEnumerator CrossFadeCoroutine(AudioClip audioClip, float fadeDuration, float destinationVolume, float playPosition)
	{
        CurrentAudioClipPlaying = audioClip;

		// Prepares the silent source with the new clip and start position before it becomes the
		// heard one.
		FadeOutAudioSource.volume = 0;
		FadeOutAudioSource.clip = audioClip;
		FadeOutAudioSource.time = playPosition;

		if(FadeInAudioSource.isPlaying)
		{
			FadeOutAudioSource.Stop();
		}
		FadeOutAudioSource.Play();
		SwitchAudioSource();

        // After the swap, this is the old track's source; its current volume, such as 0.5 while in
        // the background, is where its fade-out starts.
        float fadeOutAudioSourceVolume = FadeOutAudioSource.volume;
        yield return StartCoroutine(LerpCoroutine((t) =>
		{
			FadeInAudioSource.volume = Mathf.Lerp(0, destinationVolume, t);
			FadeOutAudioSource.volume = Mathf.Lerp(fadeOutAudioSourceVolume, 0, t);
		}, null, null, 1, LerpOperationType.Incremental, true));

		FadeOutAudioSource.volume = 0;
		// Ends at full volume whatever destinationVolume was.
		FadeInAudioSource.volume = 1;

		FadeOutAudioSource.Stop();
	}

    #endregion
}
