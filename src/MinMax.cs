/*
 * Serializable float range whose GetRandomValue returns a random float within min..max.
 */
using UnityEngine;

[System.Serializable]
public class MinMax 
{
	public float min, max;

	public float GetRandomValue()
	{
		return Random.Range(min, max);
	}
}
