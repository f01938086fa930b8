/*
 * Plays music and sound effects through a pool of child AudioSources built in Awake, and sets
 * three exposed volume parameters on one AudioMixer. Callers reach it through Instance, then call
 * MusicPlay or a PlaySound overload. Each public overload routes into the private PlaySound, which
 * uses a caller-supplied source or claims an idle one from GetFreeAudioSource. MusicPlay and
 * GetFreeAudioSource share musicSource, so sound effects never take over the music player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace IxvoZo
{
	public class SoundManager : MonoBehaviour
	{
		private const string MASTER_VOLUME_PARAMETER = "MasterVolume";
		private const string MUSIC_VOLUME_PARAMETER = "MusicVolume";
		private const string FX_VOLUME_PARAMETER = "FXVolume";

		public AudioMixer generalAudioMixer;
		public AudioMixerGroup fxGroup;
		public AudioMixerGroup fxGenericGroup;
		public AudioMixerGroup musicGroup;

		/// <summary>
		/// Lookup order is the cached reference, then any SoundManager already in the scene, then a
		/// new copy of the "SoundManager" prefab from Resources, so the first access may create the
		/// object.
		/// </summary>
		public static SoundManager Instance
		{
			get {
				if (instance == null) {
					instance = FindObjectOfType<SoundManager>();
					if (instance == null) {
						GameObject SoundsManagerObject = Instantiate(Resources.Load<GameObject>("SoundManager"));
						instance = SoundsManagerObject.GetComponent<SoundManager>();
					}

					return instance;
				} else {
					return instance;
				}
			}
			private set
			{
				instance = value;
			}
		}

		public int numberOfAudioSources = 10;
		public float generalVolume;
		public float musicVolume;
		public float fxVolume;

		List<AudioSource> audioSourcePool = new List<AudioSource>();
		List<AudioSource> audioSourceInControl = new List<AudioSource>();

		private AudioSource musicSource;
		private static SoundManager instance;

		/// <summary>
		/// The pool is filled only here: with the default 10, ten children indexed 0 to 9 are made,
		/// capping how many pooled sounds can play at once.
		/// </summary>
		void Awake()
		{
			for (int i = 0; i < numberOfAudioSources; i++)
			{
				GameObject newAudioSourceObject = new GameObject();
				newAudioSourceObject.name = string.Format("AdudioSource{0}", i);
				newAudioSourceObject.transform.parent = transform;
				newAudioSourceObject.AddComponent<AudioSource>();
				audioSourcePool.Add(newAudioSourceObject.GetComponent<AudioSource>());
			}

			StartCoroutine(DelayedVolumeConfig());
		}

		/// <summary>
		/// Applies the inspector volumes at the end of the frame rather than inside Awake.
		/// </summary>
		private IEnumerator DelayedVolumeConfig ()
		{
			yield return new WaitForEndOfFrame ();
			SetMasterVolume(generalVolume);
			SetFXVolume(fxVolume);
			SetMusicVolume(musicVolume);
		}

		/// <summary>
		/// The first call claims an idle pooled source and adds the _Music suffix to its name once.
		/// Later calls reuse that source, swap the clip and restart it without looping. If no
		/// source is free, nothing plays.
		/// </summary>
		public void MusicPlay(AudioClip _audioClip)
		{
			if (musicSource == null)
			{
				musicSource = GetFreeAudioSource();
				if (musicSource != null)
				{
					musicSource.name = string.Format("{0}_Music", musicSource.name);
				}
			}
			
			if (musicSource != null)
			{
				musicSource.outputAudioMixerGroup = musicGroup;
				musicSource.clip = _audioClip;
				musicSource.volume = 1;
				musicSource.pitch = 1;
				musicSource.loop = false;
				musicSource.Play();
			}
		}

		public AudioSource PlaySound(AudioClip _audioClip, bool _isLoop = false)
		{
			return PlaySound(_audioClip, fxGenericGroup, 1, 1, null, _isLoop);
		}

		public AudioSource PlaySound(AudioClip _audioClip, float _volume, float _pitch, bool _isLoop = false)
		{
			return PlaySound(_audioClip, fxGenericGroup, _volume, _pitch, null, _isLoop);
		}

		public AudioSource PlaySound(AudioClip _audioClip, AudioSource _audioSource, bool _isLoop = false)
		{
			return PlaySound(_audioClip, fxGenericGroup, 1, 1, _audioSource, _isLoop);
		}

		public void SetMasterVolume(float _volume)
		{
			SetVolumeToParameter(_volume, MASTER_VOLUME_PARAMETER);
		}

		public void SetFXVolume(float _volume)
		{
			SetVolumeToParameter(_volume, FX_VOLUME_PARAMETER);
		}

		public void SetMusicVolume(float _volume)
		{
			SetVolumeToParameter(_volume, MUSIC_VOLUME_PARAMETER);
		}

		public void Stop(AudioSource _audioSource)
		{
			if (_audioSource != null)
			{
				_audioSource.Stop();
			}
		}

		/// <summary>
		/// A source counts as idle only when it is not playing, so a looping sound keeps its source
		/// busy until Stop is called on it.
		/// </summary>
		AudioSource GetFreeAudioSource()
		{
			AudioSource audio = new AudioSource();
			// With several idle players, the last idle one in pool order wins; the music player is
			// kept for music.
			foreach(AudioSource audioSources in audioSourcePool)
			{
				if (!audioSources.isPlaying && audioSources != musicSource)
				{
					audio = audioSources;
				}
			}

			if (audio == null)
			{
				Debug.LogError("[ERROR] There is no enough free adudiosources");
			}

			return audio;
		}

		/// <summary>
		/// A caller-supplied source takes priority over the pool. Callers can pass the returned
		/// source to Stop. A spatialBlend of 0 makes playback fully 2D.
		/// </summary>
		private AudioSource PlaySound(AudioClip _audioClip, AudioMixerGroup _group, float _volume, float _pitch, AudioSource _audioSource = null, bool _isLoop = false)
		{
			if (_audioSource != null)
			{
				AddAudioSourceToControlList(_audioSource);
			}

			AudioSource audioSource = _audioSource;
			if (audioSource == null)
			{
				audioSource = GetFreeAudioSource();
			}
			
			if (audioSource != null)
			{
				audioSource.clip = _audioClip;
				audioSource.pitch = _pitch;
				audioSource.volume = _volume;
				audioSource.outputAudioMixerGroup = _group;
				audioSource.spatialBlend = 0;
				audioSource.loop = _isLoop;
				audioSource.Play();
				return audioSource;
			}

			return null;
		}

		/// <summary>
		/// Clamps to 0..1 and maps linearly onto -80..0: 1 gives 0, 0.5 gives -40, and 0 or any
		/// negative gives -80. The parameter must be exposed on generalAudioMixer.
		/// </summary>
		private void SetVolumeToParameter(float _volume, string _parameter)
		{
			float calculateVolume = (Mathf.Clamp01(_volume) * 80) - 80;
			generalAudioMixer.SetFloat(_parameter, calculateVolume);
		}

		/// <summary>
		/// Returns false for a duplicate, so each source is listed once.
		/// </summary>
		private bool AddAudioSourceToControlList(AudioSource _audioSource)
		{
			if (!audioSourceInControl.Contains(_audioSource))
			{
				audioSourceInControl.Add(_audioSource);
				return true;
			}
			return false;
		}
	}
}
