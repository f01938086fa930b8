/*
 * After 1.5 s the logo fades in over 1 s, and 0.3 s later a sound plays. After 2.5 s more the logo
 * and background tint to black, and 0.5 s after that "Game" loads, about 4.8 s in all.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using IxvoZo;

public class Splash : MonoBehaviour {
	public SpriteRenderer logo;
	public SpriteRenderer backGround;
  public AudioClip chonSound;

	void Start(){
		StartCoroutine(SplashTimminig());
	}

	private IEnumerator SplashTimminig(){
		yield return new WaitForSeconds(1.5f);
		logo.DOFade(1,1);
		yield return new WaitForSeconds (0.3f);
    SoundManager.Instance.PlaySound(chonSound);
		yield return new WaitForSeconds (2.5f);
		logo.DOFade(0,1);
		backGround.DOColor(Color.black,0.5f);
		logo.DOColor(Color.black,0.5f);

		yield return new WaitForSeconds (0.5f);
		SceneLoader.LoadScene("Game");
	}
}
