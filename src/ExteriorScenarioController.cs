/*
 * Fades all scenario sprites toward transparent after EnableColorAnim is called, which also turns
 * off the Animator on each colour-animated object. RestoreAlpha sets them back to fully opaque.
 */
using UnityEngine;

public class ExteriorScenarioController : MonoBehaviour {

	public SpriteRenderer[] scenarioSprites;
	public GameObject[] colorAnmiatedObjects;

	bool enableColorAnim;
	public float colorAnimSpeed = 2;

	void Start () {
		
	}

	void Update () {

		//Fading animation
		if (enableColorAnim) {
			for (int i = 0; i < scenarioSprites.Length; i++) {
				Color temp = scenarioSprites [i].color;
				temp.a = Mathf.Lerp (temp.a, 0, Time.deltaTime * colorAnimSpeed);
				scenarioSprites [i].color = temp;
			}

			// Only the last sprite's alpha decides when the fade stops. Every sprite fades at the
			// same rate from its own starting alpha.
			if (scenarioSprites [scenarioSprites.Length - 1].color.a < 0.01f) {
				enableColorAnim = false;
			}
		}
	}

	public void EnableColorAnim()
	{
		enableColorAnim = true;

		foreach (GameObject go in colorAnmiatedObjects) {
			go.GetComponent<Animator> ().enabled = false;
		}
	}

	public void RestoreAlpha()
	{
		for (int i = 0; i < scenarioSprites.Length; i++) {
			Color temp = scenarioSprites [i].color;
			temp.a = 1;
			scenarioSprites [i].color = temp;
		}
	}
}
