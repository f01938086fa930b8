/*
 * Drives the elevator and the breath-holding game inside it. A LiftStates state machine decides
 * whether the lift moves, how the player's life drains or recovers, and which sounds, camera
 * effects and animations run, and the state is only ever set inside ChangeState. Update builds up
 * speed and changes life each frame, FixedUpdate moves the Rigidbody2D upward by that speed, and
 * Floor triggers report progress to GameMode. Public methods step the lift through intro, moving,
 * playing, death, boost and revival. InputController events move the player between the center,
 * where life drains, and the left or right anchors, where it recovers.
 */
using System.Collections;
using UnityEngine;

public class LiftController : MonoBehaviour 
{
	public enum LiftStates
	{
		WAITING_PLAYER, STOP, MOVING, PLAYING, DEATH, FART_BOOST
	}

	public Transform rightAnchor, leftAnchor, centerAnchor, liftContainer, npcAnchor;
	public GameObject firstFloorDoors;
	public GameObject fartEffect;

	[Space(10)]
	[Header("Game params")]
	public float acceleration = 1f;
	public float maxSpeed = 1000f;
	public float timeToDeath = 2f;
	public float breathRecoveryMaxSpeed = .5f;
	public float fartBoostSpeed = 5f;
	public float fartBoostTime = 3f;

	public ParticleSystem fartBoostParticles;

	public AnimationCurve breathRecoveryCurve;
	public AnimationCurve sofocationCurve;

	/// <summary>
	/// Set by AttachNPC; ChangeState, Fart and boosts dereference it, so AttachNPC must run before
	/// any state change.
	/// </summary>
	GameObject npc;
	LiftStates currentState;
	float currentSpeed;
	/// <summary>
	/// Seconds used for speed; it is capped at 1 while MOVING and reset to 1 on entering PLAYING,
	/// then keeps growing so speed ramps up.
	/// </summary>
	float timePlaying;

	GameMode gameMode;

	InputController inputController;
	Transform player;
	Animator playerAnimator;
	/// <summary>
	/// True while the player holds breath at the center anchor; it chooses between drain and
	/// recovery in Update.
	/// </summary>
	bool isInCenter = true;
	/// <summary>
	/// Life lost per second before the curve is applied, 1 / timeToDeath; with timeToDeath 2 it is
	/// 0.5.
	/// </summary>
	float sofocationSpeed;
	/// <summary>
	/// Level-time stamps that give the x value fed to the suffocation and recovery curves.
	/// </summary>
	float timeEnteredCenter, timeExitedCenter;

	AudioSource breathingAudioSource;
	AudioSource soffocatingAudioSource;
	AudioSource fartBoostAudioSource;

	ChromaticAberrationController postProcessController;

	/// <summary>
	/// Gates motion in FixedUpdate; WAITING_PLAYER clears it, MOVING and PLAYING set it, and other
	/// states leave it as it was.
	/// </summary>
	bool move;

	float fartBoostEndTime;
	GameMode.DEATH_CAUSES deathCause;
	Rigidbody2D myRigidbody;

	/// <summary>
	/// Breath from 0 to 1; reaching 0 while at the center kills the player.
	/// </summary>
	public float playerCurrentLife { get; private set; }

	AudioSource touch3DAudioSource;
	/// <summary>
	/// Last handled input position; while PLAYING, a repeat of it is ignored.
	/// </summary>
	InputController.PLAYER_POSITIONS lastPlayerPosition;

	#region Sounds
	[Space(10)]
	[Header("Sounds")]
	public AudioClip fartSound;
	public AudioClip elevatorMovement;
	public AudioClip sofocating;
	public AudioClip breathing;
	public AudioClip deathSoffocated;
	public AudioClip hitHeadAudio;
	public AudioClip fartBoostAudio, fartBoostEnd;

	#endregion

	/// <summary>
	/// Awake runs before OnEnable, which subscribes to the inputController found here, so the
	/// lookup must stay in Awake.
	/// </summary>
	private void Awake()
	{
		inputController = FindObjectOfType<InputController>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
		playerAnimator = player.GetComponent<Animator>();
		sofocationSpeed = 1 / timeToDeath;
		playerCurrentLife = 1f;
		fartEffect.SetActive(false);
		postProcessController = FindObjectOfType<ChromaticAberrationController>();
		if (postProcessController == null)
		{
			Debug.LogError("[ERROR] You have forgotten to add the post porcess to de main camera");
		}

		touch3DAudioSource = gameObject.AddComponent<AudioSource>();
		// A spatialBlend of 0 makes the source fully 2D.
		touch3DAudioSource.spatialBlend = 0;
		touch3DAudioSource.clip = fartSound;
		touch3DAudioSource.loop = false;
	}

	private void OnEnable()
	{
		inputController.onPlayerAction += HandleonPlayerAction;
		inputController.on3DTouch += HandleOn3DTouch;
	}
	private void OnDisable()
	{
		inputController.onPlayerAction -= HandleonPlayerAction;
		inputController.on3DTouch -= HandleOn3DTouch;
	}

	// Use this for initialization
	void Start () 
	{
		// The breathing and suffocation sources stay silent until GoToBreath or entering PLAYING
		// starts them.
		myRigidbody = GetComponent<Rigidbody2D>();
		gameMode = FindObjectOfType<GameMode>();
		breathingAudioSource = gameObject.AddComponent<AudioSource>();
		breathingAudioSource.loop = true;
		breathingAudioSource.Stop();
		breathingAudioSource.clip = breathing;

		soffocatingAudioSource = gameObject.AddComponent<AudioSource>();
		soffocatingAudioSource.clip = sofocating;
		soffocatingAudioSource.loop = true;
		soffocatingAudioSource.Stop();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// timePlaying advances in every state, but only MOVING and PLAYING read it.
		timePlaying += Time.deltaTime;
		if (currentState == LiftStates.MOVING || currentState == LiftStates.PLAYING)
		{
			if (currentState == LiftStates.MOVING)
			{
				// The cap limits MOVING speed to acceleration; with acceleration 1 the lift moves
				// at 1 unit per second.
				timePlaying = Mathf.Clamp(timePlaying, 0f, 1f);
			}
			// Example: 10 seconds into PLAYING, timePlaying is 11, so with acceleration 1 the
			// speed is 11, limited by maxSpeed.
			currentSpeed = Mathf.Clamp(timePlaying * acceleration, 0f, maxSpeed);
			
			if (currentState == LiftStates.PLAYING)
			{
				// Animation speeds up as life falls: life 1 gives speed 1, life 0.5 gives 2, and
				// life 0 gives 3.
				playerAnimator.speed = 3 - (2f * playerCurrentLife);
				breathingAudioSource.pitch = Mathf.Lerp(1.1f, 1f, playerCurrentLife);

				if (isInCenter)
				{
					float _timePassed = Time.timeSinceLevelLoad - timeEnteredCenter;
					// Drain follows sofocationCurve over the time held at center; with a curve
					// value of 1 and timeToDeath 2, full life empties in 2 seconds.
					playerCurrentLife -= sofocationSpeed * Time.deltaTime * sofocationCurve.Evaluate(_timePassed);
					
					// Asfixiated switches to DEATH, which leaves this branch, so the death runs
					// once per life.
					if (playerCurrentLife <= 0f)
					{
						Asfixiated();
					}
				}
				else if (!isInCenter)
				{// RECOVER LIFE IN LEFT AND RIGHT
					float _timePassed = Time.timeSinceLevelLoad - timeExitedCenter;
					// Recovery scales breathRecoveryMaxSpeed by the curve at the time since
					// leaving center; the clamp keeps life at 1 or below.
					playerCurrentLife += Time.deltaTime * breathRecoveryMaxSpeed * breathRecoveryCurve.Evaluate(_timePassed);
					playerCurrentLife = Mathf.Clamp01(playerCurrentLife);
				}
			}
		}

		if (currentState == LiftStates.DEATH)
		{
			// Each frame the lerp eases speed toward zero, so the lift coasts to a stop after
			// death while move stays set.
			currentSpeed = Mathf.Lerp(currentSpeed, 0f, Time.deltaTime * .45f);
		}
		if (currentState == LiftStates.FART_BOOST)
		{
			// Going back to PLAYING restarts timePlaying at 1 and resumes suffocation at the
			// center.
			if (Time.timeSinceLevelLoad > fartBoostEndTime)
			{
				ChangeState(LiftStates.PLAYING);
			}
		}

	}

	private void FixedUpdate()
	{
		if (move)
		{
			// Example: at speed 100 with a 0.02 s fixed step, the body rises 2 units per step.
			myRigidbody.MovePosition(myRigidbody.position + (Vector2.up * currentSpeed * Time.fixedDeltaTime));
		}
	}
	/// <summary>
	/// Before the per-state work, it resets the boost visuals: the companion's sorting order, the
	/// particles and the post-process boost flag. Because of this, leaving FART_BOOST needs no
	/// separate exit step.
	/// </summary>
	private void ChangeState(LiftStates _stateToChange)
	{
		currentState = _stateToChange;
		npc.GetComponentInChildren<SpriteRenderer>().sortingOrder = 1;
		fartBoostParticles.Stop();
		postProcessController.FartBoost(false);
		// The change after a boost stops its source, plays the boost-end sound and resets the
		// companion to Idle once; the source is cleared so later changes skip this.
		if (fartBoostAudioSource != null)
		{
			fartBoostAudioSource.Stop();
			fartBoostAudioSource = null;
			IxvoZo.SoundManager.Instance.PlaySound(fartBoostEnd);
			npc.GetComponent<Animator>().Play("Idle");
		}
		switch (_stateToChange)
		{
			case LiftStates.MOVING:
				// Reparents only when the player is not already inside, since AttachPlayer also
				// snaps position and rotation.
				if (player.parent != liftContainer)
				{
					AttachPlayer();
				}
				move = true;
				IxvoZo.SoundManager.Instance.PlaySound(elevatorMovement, GetComponent<AudioSource>(), true);
				break;
			case LiftStates.DEATH:
				// GameMode receives deathCause, which every caller sets before switching to DEATH.
				GameMode.Instance.PlayerDeath(deathCause);
				soffocatingAudioSource.Stop();
				Camera.main.GetComponent<CameraController>().ChangeNoiseOptions(10f, new Vector3(7,7,0f), false);
				Camera.main.GetComponent<CameraController>().Shake(2f, 1000f, new Vector3(20, 20, 0));
				break;
			case LiftStates.WAITING_PLAYER:
				move = false;
				break;
			case LiftStates.PLAYING:
				Time.timeScale = 1f;
				move = true;
				isInCenter = true;
				// Entering PLAYING restarts the drain curve at time 0 and the speed ramp at
				// timePlaying 1.
				timeEnteredCenter = Time.timeSinceLevelLoad;
				timePlaying = 1f;
				player.GetComponent<Animator>().Play("Asfixiating");
				Camera.main.GetComponent<CameraController>().ChangeNoiseOptions(20f, new Vector3(2, 2, 0), true);
				soffocatingAudioSource.mute = false;
				soffocatingAudioSource.Play();
				break;
			case LiftStates.FART_BOOST:
				Camera.main.GetComponent<CameraController>().Shake(fartBoostTime, 2000f, new Vector3(20,20,0));
				// The end time is measured in level time and checked in Update.
				fartBoostEndTime = Time.timeSinceLevelLoad + fartBoostTime;
				fartBoostAudioSource = IxvoZo.SoundManager.Instance.PlaySound(fartBoostAudio, true);
				IxvoZo.SoundManager.Instance.PlaySound(fartSound);
				npc.GetComponent<Animator>().Play("Boost");
				npc.GetComponentInChildren<SpriteRenderer>().sortingOrder = 2;
				// Update leaves speed alone during FART_BOOST, so the lift climbs steadily at
				// fartBoostSpeed until PLAYING resumes.
				currentSpeed = fartBoostSpeed;
				PlayerGoToCenter("Surprised");
				fartBoostParticles.Play();
				postProcessController.FartBoost(true);
				break;
		}
	}

	/// <summary>
	/// On death by running out of breath, ChangeState runs first; then the player is removed from
	/// collisions and the death animation and sound play.
	/// </summary>
	void Asfixiated()
	{
		deathCause = GameMode.DEATH_CAUSES.Axfixiated;
		ChangeState(LiftStates.DEATH);
		// Undoes the speed-up caused by low life, so the death animation plays at normal pace.
		playerAnimator.speed = 1f;
		player.GetComponent<Collider2D>().enabled = false;
		playerAnimator.Play("DeathAsfixiated");
		IxvoZo.SoundManager.Instance.PlaySound(deathSoffocated);
	}

	IEnumerator DelayedForce()
	{
		// After the next physics step, the player is pushed upward with a random sideways spread
		// of up to 0.5, scaled by 10000.
		yield return new WaitForFixedUpdate();
		player.GetComponent<Rigidbody2D>().AddForce((Vector2.up + Random.insideUnitCircle * .5f) * 10000f);
	}

	private void OnTriggerEnter2D(Collider2D _collider)
	{
		if (_collider.CompareTag("Floor"))
		{
			// Each Floor trigger counts once: the chunk is credited, its collider is disabled so
			// it cannot fire again, the chunk is scheduled for removal, and GameMode is told about
			// the new floor.
			_collider.transform.parent.GetComponent<FloorChunk>().FloorAccomplished();
			_collider.enabled = false;
			_collider.transform.parent.GetComponent<FloorChunk>().ScheduleForDestroy();
			gameMode.HasChangedFloor(_collider.transform.parent);
			
		}
	}

	IEnumerator DelayedFart()
	{
		// Timed against the companion's fart animation: the effect and sound come at 0.3 s and the
		// player's surprised reaction at 0.5 s.
		yield return new WaitForSeconds(.3f);
		fartEffect.SetActive(true);
		IxvoZo.SoundManager.Instance.PlaySound(fartSound);
		yield return new WaitForSeconds(.2f);
		player.GetComponent<Animator>().Play("Surprised");
	}
	void ResetGame()
	{
		
		// Restores full life, normal animation speed, collisions and the head-hit tumble, then
		// puts the player back at the lift center.
		playerCurrentLife = 1f;
		
		playerAnimator.speed = 1f;
		player.GetComponent<Collider2D>().enabled = true;
		player.GetComponent<PlayerHeadHitAnim>().StopAnim();
		AttachPlayer();
	}

	public void HitHead()
	{
		// Sounds stop and the tumble starts first; the DEATH state then handles GameMode and the
		// camera.
		breathingAudioSource.Stop();
		soffocatingAudioSource.Stop();
		IxvoZo.SoundManager.Instance.PlaySound(hitHeadAudio);
		playerAnimator.Play("DeathHit");
		player.GetComponent<Collider2D>().enabled = false;
		player.GetComponent<Rigidbody2D>().isKinematic = true;
		player.GetComponent<PlayerHeadHitAnim>().StartAnim();
		deathCause = GameMode.DEATH_CAUSES.Hit;
		ChangeState(LiftStates.DEATH);
	}

	public void GoToIntro()
	{
		ChangeState(LiftStates.WAITING_PLAYER);
	}
	public void StartMoving()
	{
		ChangeState(LiftStates.MOVING);
	}

	public void StartPlaying()
	{
		ChangeState(LiftStates.PLAYING);
	}

	public void ToggleDoors(bool _open)
	{
		if (_open)
		{
			firstFloorDoors.GetComponent<Animator>().Play("OpenElevatorDoors");
		}
		else
		{
			firstFloorDoors.GetComponent<Animator>().Play("CloseElevatorDoors");
		}
	}

	public void AttachPlayer()
	{
		player.position = centerAnchor.position;
		player.rotation = Quaternion.identity;
		player.parent = liftContainer;
	}

	public void AttachNPC(GameObject _npc)
	{
		// Parents the companion, snaps it to the anchor's world position, and stores the reference
		// that ChangeState and Fart use.
		_npc.transform.parent = npcAnchor;
		_npc.transform.position = npcAnchor.position;
		npc = _npc;

	}

	public void Fart()
	{
		npc.GetComponent<Animator>().Play("NpcFart");
		StartCoroutine(DelayedFart());
	}

	public void AddLife(float _quanity)
	{
		// Replaces life with the value clamped to 0..1; for example, 1.4 gives 1 and -0.2 gives 0.
		playerCurrentLife = Mathf.Clamp01(_quanity);
	}

	public void PickedFartBoost()
	{
		ChangeState(LiftStates.FART_BOOST);
	}

	public void Revive()
	{
		ResetGame();

		ChangeState(LiftStates.FART_BOOST);
	}

	void HandleonPlayerAction(InputController.PLAYER_POSITIONS _playerPosition)
	{
		// Input is ignored outside PLAYING and FART_BOOST.
		if (currentState != LiftStates.PLAYING && currentState != LiftStates.FART_BOOST)
			return;

		// Only a change of position does anything, so repeated input for the same side is ignored.
		if (currentState == LiftStates.PLAYING && lastPlayerPosition != _playerPosition)
		{
			lastPlayerPosition = _playerPosition;

			switch (_playerPosition)
			{
				case InputController.PLAYER_POSITIONS.Center:
					postProcessController.ToggleFX(true);

					// Starts the loop if it is stopped; otherwise it unmutes the loop that
					// GoToBreath muted.
					if (!soffocatingAudioSource.isPlaying)
					{
						soffocatingAudioSource.Play();
					}
					else
					{
						soffocatingAudioSource.mute = false;
					}
					PlayerGoToCenter("Asfixiating");
					// Each return to the center restarts the drain curve from its beginning.
					timeEnteredCenter = Time.timeSinceLevelLoad;
					break;

				case InputController.PLAYER_POSITIONS.Left:
					GoToBreath(false);

					break;

				case InputController.PLAYER_POSITIONS.Right:
					GoToBreath(true);

					break;
			}
		}
		else if (currentState == LiftStates.FART_BOOST)
		{
			// During a boost, any input keeps the player at the center, and Center is recorded as
			// the last position.
			PlayerGoToCenter("Surprised");
			lastPlayerPosition = InputController.PLAYER_POSITIONS.Center;

		}
	}

	void PlayerGoToCenter(string _animation)
	{
		// Parents the player to the center anchor and resets the flip; stopping the breathing
		// sound and setting isInCenter switch Update to draining.
		player.parent = centerAnchor;
		player.localPosition = Vector3.zero;
		playerAnimator.Play(_animation);

		breathingAudioSource.Stop();
		player.localScale = Vector3.one;
		isInCenter = true;
	}

	void HandleOn3DTouch()
	{
		// Plays the fart clip without restarting one that is still playing.
		if (!touch3DAudioSource.isPlaying)
		{
			touch3DAudioSource.Play();
		}
	}

	void GoToBreath(bool _isRight)
	{
		Transform breathingAnchor = null;
		Vector3 breathingScale = Vector3.one;
		// The left anchor mirrors the player with an x scale of -1.
		if (_isRight)
		{
	     	breathingAnchor = rightAnchor;
			breathingScale = Vector3.one;
		}
		else
		{
			breathingAnchor = leftAnchor;
			breathingScale = new Vector3(-1, 1, 1);
		}

		playerAnimator.Play("Breath");
		player.parent = breathingAnchor;

		player.localPosition = Vector3.zero;
		if (soffocatingAudioSource != null)
		{
			soffocatingAudioSource.mute = true;
		}
		breathingAudioSource.Play();
		player.localScale = breathingScale;
		isInCenter = false;

		// Starts the recovery curve from time 0 and turns off the center post-process effect.
		timeExitedCenter = Time.timeSinceLevelLoad;
		postProcessController.ToggleFX(false);
		player.GetComponent<PlayerController>().ChangeSide();
	}
}
