/*
 * Colours the first floor's wall sprites from the palette picked by the difficulty curve at 0. It
 * loops back to the first colour when there are more sprites than colours.
 */
using UnityEngine;
using Gamelogic.Colors;

public class FirstFloor : MonoBehaviour {

	public SpriteRenderer[] wallSprites;

	// Use this for initialization
	void Start () 
	{
		Palette currentColorPalette = GameMode.Instance.GetColorPalette (GameMode.Instance.tileColorsDifficulty.Evaluate (0));
		int colorIndex = 0;
		foreach (SpriteRenderer i in wallSprites) 
		{
			i.color = currentColorPalette.colors [colorIndex];

			colorIndex++;
			if (colorIndex >= currentColorPalette.colors.Length) {
				colorIndex = 0;
			}	
		}
	}
}
