/*
 * Fades every listed audio source to silent over one second with DOTween, then stops each source
 * when its own fade completes.
 */
using UnityEngine;
using DG.Tweening;

public class AmbienceSounds : MonoBehaviour {

	public AudioSource[] audios;

	public void DisableAudioSource()
	{
		for(int i = 0; i < audios.Length; i++) {
			// Each pass gets its own local copy, so each closure keeps its own source rather than
			// sharing the loop index.
			AudioSource tempAudio = audios[i];
			DOTween.To (() => {return tempAudio.volume;},
				x => {tempAudio.volume = x;},
				0,
				1).OnComplete(()=>TweenCompleted(tempAudio));
		}

	}

	void TweenCompleted(AudioSource _audio)
	{
		_audio.Stop();
	}

}
