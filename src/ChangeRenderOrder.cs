/*
 * Applies the chosen sorting layer and order to this object's Renderer when it is enabled and
 * while it is selected in the editor.
 */
using UnityEngine;

public class ChangeRenderOrder : MonoBehaviour {

	public	int layerIndex;
	[HideInInspector]	public string layerName;
	
	void OnEnable()
	{
		Change();
	}
	
	void Change()
	{
		if(GetComponent<Renderer> () != null) 
		{
			if(layerName != string.Empty) {
				GetComponent<Renderer> ().sortingLayerName = layerName;
			}
			GetComponent<Renderer> ().sortingOrder = layerIndex;
		}
	}
	
	void OnDrawGizmosSelected()
	{
		Change();
	}
}
