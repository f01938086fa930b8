/*
 * Tumble-and-fall animation played after a head hit. Start disables the component, and StartAnim
 * enables Update, which spins the object each frame. Update also moves it sideways in a random
 * direction and vertically by yPositionAnim at the elapsed time, scaled by fallSpeed; StopAnim
 * halts it.
 */
using UnityEngine;

public class PlayerHeadHitAnim : MonoBehaviour 
{
	public AnimationCurve yPositionAnim;
	Transform myTransform;
	float fallXDirection;
	public float rotationSpeed = 1f, fallSpeed = 1f;

	float timeSinceStartAnimation;

	// Use this for initialization
	void Start () 
	{
		myTransform = transform;
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		myTransform.Rotate(Vector3.forward, Time.deltaTime * rotationSpeed);

		// The horizontal step is a fixed 0.01 per unit of fallSpeed, in the sign chosen by
		// StartAnim.
		Vector3 _falling = new Vector3(.01f * Mathf.Sign(fallXDirection), yPositionAnim.Evaluate(timeSinceStartAnimation), 0);
		myTransform.Translate(_falling * Time.deltaTime * fallSpeed, Space.World);
		
		timeSinceStartAnimation += Time.deltaTime;
	}

	public void StartAnim()
	{
		enabled = true;
		fallXDirection = Random.Range(0f, 1f) > .5f ? 1 : -1;
	}

	public void StopAnim()
	{
		enabled = false;
	}
}
