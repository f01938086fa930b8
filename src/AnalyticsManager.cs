using UnityEngine;
using UnityAnalyticsHeatmap;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour 
{
	static AnalyticsManager instance;

	/// <summary>
	/// Found lazily once and cached; null if no AnalyticsManager is in the scene.
	/// </summary>
	public static AnalyticsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<AnalyticsManager>();
			}
			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	public void RegisterEventClickVideo(int _currentScore)
	{
		Dictionary<string, object> _parameters = new Dictionary<string, object>()
		{
			{ "Score", _currentScore }
		};

		RegisterEvent("Click video Ad", _parameters);
	}

	/// <summary>
	/// The death cause is sent by its enum name, so renaming a member splits its analytics history.
	/// </summary>
	public void RegisterEventGameOver(int _currentScore, int _fartPowerUpsNumber, int _o2PowerUpNumber, string _chunk, GameMode.DEATH_CAUSES _deathCause, bool _isRetrty)
	{
		Dictionary<string, object> _parameters = new Dictionary<string, object>()
		{
			{ "Score", _currentScore },
			{ "FartPowerUpsPicked", _fartPowerUpsNumber },
			{ "O2PowerUpsPicked", _o2PowerUpNumber },
			{ "Chunk", _chunk},
			{ "Death Cause", _deathCause.ToString()},
			{ "Is retry", _isRetrty}
		};

		RegisterEvent("Game Over", _parameters);
	}

	/// <summary>
	/// Send analytics event with position and map parameter, then it can be visualized in the HeatMap.
	/// </summary>
	/// <param name="_deathPosition">position where the player dies ramming with the roof of current floor</param>
	/// <param name="_chunk">floor chunk it was that the player died</param>
	public void DeathByHitHeatMap(Vector3 _deathPosition, string _chunk)
	{
		Dictionary<string, object> _parameters = new Dictionary<string, object>()
		{
			{ "Chunk", _chunk }
		};

		// A heatmap event, sent apart from the custom events, so deaths can be drawn by position
		// and grouped by chunk.
		HeatmapEvent.Send("Death Hit Position", _deathPosition, _parameters);
	}

	void RegisterEvent(string _eventName, Dictionary<string, object> _parameters)
	{
		Analytics.CustomEvent(_eventName, _parameters);
	}
}
