/*
 * Checks rules in GameMode, FloorChunk, NPCOptions, SoundManager and the props directly. Most
 * tests call HasChangedFloor, PlayerDeath, Initialize or CanUse after LoadGame, rather than
 * playing through time. Random choices are sampled many times and checked against InRange bounds.
 * Prefab and field changes go through the LoadGame callback.
 */
using System.Linq;
using Gamelogic.Colors;
using IxvoZo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Difficulty = FloorChunk.FLOOR_DIFICULTY;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : GameTest
{
	/// <summary>
	/// A curve with a single key returns that key's value at every time, so the weight stays the
	/// same at any difficulty.
	/// </summary>
	static AnimationCurve Constant(float _value) => new AnimationCurve(new Keyframe(0, _value));

	[Fact]
	public void FloorsArePickedByTheirDifficultyWeights()
	{
		LoadGame(null, m =>
		{
			m.floorWeightEasy = Constant(2);
			m.floorWeightNormal = Constant(1);
			m.floorWeightHard = Constant(1);
		});
		// With weights of 2:1:1, 400 spawns should give about 200 easy floors and 100 hard ones.
		// The bounds allow 40 either way.
		for (int i = 0; i < 400; i++) Mode.HasChangedFloor(Mode.firstFloorAnchor);
		var floors = All<FloorChunk>();
		Assert.InRange(floors.Count(f => f.dificulty == Difficulty.Easy), 160, 240);
		Assert.InRange(floors.Count(f => f.dificulty == Difficulty.Hard), 60, 140);
	}

	[Fact]
	public void AnEmptyClassOfFloorsFallsBackToAnyFloor()
	{
		LoadGame(null, m =>
		{
			// Only floors[0] remains, and it is Easy, while only Hard has any weight. No hard
			// floor exists, so a warning is logged and the easy floor is used.
			m.floors = new[] { m.floors[0] };
			m.floorWeightEasy = Constant(0);
			m.floorWeightHard = Constant(1);
		});
		Assert.Contains(Debug.log, l => l.StartsWith("[WARNING] You have bad selection of floors"));
		Assert.Equal(Difficulty.Easy, Object.FindObjectOfType<FloorChunk>().dificulty);
	}

	[Fact]
	public void DifficultyFollowsTheFloorCountUpToTheFloorsForMaxDifficulty()
	{
		LoadGame(null, m => m.floorsForMaxDifficulty = 4);
		// After one floor change the difficulty equals the curve evaluated at 0.5. After five
		// changes it has reached 1.
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Assert.Equal(Mode.difficultyCurve.Evaluate(0.5f), Mode.GetCurrentDifficulty());
		for (int i = 0; i < 4; i++) Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Assert.Equal(1f, Mode.GetCurrentDifficulty());
	}

	[Fact]
	public void FloorZeroIsLabelledB1AndWallColoursWrapRoundThePalette()
	{
		LoadGame();
		var floor = Object.FindObjectOfType<FloorChunk>();
		// Floor 0 is labelled B1. With a one-colour palette, every wall index wraps to that single
		// colour.
		floor.Initialize(0, new Palette { colors = new[] { Color.black } });
		Assert.Equal("B1", floor.floorNumber.text);
		Assert.All(floor.wallSprites, w => Assert.Equal(Color.black, w.color));
	}

	[Fact]
	public void APowerUpSpawnsAtAnAnchorOnceItsDelayHasPassedAndNeverOnAChunkWithoutAnchors()
	{
		LoadGame();
		Run(0.1f);
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Vector3 spawned = Object.FindObjectOfType<PowerUp>().transform.position;
		// The spawned power-up sits exactly on an anchor tagged PowerUpAnchor inside the newest
		// chunk.
		Assert.Contains(All<FloorChunk>().Last().GetComponentsInChildren<Transform>(), t => t.CompareTag("PowerUpAnchor") && (t.position - spawned).sqrMagnitude < 1e-6f);
		foreach (FloorChunk prefab in Mode.floors)
			foreach (Transform anchor in prefab.GetComponentsInChildren<Transform>(true).Where(t => t.CompareTag("PowerUpAnchor")))
				anchor.gameObject.tag = "Untagged";
		// With every prefab anchor untagged and the 6.1 s delay passed, a new floor adds no second
		// power-up.
		Run(6.1f);
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Assert.Single(All<PowerUp>());
	}

	[Fact]
	public void DyingBeforeTheFirstFloorReportsTheFirstFloorAnchor()
	{
		StartPlaying();
		Assert.True(RunUntil(() => GameState == GameMode.GAME_MODE_STATE.Death, 4));
		// Dying before any floor is passed reports the first-floor anchor as the chunk.
		Assert.Equal("FirstFloorAnchor", Event("Game Over")["Chunk"]);
		Assert.True(Hud.gameOverScreen.activeSelf);
	}

	[Fact]
	public void AmazonOnlyCompanionsAreUsableOnlyInAmazonBuilds()
	{
		LoadGame();
		NPCOptions common = Mode.npc[0], rare = Mode.npc[1];
		Assert.True(common.CanUse());
		Assert.False(rare.CanUse());
		// The rare companion needs both amazonBuild and unlocked, and clearing either flag blocks
		// it.
		Mode.amazonBuild = true;
		Assert.True(rare.CanUse());
		rare.unlocked = false;
		Assert.False(rare.CanUse());
	}

	[Fact]
	public void TheHiScoreIsSavedOnlyWhenBeatenAndTurnsYellowOnce()
	{
		PlayerPrefs.SetInt(GameMode.HI_SCORE, 2);
		LoadGame();
		// Two floors make the score equal to the stored 2. A tie is not a beat, so the colour, the
		// saved value and the final hi-score label all stay unchanged.
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Assert.NotEqual(Color.yellow, Hud.hiScore.color);
		Mode.PlayerDeath(GameMode.DEATH_CAUSES.Hit);
		Assert.Equal(2, PlayerPrefs.GetInt(GameMode.HI_SCORE));
		Assert.False(Hud.finalHiScore.gameObject.activeSelf);
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Assert.Equal(Color.yellow, Hud.hiScore.color);
		// Resetting the colour to white checks that a later beaten floor does not turn it yellow
		// again.
		Hud.hiScore.color = Color.white;
		Mode.HasChangedFloor(Mode.firstFloorAnchor);
		Assert.Equal(Color.white, Hud.hiScore.color);
		Assert.Equal("Hi Score: 4", Hud.hiScore.text);
		// This death follows a score of 4, which beats the stored 2, so 4 is saved and the final
		// hi-score label appears.
		Mode.PlayerDeath(GameMode.DEATH_CAUSES.Hit);
		Assert.Equal(4, PlayerPrefs.GetInt(GameMode.HI_SCORE));
		Assert.True(Hud.finalHiScore.gameObject.activeSelf);
	}

	[Fact]
	public void SoundManagerMapsVolumesToDecibelsAndReportsWhenNoPlayerIsFree()
	{
		LoadEmptyScene();
		SoundManager sound = SoundManager.Instance;
		sound.SetMasterVolume(0.5f);
		sound.SetFXVolume(2f);
		sound.SetMusicVolume(-1f);
		float[] decibels = new[] { "MasterVolume", "FXVolume", "MusicVolume" }.Select(p => sound.generalAudioMixer.GetFloat(p, out float v) ? v : float.NaN).ToArray();
		// The inputs 0.5, 2 and -1 map to -40, 0 and -80 dB.
		Assert.Equal(new[] { -40f, 0f, -80f }, decibels);
		// Five-second clips keep every pooled player busy, so one more request returns null and
		// logs an error.
		for (int i = 0; i < sound.numberOfAudioSources; i++) Assert.NotNull(sound.PlaySound(new AudioClip("busy", 5)));
		Assert.Null(sound.PlaySound(new AudioClip("extra", 1)));
		Assert.Contains("[ERROR] There is no enough free adudiosources", Debug.log);
	}

	[Theory]
	[InlineData("OpenGL ES 2.0")]
	[InlineData("unknown")]
	[InlineData("")]
	public void LowEndDevicesTurnThePostProcessOff(string _device)
	{
		// Each of the three device strings turns the chromatic aberration off.
		SystemInfo.graphicsDeviceVersion = _device;
		LoadGame();
		Assert.False(Camera.main.GetComponent<ChromaticAberrationPostProcess>().enabled);
	}

	[Fact]
	public void PropsHideThemselvesHalfTheTimeAndSortOnTheirLayer()
	{
		LoadGame();
		for (int i = 0; i < 200; i++) Object.Instantiate(Mode.floors[0].gameObject);
		var shown = All<RandomAttrezo>();
		// Out of 200 instantiated chunks of floors[0], between 60 and 141 props remain, and every
		// one of them sorts at order 2.
		Assert.InRange(shown.Count, 60, 141);
		Assert.All(shown, p => Assert.Equal(2, p.GetComponent<SpriteRenderer>().sortingOrder));
	}
}
