/*
 * On Awake, sets the static low-quality flag for graphics versions containing "2.0" or "unknown",
 * then disables this object's chromatic aberration post-process.
 */
using UnityEngine;

public class QualityConfigurator : MonoBehaviour 
{
	public static bool useLowQuality = false;
	// Use this for initialization
	void Awake () 
	{
		string _device = SystemInfo.graphicsDeviceVersion;
		if (_device.Contains("2.0") || _device.Contains("unknown") || string.IsNullOrEmpty(_device))
		{
			useLowQuality = true;
		}

		if (useLowQuality)
		{
			GetComponent<ChromaticAberrationPostProcess>().enabled = false;
		}
	}
}
