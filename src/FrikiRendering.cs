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
		// The camera draws into rtSmall, so rtSmall, not _source, is copied to the screen.
		Graphics.Blit (rtSmall, _destination);
	}
}
