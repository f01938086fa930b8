// Working replacement for the heatmap package's event sender (UnityAnalyticsHeatmap), written from
// the game's call: Send adds the position to the parameters and sends one analytics event.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace UnityAnalyticsHeatmap
{
	public static class HeatmapEvent
	{
		public static void Send(string _eventName, Vector3 _position, Dictionary<string, object> _parameters)
		{
			var data = new Dictionary<string, object>(_parameters) { ["x"] = _position.x, ["y"] = _position.y, ["z"] = _position.z };
			Analytics.CustomEvent(_eventName, data);
		}
	}
}
