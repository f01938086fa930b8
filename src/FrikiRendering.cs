using UnityEngine;

public class FrikiRendering : MonoBehaviour {

	RenderTexture rtSmall;
	public Material test;

	// Use this for initialization
	void Start () {
		// Full screen size with point filtering keeps pixels sharp when the texture is shown.
		rtSmall = new RenderTexture (Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
		rtSmall.filterMode = FilterMode.Point;
		Camera.main.targetTexture = rtSmall;
		test.mainTexture = rtSmall;
	}

	void OnRenderImage(RenderTexture _source, RenderTexture _destination)
	{
		// The camera's fresh image comes in _source and goes to its target, rtSmall, which test shows.
		Graphics.Blit (_source, _destination);
	}
}
