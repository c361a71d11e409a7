/*
 * Plays game sound through a fixed pool of AudioSources and one looping music source, all added to
 * this GameObject. Clips are loaded by name from Resources under SOUNDS_PATH and cached.
 * Initialize must run before any play, stop or settings call, because it builds the pool, the
 * cache and the lists. Each sound call takes the first idle pool source, sets its clip, volume,
 * loop and mute, and starts it. The settings methods save the audio and music flags to PlayerPrefs
 * and mute sources instead of stopping them. Update drives the music fade-out, the delayed music
 * start and the fading sounds, all timed by TimeManager's master source, and then calls the
 * UpdateManager hook.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Resources folder for clips, joined as SOUNDS_PATH + "/" + name, so "Sounds" and "click" load
	/// "Sounds/click"; Initialize rejects an empty value or one containing a space.
	/// </summary>
	public string SOUNDS_PATH;
	/// <summary>
	/// Size of the pool. The loops use this value as their bound instead of the array length, so it
	/// must keep the value it had when Initialize built the array.
	/// </summary>
	public int AUDIO_SOURCES;


	public bool AudioEnabled;
	public bool MusicEnabled;
	public bool MusicControl = false; // If music is dealt separatedly (different music settings button)
	
	private AudioSource[]                   m_aSources; 
	/// <summary>
	/// Cache from clip name to clip. A name whose load failed is stored as null.
	/// </summary>
	private Dictionary<string, AudioClip>   m_kSoundsHash;
	
	// Music
	private AudioSource m_pMusic;
	/// <summary>
	/// Clip resolved when PlayMusicDelayed is called and swapped onto the music source by Update
	/// once the delay has passed.
	/// </summary>
	private AudioClip   m_pNextMusicClip;
	
	// Ambient
	private Stack<AudioSource>				m_aAmbients;
	/// <summary>
	/// Pool sources whose volume Update lowers each frame until they reach zero.
	/// </summary>
	private List<AudioSource> 				m_kFadingSoundsList; // Sounds being faded out

	// 3D sources. Lets us pause'em if needed.
	private List<AudioSource>				m_aSources3D;
	
	// Music fading
	private bool  m_bFadeMusic;
	/// <summary>
	/// The music fade is linear, from m_fFadeStartVolume down to zero over m_fFadeDuration seconds
	/// of master time.
	/// </summary>
	private float m_fFadeStartTime;
	private float m_fFadeDuration;
	private float m_fFadeStartVolume;
	
	// Delayed music
	private float m_fNextMusicStartTime;
	private float m_fNextMusicDelay;
	private float m_fDelayedMusicVol = 1.0f;
	
	// Pausing audio sources
	private bool m_bSourcesPaused;
	
	/// <summary>
	/// Set by PlayMusicDelayed and cleared by Update when the clip starts, or by StopAllSources.
	/// </summary>
	private bool m_bMusicDelayed;

	/// <summary>
	/// If either check fails, it returns before creating anything, so the pool, cache and lists
	/// stay null.
	/// </summary>
	public virtual void Initialize ()
	{								
		if(AUDIO_SOURCES <= 0)
		{
			Debug.LogError("[ ERROR ] : AudioManager::Initialize -> please specify pool size in the inspector!");
			return;
		}
		
		if(string.IsNullOrEmpty(SOUNDS_PATH) || SOUNDS_PATH.Contains(" "))
		{
			Debug.LogError("[ ERROR ] : AudioManager::Initialize -> not a valid sounds path in the inspector!");
			return;
		}

		// The default of 1 makes a first run start enabled, and any positive stored value counts
		// as enabled.
		AudioEnabled = (PlayerPrefs.GetInt("AudioEnabled", 1) > 0);
		MusicEnabled = (PlayerPrefs.GetInt("MusicEnabled", 1) > 0);

		m_aAmbients					= new Stack<AudioSource>();
		m_kFadingSoundsList 		= new List<AudioSource>();
        m_aSources                  = new AudioSource [AUDIO_SOURCES];
		m_kSoundsHash				= new Dictionary<string, AudioClip>();
		for(int i=0; i<AUDIO_SOURCES; ++i)
		{
			m_aSources[i]               = gameObject.AddComponent<AudioSource>();
			m_aSources[i].playOnAwake   = false;
			m_aSources[i].loop          = false;
		}

		m_aSources3D = new List<AudioSource>();

		// Music
		m_pMusic 				= gameObject.AddComponent<AudioSource>();
        // The music source loops, so it keeps playing until it is stopped or fades out.
        m_pMusic.playOnAwake    = false;
        m_pMusic.loop           = true;
    }
	
	
	// MUSIC //
	// --------------------------------------------------------------------------------------------
	
	// Plays a music
	public virtual void PlayMusic(string strMusicName, float fVolume)
	{
		// PlayMusicInternal gets a delay of 0 here, so playback starts immediately and only if the
		// source is idle.
		PlayMusicInternal(strMusicName, 0, fVolume);			
	}
	
	
	public virtual void PlayMusicDelayed(string strMusicName, float fDelay, float fVolume)
	{
		// Music already playing keeps playing. Update replaces it once TotalTime minus this start
		// reaches fDelay, so a call at time 10 with a delay of 3 switches at the first frame at or
		// after 13.
		m_fNextMusicStartTime 	= TimeManager.Instance.MasterSource.TotalTime;
		m_fNextMusicDelay 		= fDelay;
		m_fDelayedMusicVol		= fVolume;
		m_pNextMusicClip 		= GetSoundClip(strMusicName);
		m_bMusicDelayed 		= true;
	}
	
	// Plays a music
	private void PlayMusicInternal(string strMusicName, float fDelay, float fVolume)
	{
		// If the music is already playing, only the clip and volume are set here, and Play is
		// skipped.
		m_pMusic.clip 	= GetSoundClip(strMusicName);
		m_pMusic.volume = fVolume;
		
		if(fDelay > 0)
		{
			m_pMusic.Stop();
			m_pMusic.PlayDelayed(fDelay);
		}
		else if(!m_pMusic.isPlaying)
        	m_pMusic.Play();
		
		// Mute is set again on every call, so a disabled music setting still holds for new tracks.
		m_pMusic.mute = !MusicEnabled;
	}
	
	// Sets music volume
	public virtual void SetMusicVolume (float fVolume)
	{
		m_pMusic.volume = fVolume;
	}
	
	// Stops the music
	public virtual void StopMusic()
	{
		if(m_pMusic != null)
			m_pMusic.Stop();
	}
	
	// Fades out the music
	public virtual void FadeOutMusic(float fFadeDuration)
	{
		// The current volume becomes the fade's start point: at 0.6 over 2 seconds, it is 0.3
		// after 1 second and reaches 0 after 2, when Update stops the music.
		if(m_pMusic != null)
		{
			m_bFadeMusic = true;
			m_fFadeDuration = fFadeDuration;
			m_fFadeStartTime = TimeManager.Instance.MasterSource.TotalTime;
			m_fFadeStartVolume = m_pMusic.volume;
		}
	}
	
	
	public virtual void PlayAmbientSound(string strAmbientName, float fVolume)
	{
		AudioSource source 	= PlaySoundInternal(strAmbientName, fVolume, true, false, 0, false);
		// May push null when the pool is full; StopAmbientSounds skips those entries.
		m_aAmbients.Push(source);
	}
	
	public virtual void StopAmbientSounds()
	{
		if(m_aAmbients == null)
			return;
		
		// Pops every entry, so the stack is empty afterwards even for entries that were skipped.
		int iCount = m_aAmbients.Count;
		if(iCount <= 0)
			return;
		
		for(int i=0; i<iCount; ++i)
		{
			AudioSource source = m_aAmbients.Pop();
			if(source == null || source.clip == null)
				continue;
			
			source.Stop();
		}
	}
	
	public virtual void Play3DSound(AudioSource pSource)
	{
		pSource.Play();
		pSource.mute = !AudioEnabled;
		
		// These sources belong to the caller. They are kept here only so PauseSources and
		// ResumeSources can mute them. A source is added again on each call.
		m_aSources3D.Add(pSource);
	}	

	public virtual void Play3DSound(AudioSource pSource, AudioClip pClip)
	{
		pSource.clip	= pClip;
		pSource.Play();
		pSource.mute = !AudioEnabled;
		
		m_aSources3D.Add(pSource);
	}	
			
	
	// SOUNDS //
	// --------------------------------------------------------------------------------------------
	
	public virtual void PlaySound(string strSoundName)
	{
		// The simple overloads default to volume 1, no loop, no delay, and muting when sources are
		// paused.
		PlaySoundInternal(strSoundName, 1.0f, false, false, 0, false);
	}
	
	public virtual void PlaySound(string strSoundName, float fVolume)
	{
		PlaySoundInternal(strSoundName, fVolume, false, false, 0, false);
	}

	public virtual void PlaySound(string strSoundName, float fVolume, bool bLooping)
	{
		PlaySoundInternal(strSoundName, fVolume, bLooping, false, 0, false);
	}
	
	
	public virtual void PlaySound(string strSoundName, float fVolume, bool bLooping, bool bPlayOnAwake)
	{
		PlaySoundInternal(strSoundName, fVolume, bLooping, bPlayOnAwake, 0, false);
	}


	
	public virtual void PlaySound(string strSoundName, float fVolume, bool bLooping, bool bPlayOnAwake, bool playInPause)
	{
		PlaySoundInternal(strSoundName, fVolume, bLooping, bPlayOnAwake, 0, playInPause);	
	}

	public virtual void PlaySoundDuringPause(string strSoundName)
	{
		// playInPause lets the sound start unmuted while sources are paused, as long as audio is
		// enabled.
		PlaySoundInternal(strSoundName, 1.0f, false, false, 0, true);		
	}
	
	
	public virtual void PlaySoundWithFade(string strSoundName, float fFadeTime)
	{
		AudioSource source = PlaySoundInternal(strSoundName, 1.0f, false, false, 0, false);
		// Update lowers its volume by 0.005 per frame while audio is enabled, so from 1.0 it stops
		// after 200 frames.
		if(source != null)
			m_kFadingSoundsList.Add(source);
	}
	
	// Plays a sound with a delay (in seconds)
	public virtual void PlaySoundDelayed(string strSoundName, float fDelay)
	{
		PlaySoundInternal(strSoundName, 1.0f, false, false, fDelay, false);
	}
	
	public virtual void PlaySoundDelayed(string strSoundName, float fVolume, float fDelay)
	{
		PlaySoundInternal(strSoundName, fVolume, false, false, fDelay, false);
	}
	
	public virtual void PlaySoundDelayed(string strSoundName, float fVolume, bool bLooping, float fDelay)
	{
		PlaySoundInternal(strSoundName, fVolume, bLooping, false, fDelay, false);
	}
	
	public virtual void PlaySoundDelayed(string strSoundName, float fVolume, bool bLooping, float fDelay, bool playInPause)
	{
		PlaySoundInternal(strSoundName, fVolume, bLooping, false, fDelay, playInPause);
	}
	
	public virtual void PlaySoundRange(string strSoundName, int iRange)
	{
		// Random.Range with ints excludes the upper bound, so an iRange of 3 turns "step" into
		// "step0", "step1" or "step2".
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), 1.0f, false, false, 0, false);
	}
	
	public virtual void PlaySoundRange(string strSoundName, int iRange, float fVolume)
	{
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), fVolume, false, false, 0, false);
	}
	
	public virtual void PlaySoundRange(string strSoundName, int iRange, float fVolume, bool bLooping)
	{
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), fVolume, bLooping, false, 0, false);
	}
	
	public virtual void PlaySoundRange(string strSoundName, int iRange, float fVolume, bool bLooping, bool bPlayOnAwake)
	{
		PlaySoundInternal(strSoundName + Random.Range(0, iRange), fVolume, bLooping, bPlayOnAwake, 0, false);
	}
	
	public virtual void StopSound(string strSoundName)
	{
		// Checks only pool sources, not music or 3D sources. It matches on the clip asset's name,
		// which is the name without SOUNDS_PATH.
		for(int i=0; i<AUDIO_SOURCES; ++i)
		{
			if(m_aSources[i] == null || m_aSources[i].clip == null)
				continue;
			
			if(m_aSources[i].clip.name == strSoundName)
			{
				m_aSources[i].Stop();
			}
		}
	}
	
	
	#region help functions
	// Gets the AudioClip by its name
	public AudioClip GetAudioClip(string strSoundName)
	{
		// Reads only the cache, so it returns null for a name that has never been played or
		// loaded.
		AudioClip audioClip = null;
		m_kSoundsHash.TryGetValue(strSoundName, out audioClip);
		return audioClip;
	}
	
    private AudioSource GetValidSource()
    {
        // Picks the first non-playing source in index order. A muted source is still playing, so
        // it counts as busy.
        for (int i=0; i<AUDIO_SOURCES; ++i)
        {
            if (m_aSources[i] == null)
                continue;
			
            if (!m_aSources[i].isPlaying)
				return m_aSources[i];
        }

        Debug.LogWarning("[ WARNING ] : AudioManager::GetValidSource() -> pool size is too small!");
        return null;
    }
	
    private AudioSource PlaySoundInternal(string strSoundName, float fVolume, bool bLooping, bool bPlayOnAwake, float fDelay, bool playInPause)
    {
        AudioSource source = GetValidSource();
        if (source == null)
            return null;
		
		// A reused source no longer plays the sound that was fading on it.
		m_kFadingSoundsList.Remove(source);
        source.volume       = fVolume;
        source.loop         = bLooping;
        source.clip         = GetSoundClip(strSoundName);
        // Always false; the bPlayOnAwake argument is not applied.
        source.playOnAwake  = false;
       	// Muted when audio is off, or when sources are paused and the call is not marked
       	// playInPause. With sources paused, PlaySound starts muted and PlaySoundDuringPause starts
       	// audible.
       	source.mute = ((!AudioEnabled) || (m_bSourcesPaused && !playInPause));
		
        if (fDelay <= 0.0f)
        {
            source.Play();
        }
        else
        {
            source.PlayDelayed(fDelay);
        }

		return source;
    }

	private AudioClip GetSoundClip(string strClip)
	{
		
        AudioClip clip = null;
		m_kSoundsHash.TryGetValue(strClip, out clip);
		// A cached null counts as a miss, so a missing clip is loaded from Resources again on each
		// request and warns each time.
		if (clip == null)
		{
            clip = Resources.Load(SOUNDS_PATH + "/" + strClip) as AudioClip;
  		    m_kSoundsHash[strClip] = clip;
		}
			
        if (clip == null)
        {
            Debug.LogWarning("[ WARNING ] : AudioManager::PlaySound -> sound not found ! " + strClip);
            return null;
        }
            
		return clip;
    }
	#endregion
	

	/// <summary>
	/// Stops the pool and the ambients and cancels any pending delayed music and music fade. Music
	/// that is playing keeps playing, reset to volume 1.
	/// </summary>
	public void StopAllSources()
	{
		for(int i=0; i<AUDIO_SOURCES; ++i)
			m_aSources[i].Stop();

		StopAmbientSounds();

		m_bMusicDelayed = false;
		m_bFadeMusic = false;
		m_pMusic.volume = 1.0f;
	}
	
	// SETTINGS //
	// --------------------------------------------------------------------------------------------
	// Music and audio can be disabled and enabled on demand with these funcitons
	public void DisableAudio()
	{
		// When MusicControl is false, music follows the audio setting; otherwise it keeps its own
		// setting.
		AudioEnabled = false;
		PlayerPrefs.SetInt("AudioEnabled", 0);
		
		PauseSources();

		if(!MusicControl)
		{
			DisableMusic();
		}
	}
	
	public void EnableAudio()
	{
		AudioEnabled = true;
		PlayerPrefs.SetInt("AudioEnabled", 1);
		
		if(!MusicControl)
		{
			EnableMusic();
		}

		// If the master time source is paused, sources stay muted until OnResume unmutes them.
		if(!TimeManager.Instance.MasterSource.IsPaused)
		{
			ResumeSources();
		}

	}
	
	public void DisableMusic()
	{	
		MusicEnabled = false;
		PlayerPrefs.SetInt("MusicEnabled", 0);
		// Mutes instead of stopping, so the track keeps its position.
		PauseMusic();
	}
	
	public void EnableMusic()
	{
		MusicEnabled = true;
		PlayerPrefs.SetInt("MusicEnabled", 1);
		
		if(!TimeManager.Instance.MasterSource.IsPaused)
		{
			ResumeMusic();
		}
	}
	
	
	public void ToggleAudio()
	{
		AudioEnabled = !AudioEnabled;

		// Unlike EnableAudio, this resumes sources without checking whether the master time source
		// is paused.
		PlayerPrefs.SetInt("AudioEnabled", (AudioEnabled) ? 1 : 0);

		if(AudioEnabled)
		{
			ResumeSources();
		}
		else
		{
			PauseSources();
		}

		if(!MusicControl)
		{
			if(AudioEnabled)
				EnableMusic();
			else
				DisableMusic();
		}
	}
	
	private void PauseSources()
	{
		if(m_aSources == null)
			return;
		
		// While set, new pool sounds start muted unless they are marked playInPause.
		m_bSourcesPaused = true;
		for(int i=0; i<AUDIO_SOURCES; ++i)
		{
			if(m_aSources[i] != null)
				m_aSources[i].mute = true;
		}

		// 3D sources.
		int count = m_aSources3D.Count;
		// Walks backwards so that RemoveAt on destroyed sources, which compare equal to null in
		// Unity, does not skip an entry.
		for(int i=(count - 1); i>=0; --i)
		{
			if(m_aSources3D[i] == null)
				m_aSources3D.RemoveAt(i);
			else
				m_aSources3D[i].mute = true;
		}
	}
	
	private void ResumeSources()
	{
		if(m_aSources == null)
			return;
		
		m_bSourcesPaused = false;
		for(int i=0; i<AUDIO_SOURCES; ++i)
		{
			if(m_aSources[i] != null)
				m_aSources[i].mute = false;
		}

		// 3D sources.
		int count = m_aSources3D.Count;
		for(int i=(count - 1); i>=0; --i)
		{
			if(m_aSources3D[i] == null)
				m_aSources3D.RemoveAt(i);
			else
				m_aSources3D[i].mute = false;
		}

	}
	
	private void PauseMusic()
	{
		if(m_pMusic == null)
			return;
		
		m_pMusic.mute = true;
	}
	
	private void ResumeMusic()
	{
		if(m_pMusic == null)
			return;
		
		m_pMusic.mute = false;
		
		
		// Restarts the current clip when it is not playing, for example after StopMusic or a
		// finished fade.
		if (!m_pMusic.isPlaying)
			m_pMusic.Play();
	}

	/// <summary>
	/// Hook called at the end of Update, but only while audio is enabled.
	/// </summary>
	public virtual void UpdateManager()
	{

	}
		
	// Update is called once per frame
	protected void Update ()
	{
		// Music FadeOut
		if(m_bFadeMusic && m_pMusic != null)
		{
			// At start volume 0.8 with a 4-second fade, 1 second in gives a factor of 0.75 and a
			// volume of 0.6.
			float fFadeFactor = 1.0f - Mathf.Clamp01((TimeManager.Instance.MasterSource.TotalTime - m_fFadeStartTime) / m_fFadeDuration);
			
			m_pMusic.volume = fFadeFactor * m_fFadeStartVolume;
			
			if(m_pMusic.volume <= 0)
			{
				// Rewinds so the next Play starts the track from the beginning.
				m_pMusic.time = 0;
				m_pMusic.Stop();
				m_bFadeMusic = false;
			}
		}
		
		//Delayed Music
		if(m_bMusicDelayed)
		{
			if((TimeManager.Instance.MasterSource.TotalTime - m_fNextMusicStartTime) >= m_fNextMusicDelay)
			{
				m_bMusicDelayed = false;
				
				m_pMusic.clip = m_pNextMusicClip;
				m_pMusic.volume = m_fDelayedMusicVol;
				m_pMusic.Play();
			}
		}
		
			
		
		// Returning here also freezes the fading sounds and skips UpdateManager while audio is
		// off.
		if(!AudioEnabled)
		{
			return;
		}

		if(m_kFadingSoundsList == null)
			return;
			
		int iSoundCount = m_kFadingSoundsList.Count;
		if(iSoundCount > 0)
		{
			for(int i=0; i<iSoundCount; ++i)
			{
				var source = m_kFadingSoundsList[i];
				// The decrement is per frame rather than per second, so how long a fade lasts
				// depends on the frame rate.
				source.volume -= 0.005f;
				if(source.volume <= 0)
				{
					source.Stop();
					m_kFadingSoundsList.RemoveAt(i);
					iSoundCount--;
					continue;
				}
			}
		}
		
		UpdateManager();
	}
	
	
	
	#region pause
	
	void OnPause()
	{
		// Only categories that are enabled are touched, so a disabled setting stays muted through
		// pause and resume.
		if(AudioEnabled)
		{
			PauseSources();
		}
		
		if(MusicEnabled)
		{
			PauseMusic();
		}
	}
	
	void OnResume()
	{
		if(AudioEnabled)
		{
			ResumeSources();
		}
		
		if(MusicEnabled)
		{
			ResumeMusic();
		}
	}
	#endregion
}
