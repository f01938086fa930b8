/*
 * Passes the camera image through a material each frame, first copying the three per-channel UV
 * offsets and a fade value into shader properties. With no material set, no blit is done here.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChromaticAberrationPostProcess : MonoBehaviour {

	public Material postProcessMaterial;
	public Vector2 redUVOffset;
	public Vector2 greenUVOffset;
	public Vector2 blueUVOffset;

	public float fadeFactor;

	int idRed;
	int idGreen;
	int idBlue;
	int idFade;

	void Awake() {
		// Property IDs are looked up once, so the per-frame Set calls skip string lookups.
		idRed = Shader.PropertyToID ("_redUVOffset");
		idGreen = Shader.PropertyToID ("_greenUVOffset");
		idBlue = Shader.PropertyToID ("_blueUVOffset");
		idFade = Shader.PropertyToID ("_FadeValue");
	}

	void OnRenderImage(RenderTexture _source, RenderTexture _destination) {
		if (postProcessMaterial != null) {
			postProcessMaterial.SetVector (idRed, redUVOffset);
			postProcessMaterial.SetVector (idGreen, greenUVOffset);
			postProcessMaterial.SetVector (idBlue, blueUVOffset);
			postProcessMaterial.SetFloat (idFade, fadeFactor);

			Graphics.Blit (_source, _destination, postProcessMaterial);
		}
	}

}
