using UnityEngine;

public class NPCOptions : MonoBehaviour 
{
	public bool amazonOnly = false;
	public bool unlocked = true;
	/// <summary>
	/// Amazon builds may use every unlocked companion; other builds skip Amazon-only ones.
	/// </summary>
	public bool CanUse()
	{
		if (GameMode.Instance.amazonBuild)
		{
			return unlocked; //return true if unlocked
		}
		else
		{
			return unlocked && !amazonOnly; //return true if unlocked and not amazon only;
		}
	}
}
