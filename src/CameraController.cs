/*
 * Makes the camera follow a target at a fixed offset, with wandering positional noise and a timed
 * shake added on top. Update counts down the shake and moves a noise vector toward a random point,
 * choosing a new point each time it gets there. FixedUpdate then lerps the camera toward target
 * position plus offset plus that noise. SetTarget runs from Start and needs a non-null target,
 * because it subtracts the target's position from the offset.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour {

	public Transform target;
	public Vector3 offset;
	public float speed = 10f;
	public float noisePositionSpeed = 0.3f;

	public Vector3 positionNoise;
	public AnimationCurve noisePositionCurve;

	Vector3 currentPositionNoise;
	Vector3 targetNoise;


	Vector3 shakeOffset;
	float shakeSpeed;
	float shakeTime;
	Vector3 targetShake;

	public bool useOriginalPositionAsOffset = true;

	private float noisePostionSpeedModifier = 1;

	void Start () 
	{
		// With this flag the offset starts as the camera's own world position, and SetTarget then
		// turns it into a position relative to the target.
		if (useOriginalPositionAsOffset) {
			offset = transform.position;
		}

		SetTarget (target);
	}

	void Update()
	{
		if (shakeTime > 0) {
			shakeTime -= Time.deltaTime;
			// In the last 0.2 seconds the shake amplitude is cleared, so new noise targets no
			// longer include shake.
			if (shakeTime < 0.2f) {
				shakeOffset = Vector3.zero;
				targetShake = Vector3.zero;
			}
		}  else if (shakeSpeed != 0) {
			shakeOffset = Vector3.zero;
			shakeSpeed = 0;
		}

		//Calculates new noise
		if ((targetNoise - currentPositionNoise).sqrMagnitude < 0.001f) {
			shakeOffset.x = Random.Range (-targetShake.x, targetShake.x);
			shakeOffset.y = Random.Range (-targetShake.y, targetShake.y);
			shakeOffset.z = Random.Range (-targetShake.z, targetShake.z);
			
			targetNoise.x = Random.Range(-positionNoise.x, positionNoise.x) + shakeOffset.x;
			targetNoise.y = Random.Range(-positionNoise.y, positionNoise.y) + shakeOffset.y;
			targetNoise.z = Random.Range(-positionNoise.z, positionNoise.z) + shakeOffset.z;

		}

		// The curve input is the dot of the two unit directions, from -1 for opposite to 1 for
		// aligned.
		noisePostionSpeedModifier = noisePositionCurve.Evaluate (Vector3.Dot(targetNoise.normalized, currentPositionNoise.normalized));

		currentPositionNoise = Vector3.MoveTowards (currentPositionNoise, targetNoise, Time.deltaTime * (noisePositionSpeed * noisePostionSpeedModifier + shakeSpeed));
	}

	void FixedUpdate()
	{
		Vector3 targetPosition = target.position + offset + currentPositionNoise;
		transform.position = Vector3.Lerp(transform.position, targetPosition, Time.fixedDeltaTime * speed);
	}

	public void SetTarget(Transform _target)
	{
		target = _target;
		// Subtracting makes the offset relative. A camera at (0,5,-10) with a target at (0,2,0)
		// gives an offset of (0,3,-10), which keeps the starting distance.
		offset -= target.position;
	}

	public void ChangeNoiseOptions(float _newSpeed, Vector3 _noiseOffset, bool _smoothChange)
	{
		if (_smoothChange) {
			DOTween.To (() => {return noisePositionSpeed;},
				x => {noisePositionSpeed = x;},
				_newSpeed, 
				5);

			DOTween.To (() => {return positionNoise;},
				x => {positionNoise = x;},
				_noiseOffset, 
				5);
		} 
		else {
			positionNoise = _noiseOffset;
			noisePositionSpeed = _newSpeed;
		}
	}

	/// <summary>
	/// For _time seconds, _force is added to the noise speed and each new noise target is widened
	/// by up to _maxMovement on each axis.
	/// </summary>
	public void Shake(float _time, float _force, Vector3 _maxMovement)
	{
		shakeSpeed = _force;
		targetShake = _maxMovement;
		shakeTime = _time;
	}

}
