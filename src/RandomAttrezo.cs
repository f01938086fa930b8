using UnityEngine;

public class RandomAttrezo : MonoBehaviour 
{

	// Use this for initialization
	void OnEnable () 
	{
		// Half the time the prop hides itself each time it is enabled.
		if (Random.Range(0f, 1f) < .5f)
		{
			gameObject.SetActive(false);
		}
	}
}
