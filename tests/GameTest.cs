using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One engine at a time: each test starts it anew with the example's scenes and its own PlayerPrefs
// file, and drives it with the example's commands.
public abstract class GameTest : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "lift-test-" + Guid.NewGuid());

	protected GameTest()
	{
		Scenes.Register();
		EngineHost.Reset();
		PlayerPrefs.path = Path.Combine(folder, "prefs.txt");
		QualityConfigurator.useLowQuality = false;
		SceneLoader.previousScene = null;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	protected static GameMode Mode => Object.FindObjectOfType<GameMode>();
	protected static GameHUD Hud => Object.FindObjectOfType<GameHUD>();
	protected static LiftController Lift => Mode.liftController;
	protected static float Life => Lift.playerCurrentLife;
	protected static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
	protected static GameMode.GAME_MODE_STATE GameState => Mode.GetCurrentState();

	protected static void Run(float _seconds) => EngineHost.Run(_seconds);

	protected static void Do(string _command) => Assert.Null(Program.Command(_command.Split(' ')));

	protected static bool RunUntil(Func<bool> _condition, float _seconds)
	{
		for (int i = 0; i < _seconds * 60; i++)
		{
			if (_condition()) return true;
			EngineHost.Frame();
		}
		return _condition();
	}

	// Loads Game as if coming from the given scene; the tweak runs after the scene is built and
	// before its Awake calls, as a change to the scene's placeholder values.
	protected static void LoadGame(string _from = null, Action<GameMode> _tweak = null)
	{
		SceneLoader.previousScene = _from;
		if (_tweak == null)
		{
			EngineHost.LoadScene("Game");
			return;
		}
		Action build = EngineHost.scenes["Game"];
		EngineHost.scenes["Tweaked"] = () =>
		{
			build();
			_tweak(Object.FindObjectOfType<GameMode>());
		};
		EngineHost.LoadScene("Tweaked");
	}

	// A scene with nothing in it, for what outlives the game's scenes.
	protected static void LoadEmptyScene()
	{
		EngineHost.scenes["Empty"] = () => { };
		EngineHost.LoadScene("Empty");
	}

	protected static void StartPlaying(Action<GameMode> _tweak = null)
	{
		LoadGame(null, _tweak);
		Run(0.1f);
		Do("click startButton");
		Assert.True(RunUntil(() => GameState == GameMode.GAME_MODE_STATE.Playing, 7));
	}

	protected static IDictionary<string, object> Event(string _name) => Analytics.events.Last(e => e.name == _name).parameters;

	protected static List<T> All<T>() where T : Component =>
		EngineHost.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

	protected static T Private<T>(object _target, string _field) =>
		(T)_target.GetType().GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_target);
}
