// The engine's part, run from standard input: loads Splash (which loads Game), runs 60 frames a second
// of game time and, after each command, prints one status line.
// Commands: wait S | hold X | release | key Escape | click NAME | touch P
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		// Register fills EngineHost.scenes with the builders, so it has to run before LoadScene
		// looks up "Splash" there.
		Scenes.Register();
		EngineHost.LoadScene("Splash");
		Console.WriteLine(Status());
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines print nothing; any other line prints exactly one line, which is the
			// error or else the new status.
			if (words.Length > 0) Console.WriteLine(Command(words) ?? Status());
		}
	}

	// Runs the command and returns null, or returns a one-line error.
	public static string Command(string[] _words)
	{
		float n = 0;
		// True only for exactly one argument that parses in the invariant culture and lies in [0,
		// 1e6): "wait 0.5" gives n = 0.5, while "wait -1" or "wait 1 2" fail every guard and end
		// in the default error.
		bool number = _words.Length == 2 && float.TryParse(_words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out n) && n >= 0 && n < 1e6f;
		switch (_words[0])
		{
			case "wait" when number:
				// Run steps round(n × 60) frames, so 0.5 gives 30; wait returns here without the
				// single extra frame below.
				EngineHost.Run(n);
				return null;
			case "hold" when number:
				Input.mouseHeld = true;
				Input.mousePosition = new Vector3(n, Screen.height / 2f, 0);
				break;
			case "release" when _words.Length == 1:
				Input.mouseHeld = false;
				break;
			case "key" when _words.Length == 2 && _words[1] == "Escape":
				Input.keysDown.Add(KeyCode.Escape);
				break;
			case "touch" when number:
				Input.touches.Add(new Touch { pressure = n });
				break;
			case "click" when _words.Length == 2:
				var hud = UnityEngine.Object.FindObjectOfType<GameHUD>();
				// Reflection finds a public GameHUD field by the exact name given, so "click
				// startButton" reads hud.startButton; a field that is not a Button gives null.
				var button = hud == null ? null : typeof(GameHUD).GetField(_words[1])?.GetValue(hud) as Button;
				if (button == null || !button.gameObject.activeInHierarchy) return "error: no button '" + _words[1] + "' is shown";
				try { button.onClick.Invoke(); }
				catch (Exception e) { EngineHost.Report(e); }
				break;
			default:
				return "error: bad command '" + string.Join(" ", _words) + "' (wait S, hold X, release, key Escape, click NAME, touch P)";
		}
		// Every command except wait and the errors advances exactly one frame, so that frame's
		// callbacks run with the new input.
		EngineHost.Frame();
		return null;
	}

	public static string Status()
	{
		var mode = UnityEngine.Object.FindObjectOfType<GameMode>();
		var hud = UnityEngine.Object.FindObjectOfType<GameHUD>();
		string status = "scene=" + SceneManager.GetActiveScene().name;
		if (mode != null)
			status += " state=" + mode.GetCurrentState() + " life=" + mode.liftController.playerCurrentLife.ToString("0.00", CultureInfo.InvariantCulture) + " score=" + mode.GetCurrentScore();
		if (hud != null)
		{
			var screens = new (string, bool)[]
			{
				("title", hud.title.gameObject.activeInHierarchy && hud.title.alpha > 0.01f),
				("hud", hud.hudGame.alpha > 0.01f),
				("help", hud.controlHelpText.activeInHierarchy),
				("gameover", hud.gameOverScreen.activeInHierarchy),
				("exit", hud.exitScreen.activeInHierarchy),
			};
			// Screens are listed in the array's order and joined with commas, and the list is
			// empty when none is shown.
			status += " hi=\"" + hud.hiScore.text + "\" screens=" + string.Join(",", screens.Where(s => s.Item2).Select(s => s.Item1));
		}
		return status + " timeScale=" + Time.timeScale.ToString(CultureInfo.InvariantCulture);
	}
}
