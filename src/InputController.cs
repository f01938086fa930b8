using UnityEngine;

/// <summary>
/// Designed to handle inputs
/// </summary>
public class InputController : MonoBehaviour {

	/// <summary>
	/// The boolean to use keyboard or swipes as input
	/// with Touch3D we will use also your finger touch raw value to activate power
	/// </summary>

	[SerializeField]
	private bool useKeyboard;

	// anyone can listen to this actions
	public event OnPlayerAction onPlayerAction;
	public delegate void OnPlayerAction (PLAYER_POSITIONS _playerPosition);
	public enum PLAYER_POSITIONS { None, Left,Center,Right}

	// and activate some special powers depending on FINGER RAW PRESURE (3d Touch)
	public event On3DTouch on3DTouch;
	public delegate void On3DTouch ();

	void Start () {
		// Overrides the serialized value, so touch or mouse input is always used.
		useKeyboard = false;
	}
	
	void Update () {
		// Starts at Center each frame, so the listeners get Center whenever no button is held.
		PLAYER_POSITIONS pose = PLAYER_POSITIONS.Center;

		if (!useKeyboard) {
				// Left of the screen's middle moves left, the middle and right move right.
				float posOnX = Input.mousePosition.x;
				// if mouse down
				if (Input.GetMouseButton (0)) {
					float middleScreen = Screen.width / 2f;
					if (posOnX < middleScreen) {
						// if mouse is at left
						pose = PLAYER_POSITIONS.Left;
					} else {
						// if mouse is at right
						 pose = PLAYER_POSITIONS.Right;
					}
					Debug.Log (posOnX + "   " + middleScreen);
				}
				// if mouse up
				if (Input.GetMouseButtonUp (0)) {
					pose = PLAYER_POSITIONS.Center;
			}
		} else {
			if (Input.GetKey (KeyCode.LeftArrow)) {
				pose = PLAYER_POSITIONS.Left;
			} else if (Input.GetKey (KeyCode.RightArrow)) {
				pose = PLAYER_POSITIONS.Right;
			} else {
				pose = PLAYER_POSITIONS.Center;
			}
		}



		if (onPlayerAction != null) {
			// Raised every frame, not only on change, so listeners must tolerate repeated values.
			onPlayerAction (pose);
		}


		if (Input.touchCount > 0)
		{
			// Only the first touch is checked, and it fires every frame the pressure stays above
			// 3.
			if (Input.GetTouch(0).pressure > 3f && on3DTouch != null)
			{
				on3DTouch();
			}
		}

	}
}
