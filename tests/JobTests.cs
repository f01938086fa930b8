/*
 * Drives the game through scenes, clicks, holds, key presses, touches and elapsed time using the
 * GameTest helpers, then checks the state this leaves in GameMode, the HUD, the lift, the player,
 * audio and analytics. Most tests begin with LoadGame or StartPlaying and move time forward with
 * Run or RunUntil. Each assertion therefore depends on the timing and order of the steps before
 * it. Played sounds are checked by clip name through AudioSource.played, analytics events are read
 * by name through Event, and private fields are read through Private.
 */
using System.Linq;
using Gamelogic.Colors;
using IxvoZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using State = GameMode.GAME_MODE_STATE;

// One test for each job of JOBS.md, run through the game's own code as the example joins it.
public class JobTests : GameTest
{
	/// <summary>
	/// The checks fall at 2.6, 4.6 and 4.9 seconds after the Splash scene loads. By 2.6 s the logo
	/// is fully opaque and the chime has played. At 4.6 s the background has darkened but the scene
	/// is still Splash. By 4.9 s Game is active with a FadeGameStart in it.
	/// </summary>
	[Fact]
	public void SplashFadesTheLogoInPlaysTheChimeAndLoadsGame()
	{
		EngineHost.LoadScene("Splash");
		var splash = Object.FindObjectOfType<Splash>();
		Run(2.6f);
		Assert.Equal(1f, splash.logo.color.a, 2);
		Assert.Contains("chime", AudioSource.played);
		Run(2f);
		Assert.True(splash.backGround.color.r < 0.5f);
		Assert.Equal("Splash", SceneManager.GetActiveScene().name);
		Run(0.3f);
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.NotNull(Object.FindObjectOfType<FadeGameStart>());
	}

	[Fact]
	public void GameStartSpawnsTheFirstFloorSeatsACompanionAndShowsTheSavedHiScore()
	{
		// The hi-score is stored before loading, so the title screen can only show 7 if the game
		// reads it back from PlayerPrefs.
		PlayerPrefs.SetInt(GameMode.HI_SCORE, 7);
		LoadGame("Splash");
		Run(0.1f);
		var floor = Object.FindObjectOfType<FloorChunk>();
		Color[] colors = Mode.GetComponent<PaletteGenerator>().palette.colors;
		Assert.Equal("1", floor.floorNumber.text);
		Assert.Equal(FloorChunk.FLOOR_DIFICULTY.Easy, floor.dificulty);
		Assert.False(floor.collisionObjects[0].activeSelf);
		// Wall sprite 1 takes palette colour 1 on both the first FloorChunk and the FirstFloor.
		Assert.Equal(colors[1], floor.wallSprites[1].color);
		Assert.Equal(colors[1], Object.FindObjectOfType<FirstFloor>().wallSprites[1].color);
		Assert.False(Lift.npcAnchor.GetComponentInChildren<NPCOptions>().amazonOnly);
		Assert.Equal(State.Intro, GameState);
		Assert.Equal("Hi-Score: 7", Hud.titleHiScore.text);
		Assert.NotNull(Object.FindObjectOfType<FadeGameStart>());
		// About 6.1 seconds after loading, the start fade has destroyed itself and the
		// post-process is enabled.
		Run(6f);
		Assert.Null(Object.FindObjectOfType<FadeGameStart>());
		Assert.True(Camera.main.GetComponent<ChromaticAberrationPostProcess>().enabled);
	}

	[Fact]
	public void StartRunsTheIntroAndReachesPlayingAboutSixSecondsLater()
	{
		// The start button is clicked at 0.1 s. The greeting and door-closing checks come 2.3 s
		// after that, and the intro checks at 5.7 s.
		LoadGame();
		Run(0.1f);
		Do("click startButton");
		Run(2.3f);
		Assert.Equal("Hello!", Player.GetComponentInChildren<TextMesh>().text);
		Assert.Equal("CloseElevatorDoors", Lift.firstFloorDoors.GetComponent<Animator>().state);
		Run(3.4f);
		Assert.Equal(State.Intro, GameState);
		Assert.Equal(0f, Mode.GetComponentInChildren<AudioSource>().volume);
		Assert.True(Hud.controlHelpText.activeSelf);
		// Playing must begin within a further 0.5 s, which puts the intro at about six seconds.
		Assert.True(RunUntil(() => GameState == State.Playing, 0.5f));
		// Skipping to "callLift" fixes the order of the intro sounds and ignores anything played
		// earlier.
		Assert.Equal(new[] { "callLift", "doorClose", "doorClose", "elevator", "fart" }, AudioSource.played.SkipWhile(n => n != "callLift").Take(5));
		// Shown again while its hide still runs, the bubble stays shown.
		var playerController = Player.GetComponent<PlayerController>();
		// The bubble is shown at 0 s, hidden at 0.2 s, shown again at 0.3 s and checked at 0.8 s,
		// so the second show lands while the hide is still running.
		playerController.ToggleDialog(true, "Hello!");
		Run(0.2f);
		playerController.ToggleDialog(false, "Hello!");
		Run(0.1f);
		playerController.ToggleDialog(true, "Hello!");
		Run(0.5f);
		Assert.True(playerController.dialogBubble.activeSelf);
	}

	[Fact]
	public void HoldingTheMouseDuringTheIntroPlaysItAtTripleSpeed()
	{
		LoadGame();
		Run(0.1f);
		Do("click startButton");
		// Holding during the intro sets the time scale to 3.
		Do("hold 600");
		Assert.Equal(3f, Time.timeScale);
		Do("key Escape");
		Run(0.5f);
		Assert.Equal(0f, Time.timeScale);
		// A second Escape brings back the scale of 3 that was active before the pause, not 1.
		Do("key Escape");
		Run(0.1f);
		Assert.Equal(3f, Time.timeScale);
		// The time scale is 1 again once Playing is reached.
		Assert.True(RunUntil(() => GameState == State.Playing, 2.2f));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void HoldingASideBreathesAndTheCentreChokes()
	{
		// A second spent in the centre must lower Life, so the reading taken here is already
		// choked.
		StartPlaying();
		Run(1f);
		float choked = Life;
		// "hold 100" moves the hero to the left anchor with x scale -1. "hold 600" later moves the
		// hero to the right anchor with x scale 1.
		Do("hold 100");
		Run(1f);
		Assert.True(Life > choked);
		Assert.Same(Lift.leftAnchor, Player.parent);
		Assert.Equal(-1f, Player.localScale.x);
		Assert.True(Player.GetComponent<PlayerController>().changeSideEffect.gameObject.activeSelf);
		// The red aberration offset is close to zero while the hero is breathing on a side.
		Assert.True(Camera.main.GetComponent<ChromaticAberrationPostProcess>().redUVOffset.sqrMagnitude < 1e-6f);
		Do("release");
		float breathed = Life;
		Run(0.5f);
		Assert.True(Life < breathed);
		Assert.Same(Lift.centerAnchor, Player.parent);
		// The O2 bar shows Life directly, and the bar sprite's colour is the HUD gradient
		// evaluated at Life.
		Assert.Equal(Life, Hud.o2bar.value, 3);
		Assert.Equal(Hud.o2BarColor.Evaluate(Life), Hud.o2BarSprite.color);
		Do("hold 600");
		Assert.Same(Lift.rightAnchor, Player.parent);
		Assert.Equal(1f, Player.localScale.x);
	}

	[Fact]
	public void PassingAFloorScoresLightsItAndSpawnsTheNext()
	{
		// Setting min and max to 100 pushes power-ups out of reach, so nothing picked up can
		// change the score or Life during this test.
		StartPlaying(m => m.timeForPowerUps = new MinMax { min = 100, max = 100 });
		Do("hold 100");
		var first = Object.FindObjectOfType<FloorChunk>();
		Assert.True(RunUntil(() => Mode.GetCurrentScore() == 1, 6));
		Assert.Equal(first.enabledFloorColor, first.floorLight.color);
		Assert.True(first.particleOnEnable.activeSelf);
		Assert.Contains("floorLight", AudioSource.played);
		Assert.Contains("floorPassed", AudioSource.played);
		Assert.Equal("Score: 1", Hud.currentScore.text);
		// With no stored hi-score, the first passed floor sets it to 1, and the HUD turns it
		// yellow.
		Assert.Equal("Hi Score: 1", Hud.hiScore.text);
		Assert.Equal(Color.yellow, Hud.hiScore.color);
		// The newly spawned chunk is the last one found and is labelled 2.
		Assert.Equal("2", All<FloorChunk>().Last().floorNumber.text);
		Run(5.1f);
		// Unity's overloaded == reports a destroyed object as null, so the first chunk has been
		// destroyed within 5.1 s.
		Assert.True(first == null);
		Assert.Equal("2", Object.FindObjectOfType<FloorChunk>().floorNumber.text);
	}

	[Fact]
	public void PowerUpsRefillLifeOrStartAFartBoost()
	{
		StartPlaying();
		Run(1f);
		// The private spawn timer is read before the pickup, to show later that the pickup pushes
		// it back by exactly timeWithoutPowerUpsAfterPickup.
		float nextPowerUp = Private<float>(Mode, "timeToSpawnPowerUp");
		// Power-up 0 is placed on the hero and is collected within 0.04 s, refilling Life above
		// 0.98.
		Object.Instantiate(Mode.powerUps[0].gameObject, Player.position, Quaternion.identity);
		Run(0.04f);
		Assert.True(Life > 0.98f);
		Assert.Contains("O2Pickup", AudioSource.played);
		Assert.Equal(nextPowerUp + Mode.timeWithoutPowerUpsAfterPickup, Private<float>(Mode, "timeToSpawnPowerUp"));

		// Power-up 1 starts the boost. The hold that follows must not move the hero off the centre
		// anchor.
		Object.Instantiate(Mode.powerUps[1].gameObject, Player.position, Quaternion.identity);
		Run(0.04f);
		Do("hold 100");
		float y = Lift.transform.position.y;
		Run(1f);
		// Over one second the lift must rise within 20 units of fartBoostSpeed.
		Assert.InRange(Lift.transform.position.y - y, Lift.fartBoostSpeed - 20, Lift.fartBoostSpeed + 20);
		Assert.True(Lift.fartBoostParticles.isPlaying);
		Assert.Equal(-1.05f, Camera.main.GetComponent<ChromaticAberrationPostProcess>().fadeFactor);
		Assert.Equal("Boost", Lift.npcAnchor.GetComponentInChildren<Animator>().state);
		Assert.Same(Lift.centerAnchor, Player.parent);
		Do("release");
		// 2.2 s after release, the particles have stopped and the companion's animator is back to
		// Idle.
		Run(2.2f);
		Assert.False(Lift.fartBoostParticles.isPlaying);
		Assert.Equal("Idle", Lift.npcAnchor.GetComponentInChildren<Animator>().state);
		Assert.Equal(State.Playing, GameState);
		// Choking starts afresh after the boost, not as if the hero had stayed in the centre since play began.
		float boosted = Life;
		Run(0.5f);
		// Half a second of fresh choking costs between 0.1 and 0.25 of Life.
		Assert.InRange(boosted - Life, 0.1f, 0.25f);
		Assert.True(RunUntil(() => GameState == State.Death, 5));
		// boostEnd plays exactly once, even through the death that follows.
		Assert.Single(AudioSource.played, "boostEnd");
		Assert.Equal(1, Event("Game Over")["FartPowerUpsPicked"]);
		Assert.Equal(1, Event("Game Over")["O2PowerUpsPicked"]);
	}

	[Fact]
	public void ChokingToDeathEndsTheRunAndSavesTheBeatenHiScore()
	{
		StartPlaying(m => m.timeForPowerUps = new MinMax { min = 100, max = 100 });
		Do("hold 100");
		Assert.True(RunUntil(() => Mode.GetCurrentScore() == 1, 6));
		// The transform of the floor just passed is kept so the test can check it still exists
		// five seconds after death.
		Transform passed = Mode.CurrentFloorTransform;
		Do("release");
		Assert.True(RunUntil(() => GameState == State.Death, 4));
		int score = Mode.GetCurrentScore();
		Run(5f);
		Assert.True(passed != null);
		Assert.True(Hud.gameOverScreen.activeSelf);
		Assert.Equal("Score: " + score, Hud.finalScore.text);
		Assert.Contains("deathChoked", AudioSource.played);
		var gameOver = Event("Game Over");
		Assert.Equal(score, gameOver["Score"]);
		// The reported chunk is the clone name of the passed easy floor. The death cause string is
		// compared exactly as the game sends it.
		Assert.Equal("EasyFloor(Clone)", gameOver["Chunk"]);
		Assert.Equal("Axfixiated", gameOver["Death Cause"]);
		Assert.Equal(false, gameOver["Is retry"]);
		Assert.Equal(score, PlayerPrefs.GetInt(GameMode.HI_SCORE));
	}

	[Fact]
	public void LeaningIntoAnObstacleHitsTheHeadAndSendsTheHeatmapEvent()
	{
		// floorsForMaxDifficulty = 1 raises difficulty quickly, and leaning left with "hold 100"
		// ends in a Hit death within 6 s.
		StartPlaying(m => m.floorsForMaxDifficulty = 1);
		Do("hold 100");
		Assert.True(RunUntil(() => GameState == State.Death, 6));
		Assert.Equal("Hit", Event("Game Over")["Death Cause"]);
		var heatmap = Event("Death Hit Position");
		Assert.Equal("EasyFloor(Clone)", heatmap["Chunk"]);
		// Comparing at precision 0 rounds both values, so the heatmap x needs only to round to the
		// same whole number as the left anchor.
		Assert.Equal(Lift.leftAnchor.position.x, (float)heatmap["x"], 0);
		Assert.Contains("hitHead", AudioSource.played);
		Quaternion before = Player.rotation;
		Run(0.5f);
		// The hero keeps rotating after the hit, so the pose changes over the next half second.
		Assert.NotEqual(before, Player.rotation);
	}

	[Fact]
	public void RetryReloadsGameWithTheSavedHiScoreAndNoOverlay()
	{
		PlayerPrefs.SetInt(GameMode.HI_SCORE, 3);
		StartPlaying();
		GameMode first = Mode;
		Assert.True(RunUntil(() => GameState == State.Death, 4));
		Run(2f);
		Do("click retryButton");
		// The Game scene is already active right after the click, and it holds a new GameMode
		// instance.
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.NotSame(first, Mode);
		Assert.Equal(State.Intro, GameState);
		Assert.Equal("Hi-Score: 3", Hud.hiScore.text);
		// A reload through retry has no start-fade overlay, unlike the first load from Splash.
		Assert.Null(Object.FindObjectOfType<FadeGameStart>());
	}

	[Fact]
	public void EscapePausesOnTheExitScreenAndYesQuits()
	{
		StartPlaying();
		Do("key Escape");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Hud.exitScreen.activeSelf);
		float life = Life;
		// While the game is paused, a second of Run leaves Life unchanged.
		Run(1f);
		Assert.Equal(life, Life);
		Do("key Escape");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Hud.exitScreen.activeSelf);
		Do("key Escape");
		// The No button resumes just as a second Escape does.
		Do("click exitNoButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Hud.exitScreen.activeSelf);
		Do("key Escape");
		Do("click exitYesButton");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void AHardTouchPlaysTheFartSound()
	{
		LoadGame();
		Run(0.1f);
		// A touch of pressure 3 plays nothing and 3.5 plays the fart sound, so the threshold lies
		// between those two values.
		Do("touch 3");
		Assert.DoesNotContain("fart", AudioSource.played);
		Do("touch 3.5");
		Assert.Contains("fart", AudioSource.played);
	}

	[Fact]
	public void ReviveFromTheHudRestoresTheHeroAndStartsABoost()
	{
		StartPlaying(m => m.floorsForMaxDifficulty = 1);
		Do("hold 100");
		Assert.True(RunUntil(() => GameState == State.Death, 6));
		// Both revive buttons stay hidden after the hit, so the test invokes the underground
		// revive's onClick directly.
		Assert.False(Hud.reviveButton.gameObject.activeSelf);
		Assert.False(Hud.reviveUndergrounButton.gameObject.activeSelf);
		Hud.reviveUndergrounButton.onClick.Invoke();
		Run(0.1f);
		Assert.Equal(State.Playing, GameState);
		Assert.True(Mode.HasRevived);
		Assert.True(Life > 0.99f);
		Assert.True(Player.GetComponent<Collider2D>().enabled);
		Assert.False(Player.GetComponent<PlayerHeadHitAnim>().enabled);
		Assert.True(Lift.fartBoostParticles.isPlaying);
		Assert.False(Hud.gameOverScreen.activeSelf);
	}

	[Fact]
	public void SoundManagerComesFromResourcesAndHandsOutPooledPlayers()
	{
		LoadEmptyScene();
		SoundManager sound = SoundManager.Instance;
		// The Clone suffix shows that the instance was created with Instantiate. The second access
		// returns the same object.
		Assert.Equal("SoundManager(Clone)", sound.name);
		Assert.Same(sound, SoundManager.Instance);
		AudioSource loop = sound.PlaySound(new AudioClip("loop", 1), true);
		AudioSource quiet = sound.PlaySound(new AudioClip("quiet", 1), 0.5f, 2f);
		Assert.True(loop.isPlaying && loop.loop);
		Assert.NotSame(loop, quiet);
		// Volume and pitch passed to PlaySound land on the returned player.
		Assert.Equal((0.5f, 2f), (quiet.volume, quiet.pitch));
		AudioSource own = new GameObject("Own").AddComponent<AudioSource>();
		// A caller-supplied source is played and returned as-is, not taken from the pool.
		Assert.Same(own, sound.PlaySound(new AudioClip("own", 1), own));
		sound.MusicPlay(new AudioClip("music", 0.5f));
		// MusicPlay uses exactly one child named with the _Music suffix, routed to musicGroup.
		Assert.Single(sound.GetComponentsInChildren<AudioSource>(), s => s.name.EndsWith("_Music") && s.outputAudioMixerGroup == sound.musicGroup);
		Run(0.6f);
		Assert.True(sound.generalAudioMixer.GetFloat("MusicVolume", out float musicVolume));
		// After 0.6 s the mixer's MusicVolume stands at -16 dB.
		Assert.Equal(-16f, musicVolume, 3);
		// After a track ends, an effect takes another player and the next track plays as music.
		AudioSource effect = sound.PlaySound(new AudioClip("effect", 5), 0.5f, 2f, true);
		sound.MusicPlay(new AudioClip("next", 5));
		AudioSource music = sound.GetComponentsInChildren<AudioSource>().Single(s => s.name.EndsWith("_Music"));
		// The music player ends up at volume 1, pitch 1 and no loop, so it does not inherit the
		// settings passed for the effect.
		Assert.Equal(("effect", "next", 1f, 1f, false), (effect.clip.name, music.clip.name, music.volume, music.pitch, music.loop));
		sound.Stop(loop);
		Assert.False(loop.isPlaying);
	}

	[Fact]
	public void TheCameraFollowsTheLiftAndTheEffectsFollowLife()
	{
		StartPlaying();
		Run(0.5f);
		Camera camera = Camera.main;
		var follow = camera.GetComponent<CameraController>();
		// Once the intro's shake has ended, the noise keeps within its own bounds.
		Assert.False(RunUntil(() => System.Math.Abs(Private<Vector3>(follow, "targetNoise").x) > follow.positionNoise.x, 1));
		Assert.InRange(camera.transform.position.y - Lift.transform.position.y, -40f, 40f);
		Assert.InRange(follow.noisePositionSpeed, 3f, 10f);
		var post = camera.GetComponent<ChromaticAberrationPostProcess>();
		// fadeFactor is Lerp(0.8, 0.05, Life). For example, Life 1 gives 0.05 and Life 0.5 gives
		// 0.425. The same value is written to the material's _FadeValue.
		Assert.Equal(Mathf.Lerp(0.8f, 0.05f, Life), post.fadeFactor, 2);
		Assert.Equal(post.fadeFactor, post.postProcessMaterial.GetFloat(Shader.PropertyToID("_FadeValue")));
		// The camera renders into a texture as wide as the screen, with point filtering.
		Assert.Equal((Screen.width, FilterMode.Point), (camera.targetTexture.width, camera.targetTexture.filterMode));
		// The aberrated image is what FrikiRendering puts in the target texture.
		var shown = Graphics.blits.Single(b => b.material == null);
		Assert.Equal((Graphics.blits.Single(b => b.material == post.postProcessMaterial).destination, camera.targetTexture), (shown.source, shown.destination));
		var exterior = Object.FindObjectOfType<ExteriorScenarioController>();
		// Early in play, exterior sprite 1 is almost transparent, the colour-animated object's
		// animator is off, and GameMode's own audio source is silent.
		Assert.True(exterior.scenarioSprites[1].color.a < 0.01f);
		Assert.False(exterior.colorAnmiatedObjects[0].GetComponent<Animator>().enabled);
		Assert.False(Mode.GetComponentInChildren<AudioSource>().isPlaying);
	}
}
