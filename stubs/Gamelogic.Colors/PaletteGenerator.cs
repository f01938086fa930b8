// Working replacement for the Gamelogic.Colors palette generator, written from the game's calls: a
// component whose Generate() fills palette.colors with a few colours derived from offset.baseColor.
using System;
using UnityEngine;

namespace Gamelogic.Colors
{
	[Serializable]
	public class Palette
	{
		public Color[] colors = new Color[0];
	}

	public class PaletteGenerator : MonoBehaviour
	{
		public Offset offset = new Offset();
		public Palette palette = new Palette();
		public int colorCount = 4;

		// Alternately lighter and darker shades of the base colour, further from it at each step.
		public void Generate()
		{
			var colors = new Color[colorCount];
			for (int i = 0; i < colorCount; i++)
				colors[i] = Color.Lerp(offset.baseColor, i % 2 == 0 ? Color.white : Color.black, 0.5f * i / colorCount);
			palette.colors = colors;
		}

		[Serializable]
		public class Offset
		{
			public Color baseColor = Color.white;
		}
	}
}
