using UnityEngine;

/// <summary>
/// The scene's audio player, found with FindObjectOfType or SingletonLoader.GetSound. It plays
/// through AudioSources it adds to its own object: one for music, one shared by the effect,
/// hero, creature and explosion sounds (played as one-shots, so they overlap), one for speech
/// (its own pitch, cut after a word) and one for a looping charge sound. Music fades run in real
/// time, so a slowed Time.timeScale does not stretch them.
/// </summary>
public class Sound : MonoBehaviour
{
	// The volume settings; PlayerData.LoadSettings copies them from OptionsController.
	public static float volumeEffects = 1f;
	public static float volumeMusic = 1f;

	public AudioClip mainMusic;
	public AudioClip deathMusic;
	// Played by the static PlaySound(SoundType.Achievement) when an achievement is shown.
	public AudioClip achievement;

	private const float MUSIC_FADE_OUT_TIME = 0.5f;
	private const float MUSIC_FADE_IN_TIME = 1f;

	private AudioSource music;
	private AudioSource effects;
	private AudioSource speech;
	private AudioSource charge;

	// The music plays at musicLevel * volumeMusic; fades move musicLevel toward musicTarget.
	private float musicLevel;
	private float musicTarget;
	private float musicFadeSpeed;
	private bool musicPlaying;
	private float lastRealTime;

	private float speechVolume;
	private float speechCounter;
	private float chargeVolume;

	void Awake()
	{
		music = AddSource(true);
		effects = AddSource(false);
		speech = AddSource(false);
		charge = AddSource(true);
		effects.volume = volumeEffects;
		lastRealTime = Time.realtimeSinceStartup;
	}

	private AudioSource AddSource(bool loop)
	{
		AudioSource source = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		source.loop = loop;
		// Heard at the same loudness wherever the listener is, as BoulderTrap does.
		source.rolloffMode = AudioRolloffMode.Linear;
		source.maxDistance = 10000;
		return source;
	}

	void Update()
	{
		float t = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;

		if (speechCounter > 0)
		{
			speechCounter -= t;
			if (speechCounter <= 0)
				speech.Stop();
		}

		if (musicPlaying && musicLevel != musicTarget)
		{
			if (musicLevel < musicTarget)
				musicLevel = Mathf.Min(musicLevel + musicFadeSpeed * t, musicTarget);
			else
				musicLevel = Mathf.Max(musicLevel - musicFadeSpeed * t, musicTarget);
			music.volume = musicLevel * volumeMusic;
			if (musicLevel <= 0 && musicTarget <= 0)
			{
				music.Stop();
				musicPlaying = false;
			}
		}
	}

	/// <summary>
	/// Plays a sound named by type on the scene's Sound, if there is one. Only the achievement
	/// sound is named this way.
	/// </summary>
	public static void PlaySound(SoundType soundType)
	{
		Sound sound = SingletonLoader.GetSound();
		if (sound == null)
			return;
		if (soundType == SoundType.Achievement)
			sound.PlaySoundEffect(sound.achievement, 1f);
	}

	public void PlaySoundEffect(AudioClip clip, float vol)
	{
		// The source volume carries volumeEffects, so a one-shot plays at vol * volumeEffects.
		if (clip != null)
			effects.PlayOneShot(clip, vol);
	}

	public void PlaySoundEffect(AudioClip[] clips, float vol)
	{
		PlaySoundEffect(PickClip(clips), vol);
	}

	public void PlaySoundHero(AudioClip clip, float vol)
	{
		PlaySoundEffect(clip, vol);
	}

	public void PlaySoundHero(AudioClip[] clips, float vol)
	{
		PlaySoundEffect(PickClip(clips), vol);
	}

	public void PlaySoundCreature(AudioClip[] clips, float vol)
	{
		PlaySoundEffect(PickClip(clips), vol);
	}

	public void PlaySoundExplosion(AudioClip clip, float vol)
	{
		PlaySoundEffect(clip, vol);
	}

	public void PlaySoundExplosion(AudioClip[] clips, float vol)
	{
		PlaySoundEffect(PickClip(clips), vol);
	}

	/// <summary>
	/// One random clip of the set, or null for a null or empty set.
	/// </summary>
	private AudioClip PickClip(AudioClip[] clips)
	{
		if (clips == null || clips.Length == 0)
			return null;
		return clips[Random.Range(0, clips.Length)];
	}

	/// <summary>
	/// Plays one random clip as a spoken word at the given pitch and cuts it off after wordTime
	/// seconds. A new word stops the one before.
	/// </summary>
	public void PlaySoundSpeech(AudioClip[] clips, float vol, float pitch, float wordTime)
	{
		AudioClip clip = PickClip(clips);
		if (clip == null)
			return;
		speech.Stop();
		speech.clip = clip;
		speech.pitch = pitch;
		speechVolume = vol;
		speech.volume = vol * volumeEffects;
		speech.Play();
		speechCounter = wordTime;
	}

	/// <summary>
	/// Loops the charge clip until StopCharge. Only one charge sound plays at a time.
	/// </summary>
	public void StartCharge(AudioClip clip, float vol)
	{
		charge.Stop();
		charge.clip = clip;
		chargeVolume = vol;
		charge.volume = vol * volumeEffects;
		charge.Play();
	}

	public void StopCharge()
	{
		charge.Stop();
	}

	/// <summary>
	/// Fades the music out over half a second and then stops it. Calling it again while the fade
	/// runs changes nothing.
	/// </summary>
	public void FadeMusic()
	{
		if (!musicPlaying)
			return;
		musicTarget = 0;
		musicFadeSpeed = 1f / MUSIC_FADE_OUT_TIME;
	}

	public void FadeInMusic()
	{
		FadeInMusic(MUSIC_FADE_IN_TIME);
	}

	/// <summary>
	/// Fades the main music up to full over the given seconds. Silent or other music restarts the
	/// main music from silence; main music that is playing rises from its current level.
	/// </summary>
	public void FadeInMusic(float duration)
	{
		if (!musicPlaying || music.clip != mainMusic)
			StartMusic(mainMusic, true, 0);
		musicTarget = 1;
		musicFadeSpeed = 1f / duration;
	}

	public void PlayMainMusic()
	{
		StartMusic(mainMusic, true, 1);
	}

	/// <summary>
	/// Replaces the music with the death music, played once.
	/// </summary>
	public void PlayDeathMusic()
	{
		StartMusic(deathMusic, false, 1);
	}

	/// <summary>
	/// Starts a clip at the given level (0 to 1); a null clip leaves the music stopped.
	/// </summary>
	private void StartMusic(AudioClip clip, bool loop, float level)
	{
		music.Stop();
		music.clip = clip;
		music.loop = loop;
		musicLevel = musicTarget = level;
		music.volume = level * volumeMusic;
		musicPlaying = clip != null;
		if (musicPlaying)
			music.Play();
	}

	/// <summary>
	/// Saves the volume where the options keep it (PlayerData.SaveSettings writes it out) and
	/// applies it to the playing music.
	/// </summary>
	public void SetMusicVolume(float volume)
	{
		volumeMusic = volume;
		OptionsController.musicVolume = volume;
		music.volume = musicLevel * volume;
	}

	/// <summary>
	/// Saves the volume where the options keep it and applies it to the effects, speech and
	/// charge sounds, including those playing.
	/// </summary>
	public void SetEffectsVolume(float volume)
	{
		volumeEffects = volume;
		OptionsController.effectsVolume = volume;
		effects.volume = volume;
		speech.volume = speechVolume * volume;
		charge.volume = chargeVolume * volume;
	}

	public void DestroySelf()
	{
		Destroy(gameObject);
	}
}
