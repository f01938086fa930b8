// Stand-in for the Unity engine's services (Time, Input, Screen, Debug, PlayerPrefs, Resources,
// SystemInfo, Application, SceneManagement): only the members src/ calls, plus what the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime => 0.02f;
		public static float timeSinceLevelLoad => (float)EngineHost.levelTime;
	}

	public enum KeyCode { None, Escape, LeftArrow, RightArrow }

	public struct Touch
	{
		public float pressure;
	}

	// The host sets the mouse, the keys pressed this frame and the touches; they last one frame.
	public static class Input
	{
		public static bool mouseHeld;
		public static Vector3 mousePosition;
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly List<Touch> touches = new List<Touch>();
		static bool heldLastFrame;

		public static bool GetMouseButton(int _button) => _button == 0 && mouseHeld;
		public static bool GetMouseButtonUp(int _button) => _button == 0 && heldLastFrame && !mouseHeld;
		public static bool GetKeyDown(KeyCode _key) => keysDown.Contains(_key);
		public static bool GetKey(KeyCode _key) => keysDown.Contains(_key);
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int _index) => touches[_index];

		internal static void EndFrame()
		{
			heldLastFrame = mouseHeld;
			keysDown.Clear();
			touches.Clear();
		}

		internal static void Clear()
		{
			mouseHeld = heldLastFrame = false;
			mousePosition = Vector3.zero;
			EndFrame();
		}
	}

	public static class Screen
	{
		public static int width = 720, height = 1280;
	}

	public static class Debug
	{
		public static readonly List<string> log = new List<string>();

		public static void Log(object _message) => Print(_message?.ToString());
		public static void LogWarning(object _message) => Print(_message?.ToString());
		public static void LogError(object _message) => Print(_message?.ToString());

		internal static void Print(string _line)
		{
			log.Add(_line);
			Console.WriteLine(_line);
		}
	}

	// Kept in a file outside the repository, so values outlive a restart; a host may point it elsewhere.
	public static class PlayerPrefs
	{
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "LiftGame", "PlayerPrefs.txt");

		static Dictionary<string, string> Read() => File.Exists(path)
			? File.ReadAllLines(path).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		public static int GetInt(string _key, int _default = 0) =>
			Read().TryGetValue(_key, out string v) && int.TryParse(v, out int i) ? i : _default;

		public static void SetInt(string _key, int _value)
		{
			Dictionary<string, string> all = Read();
			all[_key] = _value.ToString();
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, all.Select(p => p.Key + "=" + p.Value));
		}
	}

	// Assets that the host registers by name; they outlive scene loads.
	public static class Resources
	{
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string _path) where T : Object => assets.TryGetValue(_path, out Object o) ? o as T : null;
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceVersion = "";
	}

	public static class Application
	{
		public static bool quitRequested;
		public static void Quit() => quitRequested = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	// LoadScene takes effect at the end of the frame: the scene is destroyed and the named one built.
	public static class SceneManager
	{
		public static void LoadScene(string _name) => EngineHost.pendingScene = _name;
		public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
	}
}
