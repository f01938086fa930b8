/*
 * Sets the chromatic aberration post-process values every frame. In normal play each colour
 * channel's UV offset eases toward a target, and the fade follows the player's life. While the
 * fart-boost state is set, fixed downward offsets and a fade of -1.05 replace this. ToggleFX picks
 * between slow random wandering and a fast return to zero.
 */
using UnityEngine;

public class ChromaticAberrationController : MonoBehaviour {

	ChromaticAberrationPostProcess postProcess;

	Vector2 targetRed;
	Vector2 targetGreen;
	Vector2 targetBlue;

	float speed;

	LiftController liftController;

	LiftController.LiftStates currentState;

	void Start() {
		postProcess = GetComponent<ChromaticAberrationPostProcess> ();
		liftController = GameMode.Instance.liftController;
	}

	void Update() {

		switch (currentState) {

		case LiftController.LiftStates.FART_BOOST:
			postProcess.fadeFactor = -1.05f;
			postProcess.redUVOffset = Vector2.down * 0.005f;
			postProcess.greenUVOffset = Vector2.down * 0.006f;
			postProcess.blueUVOffset = Vector2.down * 0.0055f;
			break;

		default: 
			postProcess.redUVOffset = Vector2.Lerp (postProcess.redUVOffset, targetRed, Time.deltaTime * speed);
			postProcess.greenUVOffset = Vector2.Lerp (postProcess.greenUVOffset, targetGreen, Time.deltaTime * speed);
			postProcess.blueUVOffset = Vector2.Lerp (postProcess.blueUVOffset, targetBlue, Time.deltaTime * speed);

			// New random targets are picked only in wandering mode (speed 0.4), once red is within
			// 0.1 of its target. Green and blue are not checked.
			bool approx = Mathf.Approximately (speed, 0.4f);
			bool distFromTarget = (postProcess.redUVOffset - targetRed).sqrMagnitude < 0.01;

			if (approx && distFromTarget) {
				GetNewUVs ();
			}

			// Mathf.Lerp clamps its input, so a life of 0 or less gives 0.8 and a life of 1 or
			// more gives 0.05.
			postProcess.fadeFactor = Mathf.Lerp (0.8f, 0.05f, liftController.playerCurrentLife);
			break;
		}

	}

	public void ToggleFX(bool _option)
	{
		if (_option == true) {
			speed = 0.4f;
			GetNewUVs ();
		} else {
			speed = 10;
			targetRed = Vector3.zero;
			targetGreen = Vector3.zero;
			targetBlue = Vector3.zero;
				
		}
	}

	public void FartBoost(bool _enable) {
		if (_enable) {
			currentState = LiftController.LiftStates.FART_BOOST;
		} else {
			currentState = LiftController.LiftStates.PLAYING;
		}
	}

	void GetNewUVs()
	{
		targetRed = Random.insideUnitCircle * 0.025f;
		targetGreen = Random.insideUnitCircle * 0.025f;
		targetBlue = Random.insideUnitCircle * 0.025f;
	}
}
