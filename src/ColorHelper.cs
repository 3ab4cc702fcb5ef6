/*
 * Picks random colors for tiles from a fixed palette table. Each row of the two-dimensional table
 * pairs a color in column 0 with eleven alternatives in columns 1 to 11. GetTilesColors and
 * GetContrastColorTo return a column-0 color together with, or after, one of that row's
 * alternatives. GetRandomTileColor and GetRandomColor each return one color from the fifteen
 * column-0 colors.
 */
using UnityEngine;

public static class ColorHelper
{
	/// <summary>
	/// Fifteen rows by twelve columns; column 0 holds the row's own color. Checked row by row,
	/// columns 1 to 11 never repeat that row's column-0 color, so an alternative always differs
	/// from its key color. Any new row must keep twelve entries, because the table is rectangular.
	/// </summary>
	private static Color[,] colors = new Color[,] {
		{ Palette.Turquoise, Palette.YellowGreen, Palette.HerbalGreen, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink }, //Turquoise
		{ Palette.Green, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink }, //Green
		{ Palette.HerbalGreen, Palette.Turquoise, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.Blue, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink }, //HerbalGreen
		{ Palette.YellowGreen, Palette.Turquoise, Palette.Green, Palette.Orange, Palette.DarkOrange, Palette.DarkBlue, Palette.Blue, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink }, //YellowGreen
		{ Palette.Orange, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.Magenta }, //Orange
		{ Palette.LightOrange, Palette.DarkOrange, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta }, //LightOrange
		{ Palette.DarkOrange, Palette.LightOrange, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta }, //DarkOrange
		{ Palette.BrightBlue, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.Green, Palette.DarkBlue, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink, Palette.HerbalGreen }, //BrightBlue
		{ Palette.Blue, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.Violet, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink }, //Blue
		{ Palette.DarkBlue, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.Purple, Palette.Magenta, Palette.BrightPink, Palette.Pink }, //DarkBlue
		{ Palette.Violet, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.BrightBlue, Palette.Blue, Palette.Magenta, Palette.Pink }, //Violet
		{ Palette.Purple, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.Pink }, //Purple
		{ Palette.Magenta, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Orange, Palette.LightOrange, Palette.DarkOrange, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.Violet }, //Magenta
		{ Palette.BrightPink, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Violet, Palette.Purple, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.LightOrange, Palette.Blue }, //BrightPink
		{ Palette.Pink, Palette.Turquoise, Palette.Green, Palette.HerbalGreen, Palette.YellowGreen, Palette.Violet, Palette.Purple, Palette.BrightBlue, Palette.Blue, Palette.DarkBlue, Palette.LightOrange, Palette.Purple }, //Pink
	};

	/// <summary>
	/// Holds the same fifteen colors as column 0 of the table, in the same order, so both must be
	/// edited together.
	/// </summary>
	private static System.Collections.Generic.List<Color> _targetColors = new System.Collections.Generic.List<Color>() {
		Palette.Turquoise,
		Palette.Green,
		Palette.HerbalGreen,
		Palette.YellowGreen,
		Palette.Orange,
		Palette.LightOrange,
		Palette.DarkOrange,
		Palette.BrightBlue,
		Palette.Blue,
		Palette.DarkBlue,
		Palette.Violet,
		Palette.Purple,
		Palette.Magenta,
		Palette.BrightPink,
		Palette.Pink,
	};

	public static Color GetRandomTileColor ()
	{
		// Unity's integer Random.Range excludes its maximum, so this yields an index from 0 to 14.
		return _targetColors[Random.Range (0, _targetColors.Count)];
	}

	public static void GetTilesColors (out Color targetColor, out Color baseColor)
	{
		// Picks a row from 0 to 14, because the upper bound is exclusive.
		int idx = Random.Range (0, colors.GetLength (0));
		targetColor = colors [idx, 0];
		// The range starts at 1 so column 0 is skipped and the base never equals the target; for
		// example, idx 4 and a column of 5 give an Orange target on a BrightBlue base.
		baseColor = colors [idx, Random.Range (1, colors.GetLength (1))];
	}

	public static Color GetRandomColor ()
	{
		int idx = Random.Range (0, colors.GetLength (0));
		// Reads only column 0, so the result is one of the same fifteen colors that
		// GetRandomTileColor can return.
		return colors [idx, 0];
	}
	public static Color GetContrastColorTo (Color baseColor)
	{
		// Returned unchanged when baseColor matches no column-0 entry.
		Color c = Color.white;
		// Scans the rows linearly and stops at the first row whose key color equals baseColor.
		for (int i = 0; i < colors.GetLength(0); i++) {
			if (colors [i, 0] == baseColor) {
				// Picks one of columns 1 to 11, so the result is never the row's own key color;
				// for example, a Green input can give Orange from column 1.
				c = colors [i, Random.Range (1, colors.GetLength (1))]; 
				break;
			}
		}
		return c;
	}
}
