/*
 * When arriving from the Splash scene, covers the view with an opaque black sprite and fades it
 * out, switching itself off once it is nearly clear. In any other case it switches off at once.
 */
using UnityEngine;

public class FadeGameStart : MonoBehaviour {

	void Awake()
	{
		if (SceneLoader.previousScene == "Splash") {
			SpriteRenderer ren = GetComponent<SpriteRenderer> ();
			ren.color = new Color (0, 0, 0, 1);
		} else {
			gameObject.SetActive (false);
		}
	}

	void Update()
	{
		SpriteRenderer ren = GetComponent<SpriteRenderer> ();
		ren.color = Color.Lerp (ren.color, new Color(0,0,0,0), Time.deltaTime);

		if (ren.color.a < 0.01f) {
			FadeCompleted ();
		}
	}	

	public void FadeCompleted()
	{
		gameObject.SetActive (false);
	}

}
