// The engine's part: the Splash and Game scenes, their prefabs and the Resources prefab SoundManager,
// built in code in place of the engine's scene files. Art and sound are blank placeholders, and the
// numbers are placeholders chosen so that a floor passes every few seconds, floors 1 to 4 show no
// obstacle, and leaning out as the lift passes a later floor can hit one.
using Gamelogic.Colors;
using IxvoZo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		// The builders are only stored here; EngineHost runs one each time its scene loads, after
		// destroying the previous scene's objects.
		EngineHost.scenes["Splash"] = BuildSplash;
		EngineHost.scenes["Game"] = BuildGame;
		// Unlike the scenes, SoundManager is built at once, taken out of the scene list and kept
		// in Resources, so it survives every scene load and gets no lifecycle calls.
		EngineHost.AddAsset("SoundManager", BuildSoundManager);
		SystemInfo.graphicsDeviceVersion = "Vulkan 1.3";
	}

	static GameObject BuildSoundManager()
	{
		var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
		sound.generalAudioMixer = new AudioMixer();
		sound.fxGroup = new AudioMixerGroup();
		sound.fxGenericGroup = new AudioMixerGroup();
		sound.musicGroup = new AudioMixerGroup();
		sound.generalVolume = 1f;
		sound.musicVolume = 0.8f;
		sound.fxVolume = 1f;
		return sound.gameObject;
	}

	static void BuildSplash()
	{
		// The "MainCamera" tag is what Camera.main finds, and only that camera's behaviours
		// receive OnRenderImage.
		Go("Main Camera", null, 0, 0, "MainCamera").AddComponent<Camera>();
		var splash = Go("Splash").AddComponent<Splash>();
		splash.backGround = Sprite("Background", splash.gameObject);
		splash.logo = Sprite("Logo", splash.gameObject);
		splash.logo.color = new Color(1, 1, 1, 0);
		splash.chonSound = Clip("chime", 1f);
	}

	static void BuildGame()
	{
		GameObject lift = Go("Lift");
		GameObject player = Go("Player", null, -80, 0, "Player");

		GameObject cameraObject = Go("Main Camera", null, 0, 0, "MainCamera");
		cameraObject.transform.position = new Vector3(0, 0, -10);
		cameraObject.AddComponent<Camera>();
		var follow = cameraObject.AddComponent<CameraController>();
		follow.target = lift.transform;
		follow.positionNoise = new Vector3(2, 2, 0);
		follow.noisePositionCurve = Curve(-1, 0.5f, 1, 1.5f);
		cameraObject.AddComponent<ChromaticAberrationPostProcess>().postProcessMaterial = new Material();
		cameraObject.AddComponent<ChromaticAberrationController>();
		cameraObject.AddComponent<QualityConfigurator>();
		cameraObject.AddComponent<FrikiRendering>().test = new Material();

		Go("Input").AddComponent<InputController>();

		var liftController = lift.AddComponent<LiftController>();
		// A kinematic body is never moved by the host's physics, so the lift goes only where its
		// code puts it; the body still matters, since a trigger pair needs a Rigidbody2D on at
		// least one side and two colliders under the same body never pair.
		lift.AddComponent<Rigidbody2D>().isKinematic = true;
		Box(lift, 40, 60);
		lift.AddComponent<AudioSource>();
		liftController.liftContainer = Go("LiftContainer", lift).transform;
		liftController.centerAnchor = Go("CenterAnchor", lift).transform;
		// The side anchors sit at x = ±40 from the lift, the same x offsets that Chunk gives the
		// side DeathZone boxes.
		liftController.leftAnchor = Go("LeftAnchor", lift, -40, 0).transform;
		liftController.rightAnchor = Go("RightAnchor", lift, 40, 0).transform;
		liftController.npcAnchor = Go("NpcAnchor", lift, 15, -10).transform;
		liftController.fartEffect = Sprite("FartEffect", lift).gameObject;
		liftController.fartBoostParticles = Go("FartBoostParticles", lift).AddComponent<ParticleSystem>();
		liftController.firstFloorDoors = Go("FirstFloorDoors", null, 0, 0);
		liftController.firstFloorDoors.AddComponent<Animator>();
		liftController.acceleration = 80f;
		liftController.maxSpeed = 600f;
		liftController.timeToDeath = 3f;
		liftController.breathRecoveryMaxSpeed = 0.5f;
		liftController.fartBoostSpeed = 900f;
		liftController.fartBoostTime = 3f;
		liftController.breathRecoveryCurve = Curve(0, 0.5f, 1, 1);
		liftController.sofocationCurve = Curve(0, 1, 5, 2);
		liftController.fartSound = Clip("fart", 0.6f);
		liftController.elevatorMovement = Clip("elevator", 2f);
		liftController.sofocating = Clip("choking", 1f);
		liftController.breathing = Clip("breathing", 1f);
		liftController.deathSoffocated = Clip("deathChoked", 1f);
		liftController.hitHeadAudio = Clip("hitHead");
		liftController.fartBoostAudio = Clip("boost", 1f);
		liftController.fartBoostEnd = Clip("boostEnd");

		GameObject prefabs = Go("Prefabs");
		// Deactivating the holder keeps every prefab under it out of Live, Physics and Find, so
		// none runs Start or Update or triggers collisions; Clone copies each object's own active
		// flag and gives the copy no parent, so an instance of a prefab comes out active.
		prefabs.SetActive(false);

		var playerController = player.AddComponent<PlayerController>();
		var headHit = player.AddComponent<PlayerHeadHitAnim>();
		headHit.yPositionAnim = Curve(0, 40, 1, -200);
		headHit.rotationSpeed = 360f;
		player.AddComponent<Animator>();
		player.AddComponent<Rigidbody2D>().isKinematic = true;
		// The player's 16 × 30 box sits under its own body, separate from the lift's, so player
		// and lift colliders can form a trigger pair with each other.
		Box(player, 16, 30);
		player.AddComponent<SpriteRenderer>();
		playerController.head = Go("Head", player, 0, 12).transform;
		playerController.dialogBubble = Sprite("DialogBubble", player, 0, 35).gameObject;
		Go("BubbleText", playerController.dialogBubble).AddComponent<TextMesh>();
		playerController.changeSideEffect = Sprite("ChangeSideEffect", player);
		playerController.hitParticleEffect = Particles("HitParticles", prefabs);
		playerController.floorHitEffect = Particles("FloorHit", prefabs);

		BuildHud();
		Go("Analytics").AddComponent<AnalyticsManager>();

		var exterior = Go("Exterior").AddComponent<ExteriorScenarioController>();
		exterior.scenarioSprites = new[] { Sprite("Sky", exterior.gameObject), Sprite("City", exterior.gameObject) };
		exterior.colorAnmiatedObjects = new[] { Go("Clouds", exterior.gameObject) };
		exterior.colorAnmiatedObjects[0].AddComponent<Animator>();

		var firstFloor = Go("FirstFloor").AddComponent<FirstFloor>();
		firstFloor.wallSprites = new[] { Sprite("WallLeft", firstFloor.gameObject, -60, 0), Sprite("WallRight", firstFloor.gameObject, 60, 0) };
		Go("FadeGameStart").AddComponent<SpriteRenderer>().gameObject.AddComponent<FadeGameStart>();

		// Made after the lift, so that the lift's Awake runs first.
		GameObject gameModeObject = Go("GameMode");
		// The builder itself runs no Awake, since EngineHost's building count is above zero;
		// LoadPendingScene then wakes objects in the order they were created.
		var gameMode = gameModeObject.AddComponent<GameMode>();
		gameModeObject.AddComponent<PaletteGenerator>();
		var ambience = Go("Ambience", gameModeObject).AddComponent<AudioSource>();
		ambience.clip = Clip("ambience", 10f);
		ambience.loop = true;
		// Play is not deferred by the build: it records the clip and its start time at once, and
		// loop keeps isPlaying true past the 10 s length.
		ambience.Play();
		gameModeObject.AddComponent<AmbienceSounds>().audios = new[] { ambience };
		gameMode.firstFloorAnchor = Go("FirstFloorAnchor").transform;
		// Easy puts one DeathZone at x = −40, Normal one at +40, and Hard one on each side, so
		// Hard has an obstacle facing both side anchors.
		gameMode.floors = new[]
		{
			Chunk(prefabs, "EasyFloor", FloorChunk.FLOOR_DIFICULTY.Easy, -40),
			Chunk(prefabs, "NormalFloor", FloorChunk.FLOOR_DIFICULTY.Normal, 40),
			Chunk(prefabs, "HardFloor", FloorChunk.FLOOR_DIFICULTY.Hard, -40, 40),
		};
		// The curve stays at 0 from time 0 to 0.2 and then rises to 1 at time 1; Keyframe's
		// two-argument form gives flat tangents, so the rise is eased rather than straight.
		gameMode.difficultyCurve = Curve(0, 0, 0.2f, 0, 1, 1);
		gameMode.tileColorsDifficulty = Gradient(new Color(0.4f, 0.7f, 0.9f), new Color(0.9f, 0.3f, 0.2f));
		gameMode.floorsForMaxDifficulty = 20;
		gameMode.timeForPowerUps = new MinMax { min = 2f, max = 6f };
		GameObject pickupParticles = Particles("PickupParticles", prefabs);
		gameMode.powerUps = new[] { PowerUp(prefabs, "O2", GameMode.PowerUpTypes.O2, pickupParticles), PowerUp(prefabs, "Beans", GameMode.PowerUpTypes.BEANS, pickupParticles) };
		gameMode.callLift = Clip("callLift");
		gameMode.doorClose = Clip("doorClose");
		gameMode.hasChangedFloor = Clip("floorPassed");
		// Easy weight falls from 1 to 0.2 over the curve, Normal rises from 0 to 1 at time 0.5 and
		// eases back to 0.5, and Hard rises from 0 to 1.
		gameMode.floorWeightEasy = Curve(0, 1, 1, 0.2f);
		gameMode.floorWeightNormal = Curve(0, 0, 0.5f, 1, 1, 0.5f);
		gameMode.floorWeightHard = Curve(0, 0, 1, 1);
		gameMode.npc = new[] { Npc(prefabs, "Companion", false), Npc(prefabs, "RareCompanion", true) };
	}

	static void BuildHud()
	{
		// The Button fields set here are the names the click command accepts, spelled as the
		// fields are: startButton, retryButton, reviveButton, reviveUndergrounButton,
		// exitYesButton and exitNoButton.
		var hud = Go("HUD").AddComponent<GameHUD>();
		GameObject root = hud.gameObject;
		// Status counts HudGame as shown by its CanvasGroup alpha alone and Title by alpha and
		// active state, while HelpText, GameOver and ExitScreen count by active state only.
		hud.hudGame = Go("HudGame", root).AddComponent<CanvasGroup>();
		hud.o2bar = Go("O2Bar", hud.hudGame.gameObject).AddComponent<Slider>();
		hud.o2BarSprite = Go("O2Fill", hud.o2bar.gameObject).AddComponent<Image>();
		hud.o2BarColor = Gradient(new Color(1, 0, 0), new Color(0, 1, 0));
		hud.hiScore = Label("HiScore", hud.hudGame.gameObject);
		hud.currentScore = Label("Score", hud.hudGame.gameObject);
		hud.title = Go("Title", root).AddComponent<CanvasGroup>();
		hud.titleHiScore = Label("TitleHiScore", hud.title.gameObject);
		hud.startButton = Go("StartButton", hud.title.gameObject).AddComponent<Button>();
		hud.controlHelpText = Go("HelpText", root);
		hud.gameOverScreen = Go("GameOver", root);
		hud.finalScore = Label("FinalScore", hud.gameOverScreen);
		hud.finalHiScore = Label("FinalHiScore", hud.gameOverScreen);
		hud.retryButton = Go("RetryButton", hud.gameOverScreen).AddComponent<Button>();
		hud.reviveButton = Go("ReviveButton", hud.gameOverScreen).AddComponent<Button>();
		hud.reviveUndergrounButton = Go("ReviveUndergroundButton", hud.gameOverScreen).AddComponent<Button>();
		hud.exitScreen = Go("ExitScreen", root);
		hud.exitYesButton = Go("ExitYesButton", hud.exitScreen).AddComponent<Button>();
		hud.exitNoButton = Go("ExitNoButton", hud.exitScreen).AddComponent<Button>();
		hud.fontMaterial = new Material { mainTexture = new Texture() };
	}

	// A floor chunk with its number, light, walls, sound, particles, floor trigger, obstacles at the
	// given leaning places, two power-up anchors and a prop.
	static FloorChunk Chunk(GameObject _holder, string _name, FloorChunk.FLOOR_DIFICULTY _difficulty, params float[] _obstacleXs)
	{
		// Chunks are made under the inactive Prefabs holder, so a floor only runs or collides once
		// it is cloned.
		var chunk = Go(_name, _holder).AddComponent<FloorChunk>();
		GameObject root = chunk.gameObject;
		chunk.dificulty = _difficulty;
		root.AddComponent<AudioSource>();
		chunk.enableSound = Clip("floorLight");
		chunk.floorNumber = Go("Number", root, 0, 20).AddComponent<TextMesh>();
		chunk.floorLight = Sprite("Light", root, 0, 25);
		chunk.disabledFloorColor = new Color(0.3f, 0.3f, 0.3f);
		chunk.enabledFloorColor = new Color(1, 0.9f, 0.5f);
		chunk.particleOnEnable = Particles("Particles", root);
		chunk.wallSprites = new[] { Sprite("WallLeft", root, -60, 0), Sprite("WallRight", root, 60, 0) };
		// The floor trigger is tagged "Floor" and measures 30 × 4 at the chunk's origin; the chunk
		// has no Rigidbody2D, so its boxes only ever pair with a collider under a body, such as
		// the lift's or the player's.
		Box(Go("FloorTrigger", root, 0, 0, "Floor"), 30, 4);
		foreach (float x in _obstacleXs)
			chunk.collisionObjects.Add(Box(Go("DeathZone", root, x, 40, "DeathZone"), 20, 10).gameObject);
		// Both anchors share one name and the PowerUpAnchor tag, 40 units to either side of and
		// 300 below the chunk's origin.
		Go("PowerUpAnchor", root, -40, -300, "PowerUpAnchor");
		Go("PowerUpAnchor", root, 40, -300, "PowerUpAnchor");
		GameObject prop = Sprite("Prop", root, 50, -20).gameObject;
		var order = prop.AddComponent<ChangeRenderOrder>();
		order.layerIndex = 2;
		order.layerName = "";
		prop.AddComponent<RandomAttrezo>();
		return chunk;
	}

	static PowerUp PowerUp(GameObject _holder, string _name, GameMode.PowerUpTypes _type, GameObject _particles)
	{
		var powerUp = Go(_name, _holder).AddComponent<PowerUp>();
		powerUp.type = _type;
		powerUp.pickupSound = Clip(_name + "Pickup");
		powerUp.particlePickup = _particles;
		Box(powerUp.gameObject, 20, 20);
		powerUp.gameObject.AddComponent<SpriteRenderer>();
		return powerUp;
	}

	static NPCOptions Npc(GameObject _holder, string _name, bool _amazonOnly)
	{
		var npc = Go(_name, _holder).AddComponent<NPCOptions>();
		npc.amazonOnly = _amazonOnly;
		npc.gameObject.AddComponent<Animator>();
		Sprite("Sprite", npc.gameObject);
		return npc;
	}

	static GameObject Go(string _name, GameObject _parent = null, float _x = 0, float _y = 0, string _tag = "Untagged")
	{
		var go = new GameObject(_name) { tag = _tag };
		// A null parent leaves the object at the root; the position is set after parenting, so x
		// and y are offsets from the parent.
		go.transform.parent = _parent?.transform;
		go.transform.localPosition = new Vector3(_x, _y, 0);
		return go;
	}

	static SpriteRenderer Sprite(string _name, GameObject _parent, float _x = 0, float _y = 0) => Go(_name, _parent, _x, _y).AddComponent<SpriteRenderer>();
	static Text Label(string _name, GameObject _parent) => Go(_name, _parent).AddComponent<Text>();
	static AudioClip Clip(string _name, float _length = 0.5f) => new AudioClip(_name, _length);

	static GameObject Particles(string _name, GameObject _parent)
	{
		GameObject go = Go(_name, _parent);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	static BoxCollider2D Box(GameObject _go, float _width, float _height)
	{
		var box = _go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(_width, _height);
		return box;
	}

	// Keys as time, value pairs.
	static AnimationCurve Curve(params float[] _pairs)
	{
		// An odd count drops the last value: Curve(0, 1, 5, 2) gives keys (0, 1) and (5, 2), while
		// Curve(0, 1, 5) gives only (0, 1).
		var keys = new Keyframe[_pairs.Length / 2];
		for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(_pairs[2 * i], _pairs[2 * i + 1]);
		return new AnimationCurve(keys);
	}

	static Gradient Gradient(Color _from, Color _to) =>
		new Gradient { colorKeys = new[] { new GradientColorKey(_from, 0), new GradientColorKey(_to, 1) } };
}
