using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Gamelogic.Colors;
using IxvoZo;
using UnityEngine.Analytics;

//This is the class tha manages the loecic of the game, spawning floors, conting points, etc.
public class GameMode : MonoBehaviour {

    //Distance in game units beween floors
    private const float DISTANCE_BETWEEN_FLOORS = 990f;

    //How many floors will spawn when the game starts
    private const int INITIAL_FLOORS_TO_SPAWN = 1;

    //The array of floors to spawn
    public FloorChunk[] floors;

    //Transform used to spawn the first floor
    public Transform firstFloorAnchor;

    //Curve used to set how hard are the floors made depending on the floors the player has passed
    public AnimationCurve difficultyCurve;

    //Gradient used to set te colores of the floors depending on the curve
    public Gradient tileColorsDifficulty;

    //Floors needed to reach the maximum difficulty
    public int floorsForMaxDifficulty = 100;

    //Clampled variables to set the time powerups can spawn
    public MinMax timeForPowerUps;
    
    //How long to wait to spawn powerups agains
    public float timeWithoutPowerUpsAfterPickup = 10f;

    //Array of powerpus to instatiate
    public PowerUp[] powerUps;

    //All the sounds in the game
    [Header("Sounds")]
    [Space(20)]
    public AudioClip callLift;
    public AudioClip doorClose;
    public AudioClip hasChangedFloor;
    
    //Floors classified depending on their difficulty
    List<FloorChunk> easyFloors = new List<FloorChunk>();
    List<FloorChunk> normalFloors = new List<FloorChunk>();
    List<FloorChunk> hardFloors = new List<FloorChunk>();

    public AnimationCurve floorWeightEasy;
    public AnimationCurve floorWeightNormal;
    public AnimationCurve floorWeightHard;

    //NPC normal and rare
    public NPCOptions[] npc;

	//Instance
	static GameMode instance;
	public static GameMode Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<GameMode>();
			}
			return instance;
		}
		private set {
			instance = value;
		}
	}

    //Reference the the LiftController
    public LiftController liftController {
        get;
        private set;
    }

    //Reference of the playerController
    PlayerController playerController;

    //Reference of GameHUD
    GameHUD gameHUD;

    //Reference of PaletteGenerator
    PaletteGenerator palette;

    //The states of the game mode
    public enum GAME_MODE_STATE {
        Intro,
        Playing,
        Death
    }

    //The current game state
    GAME_MODE_STATE currentState = GAME_MODE_STATE.Intro;

    //Which floor is the player at
    int currentFloor;
    int currentFloorPoints = 0;
    int highScore;

    public bool HasRevived {
        get;
        set;
    }

    //The death cause serialized for analytics
    DEATH_CAUSES deathCause;
    public enum DEATH_CAUSES {
        Axfixiated,
        Hit
    }
    
    //Stats for the result screen
    int numberOfFartBoost = 0;
    int numberOfO2 = 0;

    //The parent of the last floor to spawn
    public Transform CurrentFloorTransform {
        get;
        private set;
    }

    //To deacvitave the time scale
    bool showingExitScreen = false;

    public bool amazonBuild = false;

    //Before this time elpases, not power ups can be spawned
    float timeToSpawnPowerUp = 0f;

    public static readonly string HI_SCORE = "HiScore";

    // Initial setup `of the game
    void Awake () {

		// Set before anything else runs so other objects reaching Instance during setup get this
		// object instead of a FindObjectOfType lookup.
		Instance = this;
		
		// A reloaded scene can inherit running tweens and a changed time scale, so both are reset
		// before the new game starts.
		DOTween.KillAll(false);
        Time.timeScale = 1f;

        //Until the first floor is passed, a death reports the first floor anchor
        CurrentFloorTransform = firstFloorAnchor;

        //Find the components we need
        palette = GetComponent<PaletteGenerator>();

        //Classiy the floors depending on their difficulty
        foreach (FloorChunk item in floors) {
            switch(item.dificulty) {
                case FloorChunk.FLOOR_DIFICULTY.Easy:
                    easyFloors.Add(item);
                    break;

                case FloorChunk.FLOOR_DIFICULTY.Normal:
                    normalFloors.Add(item);
                    break;

                case FloorChunk.FLOOR_DIFICULTY.Hard:
                    hardFloors.Add(item);
                    break;
            }
        }

        //Spawn the initial floors
        for (int i = 0; i < INITIAL_FLOORS_TO_SPAWN; i++) {
            // Runs before liftController is looked up, so SpawnFloor must not use the lift, HUD or
            // player references.
            SpawnFloor();
        }

        //Find the references we need
        liftController = FindObjectOfType<LiftController>();
        gameHUD = FindObjectOfType<GameHUD>();
        playerController = FindObjectOfType<PlayerController>();

        //Make sure we have references
        if (liftController == null) {
            Debug.LogError("[ERROR] Can't find lift controller");
        }
        if (gameHUD == null) {
            Debug.LogError("[ERROR] Can't find gameHUD");
        }
        if (playerController == null) {
            Debug.LogError("[ERROR] Can't find player");
        }


        

        //Dependinhg os the random value, we instantiate a normal o a rare NPC
        InstantiateNPC();

        //Start the game
        ChangeState(GAME_MODE_STATE.Intro);

        // Returns 0 when no best score has been stored yet, so any positive score beats a first
        // run.
        highScore = PlayerPrefs.GetInt(HI_SCORE);

        gameHUD.Initialize();
        gameHUD.SetHiScore(highScore);

        // OnRetry is static, so the handler is removed in OnDisable or a reloaded scene would keep
        // calling into this destroyed instance.
        GameHUD.OnRetry += HandleOnRetry;
    }

    void HandleOnRetry() {
        SceneLoader.LoadScene(SceneManager.GetActiveScene().name);
    }

    void Update() {
        // Holding the mouse during the intro plays it at triple speed; the exit screen check keeps
        // this from undoing the pause.
        if (currentState == GAME_MODE_STATE.Intro && !showingExitScreen) {
            if (Input.GetMouseButton(0)) {
                Time.timeScale = 3f;
            } else {
                Time.timeScale = 1f;
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape)) {            
            if (!showingExitScreen) {
                // Time scale 0 stops time-based gameplay; CancelExit and a second Escape both put
                // it back to 1.
                Time.timeScale = 0f;
                gameHUD.ToggleExitGame(true);
                showingExitScreen = true;
            } else {
                gameHUD.ToggleExitGame(false);
                showingExitScreen = false;
                Time.timeScale = 1f;
            }
        }
    }

    void InstantiateNPC() {
        GameObject npcToInstantiate = null;

        // Picks random entries until one reports CanUse, so at least one entry must be usable or
        // this loop never ends.
        while (npcToInstantiate == null) {
            NPCOptions npcOption = npc[Random.Range(0, npc.Length)];
            if (npcOption.CanUse()) {
               npcToInstantiate = npcOption.gameObject;
            }
        }
        
        GameObject _npc = Instantiate(npcToInstantiate);
        liftController.AttachNPC(_npc);
    }

    //Spawn a new floor
    void SpawnFloor() {

        //The variables to calculate the % of a floor
        //Will spawn depending on the "difficulrty" of the floor
        float diff = GetCurrentDifficulty();
        // Each curve gives a weight for the same difficulty value; only their relative sizes
        // matter.
        float easyWeight = floorWeightEasy.Evaluate(diff);
        float normalwWeight = floorWeightNormal.Evaluate(diff);
        float hardWeight = floorWeightHard.Evaluate(diff);
        // Weights must not all be 0, or the steps below divide by zero.
        float totalWeight = easyWeight + normalwWeight + hardWeight;
        // easyStep and normalStep are fractions from 0 to 1; with weights 2, 1, 1 they are 0.5 and
        // 0.75.
        float easyStep = easyWeight / totalWeight;
        float normalStep = easyStep + normalwWeight / totalWeight;
        
        float rnd = Random.Range(0f, 1f);

        FloorChunk floorChunkToSpawn = null;

        //From 0 to inEasyStep you can get the easy floors
        if (rnd < easyStep && easyFloors.Count != 0) {
            floorChunkToSpawn = easyFloors[Random.Range(0, easyFloors.Count)];
        } else if (rnd <= normalStep && normalFloors.Count != 0) {
            floorChunkToSpawn = normalFloors[Random.Range(0, normalFloors.Count)];
        } else if (hardFloors.Count != 0) {
            floorChunkToSpawn = hardFloors[Random.Range(0, hardFloors.Count)];
        }

        if (floorChunkToSpawn == null) {
            Debug.LogWarning("[WARNING] You have bad selection of floors. Trying to find a new one");
            // Falls back to any floor in the array, ignoring difficulty.
            floorChunkToSpawn = floors[Random.Range(0, floors.Length)];
            
            if (floorChunkToSpawn == null) {
                Debug.LogError("[ERROR] There is no floor chuks add to game Mode");
                return;
            }
        }

        //Increment our internal floor counter
        currentFloor++;

        //Spawn the new floor, positing it in the upper y axis so we dont look lick it spaws directly in the fron of the player
        GameObject floor = Instantiate(floorChunkToSpawn.gameObject, firstFloorAnchor.position + Vector3.up * DISTANCE_BETWEEN_FLOORS * currentFloor, floorChunkToSpawn.transform.rotation);

        //Refresh the palette sesing the difficulty of the game
        palette.offset.baseColor = tileColorsDifficulty.Evaluate(diff);
        palette.Generate();
        
         //Send the power up mini-game the color palette so it looks right
        floor.GetComponent<FloorChunk>().Initialize(currentFloor, palette.palette);

        //Calculate if we shoud spawn a power up
        if (Time.timeSinceLevelLoad > timeToSpawnPowerUp) {
            //Get the places where we can spawn a powerup (depending on the mini-game)
            Transform powerUpPoint = floor.GetComponent<FloorChunk>().GetPowerUpPoint();

            //youcan return a NULL reference so we can check for it
            if (powerUpPoint != null) {
                GameObject powerUpToSpawn = powerUps[Random.Range(0, powerUps.Length)].gameObject;
                Instantiate(powerUpToSpawn, powerUpPoint.position, powerUpToSpawn.transform.rotation);

                //Refresh the spawn timer
                RefreshPowerUpTime();
            }
        }
    }

    //To change the gameMode state in a more controled way
    void ChangeState(GAME_MODE_STATE _stateToChange) {

        switch (_stateToChange) {
            case GAME_MODE_STATE.Intro:
                liftController.GoToIntro();
                break;

            case GAME_MODE_STATE.Playing:
                
                liftController.StartPlaying();
                gameHUD.ToggleHelpText(false, 4f);
                
                                
                // Delays the first power-up by a random time from the moment play starts.
                RefreshPowerUpTime();

                break;

            case GAME_MODE_STATE.Death:
                gameHUD.EndGame(currentFloorPoints);
                AnalyticsManager.Instance.RegisterEventGameOver(currentFloorPoints, numberOfFartBoost, numberOfO2, CurrentFloorTransform.name, deathCause, HasRevived);
                
                // Only the stored value is updated; highScore in memory stays as loaded until the
                // scene reloads.
                if (currentFloorPoints > highScore) {
                    PlayerPrefs.SetInt(HI_SCORE, currentFloorPoints);
                }
                break;
        }

        //Save the new state
        currentState = _stateToChange;
    }

    //Much easier to wotk with colroutines than DOTween for a sqwenced secuence like this
    IEnumerator IntroCoroutine() {

        //Call the lift
        playerController.GetComponent<Animator>().Play("CallLift");
        SoundManager.Instance.PlaySound(callLift, false);

        gameHUD.StartGame();

        //Wait a bit for the player to decide to continue playing or not
        yield return new WaitForSeconds(0.3f);

        //Close the door
        liftController.ToggleDoors(true);
        SoundManager.Instance.PlaySound(doorClose, false);

        yield return new WaitForSeconds(0.5f);

        playerController.GetComponent<Animator>().Play("Idle");

        yield return new WaitForSeconds(0.5f);

        //Move them to the lift root
        liftController.AttachPlayer();
        playerController.ToggleDialog(true, "Hello!");
        playerController.GetComponent<Animator>().Play("Speaking");

        yield return new WaitForSeconds(0.5f);

        liftController.ToggleDoors(false);
        SoundManager.Instance.PlaySound(doorClose, 1f, 1.1f, false);
        yield return new WaitForSeconds(0.3f);
        playerController.EnterLift();
        playerController.ToggleDialog(false, "Hello!");
        playerController.GetComponent<Animator>().Play("Idle");

        //Start the lift
        liftController.StartMoving();

        yield return new WaitForSeconds(1f);
        FindObjectOfType<ExteriorScenarioController>().EnableColorAnim();
        GetComponent<AmbienceSounds>().DisableAudioSource();
        yield return new WaitForSeconds(0.75f);

        liftController.Fart();
        gameHUD.ToggleHelpText(true, 0f);
        Camera.main.GetComponent<CameraController>().Shake(2.5f, 200f, new Vector3(9f, 9f, 0f));

        yield return new WaitForSeconds(2.25f);

        // Playing begins only after the whole intro, about 6 seconds of waits scaled by the time
        // scale.
        ChangeState(GAME_MODE_STATE.Playing);
    }

    //Refresh the counter to spawn power upts afer the current one has been collected
    void RefreshPowerUpTime() {
        // Stores an absolute time since level load, compared against in SpawnFloor.
        timeToSpawnPowerUp = Time.timeSinceLevelLoad + timeForPowerUps.GetRandomValue();
    }

    //Normalize the floor count and return the delta of more difficult
    public float GetCurrentDifficulty() {
        // Floor count is normalised to 0 to 1; with 100 floors for maximum, floor 50 evaluates the
        // curve at 0.5 and later floors stay at 1.
        return difficultyCurve.Evaluate(Mathf.Clamp01((float)currentFloor / floorsForMaxDifficulty));
    }

    //When the floor logic calls it, we spawn a new floor
    public void HasChangedFloor (Transform _currentFloor) {
        // Stored before spawning so a death afterwards reports the floor just reached.
        CurrentFloorTransform = _currentFloor;
        
        //Spawn a new floor
        SpawnFloor ();

        //Add point to the counter
        currentFloorPoints++;
        SoundManager.Instance.PlaySound(hasChangedFloor, false);
        //This method call the GameHUD to update its inner logic
        gameHUD.HasChangedFloor (currentFloorPoints);
    }

    //When the player dies
    public void PlayerDeath (DEATH_CAUSES _deathCause) {
        deathCause = _deathCause;
        ChangeState (GAME_MODE_STATE.Death);
    }

    public GAME_MODE_STATE GetCurrentState () {
        return currentState;
    }

    //When the player clicks well or taps well in the mobile version, the start is called
    public void StartGame () {
        StartCoroutine (IntroCoroutine ());
    }

    //Update the palette and return it to the floor so it colors it
    public Palette GetColorPalette (Color _baseColor) {
        palette.offset.baseColor = _baseColor;
        palette.Generate ();
        return palette.palette;
    }

    //To save it in the GameHUD
    public int GetCurrentScore () {
        return currentFloorPoints;
    }

    //The types of the powerups
    public enum PowerUpTypes {
        BEANS,
        O2
    }

    //The logic when the player colleten a powerup
    public void PwerUpPickedUp (PowerUpTypes _type) {

        //We wait a bit before thrown another one, so it doesnt look like are spamonming the player with them
        timeToSpawnPowerUp += timeWithoutPowerUpsAfterPickup;

        switch (_type) {
            case PowerUpTypes.BEANS:
                liftController.PickedFartBoost ();
                numberOfFartBoost++;
                break;

            case PowerUpTypes.O2:
                liftController.AddLife (1f);
                numberOfO2++;
                break;
        }
    }

    public void Revive () {

        HasRevived = true;
        // Revive re-enters Playing, which also resets the power-up timer and hides the help text.
        ChangeState (GAME_MODE_STATE.Playing);
        liftController.Revive ();
    }
    
    public void CancelExit () {
        // Mirrors the Escape close path for when the HUD closes the exit screen itself.
        Time.timeScale = 1f;
        showingExitScreen = false;
    }

    void OnDisable() {
        GameHUD.OnRetry -= HandleOnRetry;
    }
}
