// Stand-in for Unity Analytics (UnityEngine.Analytics), a server that is not rebuilt: each event is
// printed with its parameters and kept, readable, in Analytics.events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static readonly List<(string name, IDictionary<string, object> parameters)> events = new List<(string, IDictionary<string, object>)>();

		public static void CustomEvent(string _name, IDictionary<string, object> _parameters)
		{
			events.Add((_name, _parameters));
			Console.WriteLine("Analytics: " + _name + " {" + string.Join(", ", _parameters.Select(p => p.Key + "=" + p.Value)) + "}");
		}
	}
}
