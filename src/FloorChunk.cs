/*
 * Handles one floor segment. At start it hides some obstacles based on difficulty and dims its
 * light. Initialize sets the floor label and wall colours, and FloorAccomplished lights the floor
 * with sound and particles. ScheduleForDestroy removes it five seconds later unless the game is in
 * the Death state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Colors;

public class FloorChunk : MonoBehaviour {

	public TextMesh floorNumber;
	public SpriteRenderer floorLight;
	public Color disabledFloorColor;
	public Color enabledFloorColor;
	public AudioClip enableSound;
	public GameObject particleOnEnable;

	public enum FLOOR_DIFICULTY { Easy, Normal, Hard };

	[Tooltip("For coloring")]
	public SpriteRenderer[] wallSprites;

	public List<GameObject> collisionObjects = new List<GameObject> ();

	public FloorChunk.FLOOR_DIFICULTY dificulty;

	void Start() 
	{
		float invDifficulty = 1.0f - GameMode.Instance.GetCurrentDifficulty();
		// Lower difficulty hides more obstacles. With 10 objects and difficulty 0.3, floor(10 ×
		// 0.7) = 7 random picks are disabled. Picks can repeat, so fewer distinct objects may be
		// hidden.
		int objectsCount = Mathf.FloorToInt (collisionObjects.Count * invDifficulty);

		for (int i = 0; i < objectsCount; i++) {
			int index = Random.Range (0, collisionObjects.Count);
			collisionObjects [index].gameObject.SetActive (false);
		}

		floorLight.color = disabledFloorColor;

		particleOnEnable.SetActive (false);
	}

	public void Initialize(int _floorNumber, Palette _palette)
	{
		string floorName = "B1";

		// Floor 0 is shown as B1, and every other floor shows its number.
		if (_floorNumber != 0)
			floorName = _floorNumber + "";
		floorNumber.text = floorName;

		int colorIndex = 0;
		foreach (SpriteRenderer i in wallSprites) 
		{
			i.color = _palette.colors [colorIndex];
			colorIndex++;
			if (colorIndex >= _palette.colors.Length) {
				colorIndex = 0;
			}	
		}
	}

	public void FloorAccomplished()
	{
		if (enableSound != null) {
			GetComponent<AudioSource> ().PlayOneShot (enableSound);
		}

		floorLight.color = enabledFloorColor;

		particleOnEnable.SetActive (true);
	}

	public void ScheduleForDestroy()
	{
		StartCoroutine (DelayedDestroy ());
	}
		
	public Transform GetPowerUpPoint()
	{
		Transform temp = null;
		List<Transform> powerUpAncors = new List<Transform> ();

		// GetComponentsInChildren includes this object's own transform, so a tag on the root also
		// counts.
		foreach (Transform i in GetComponentsInChildren<Transform>()) {
			if (i.CompareTag ("PowerUpAnchor")) {
				powerUpAncors.Add (i);
			}
		}

		if (powerUpAncors.Count > 0) {
			int index = Random.Range (0, powerUpAncors.Count);
			temp = powerUpAncors [index];
		}
		// Stays null when no anchor is found.
		return temp;
	}

	IEnumerator DelayedDestroy()
	{
		yield return new WaitForSeconds (5);

		if (GameMode.Instance.GetCurrentState() != GameMode.GAME_MODE_STATE.Death)
			Destroy (gameObject);
	}
}
