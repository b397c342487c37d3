/*
 * Draws a scrolling list in columns: a header row of column names, then as many items as fit below
 * it, starting at index first. Rows support selection, icons and a grey tint when disabled, and
 * scroll buttons sit to the right of the list. A row's height is the line count of its tallest
 * column text times the button height. Heights and running offsets are recomputed on each call
 * unless the static cache fields supply them, and a cache request lasts for one call only.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class HeaderColumn
{
	public string Name;
	public float Width;
}

public static class GameUIEx
{
	public enum ListOptions
	{
		Default,
	}

	// Settings for the next DrawList call
	public static bool DrawListCacheOffsets;
	/// <summary>
	/// The cache is used only when DrawListCacheOffsets is set and both arrays have one entry per
	/// item. Otherwise DrawListStoreCache receives the freshly computed arrays.
	/// </summary>
	public static float[] DrawListCachedHeights;
	public static float[] DrawListCachedOffsets;
	public static Action<float[], float[]> DrawListStoreCache;

	public static void DrawList<T>(ListOptions options, Rect rect, HeaderColumn[] columns, Func<HeaderColumn, T, string> getText, Func<HeaderColumn, T, Color> getColor,
		List<T> items, ref int first, int selected, Func<T, Texture> getIcon, Action<int> onSelected, Func<T, bool> isEnabled, Action<T> onUsed)
	{
		float lineHeight = GameUI.ButtonHeight;
		float[] heights = DrawListCachedHeights;
		float[] offsets = DrawListCachedOffsets;

		if (!DrawListCacheOffsets || heights == null || offsets == null || heights.Length != items.Count || offsets.Length != items.Count)
		{
			heights = new float[items.Count];
			offsets = new float[items.Count];

			for (int i = 0; i < items.Count; i++)
			{
				// Offsets are running sums of heights: heights 16, 32, 16 give offsets 0, 16, 48.
				heights[i] = columns.Max(c => getText(c, items[i]).Split('\n').Length) * lineHeight;
				offsets[i] = i == 0 ? 0 : offsets[i - 1] + heights[i - 1];
			}

			if (DrawListCacheOffsets && DrawListStoreCache != null)
				DrawListStoreCache(heights, offsets);
		}

		// Cleared on every call, so the caller must set it again before each call that should use
		// the cache.
		DrawListCacheOffsets = false;

		float x = rect.x;
		foreach (HeaderColumn c in columns)
		{
			GUI.Label(new Rect(x, rect.y, c.Width, lineHeight), c.Name);
			x += c.Width;
		}

		int row = first;
		// A row is drawn while its bottom, measured from the first shown row, fits below the
		// header. With rect height 80, 64 pixels are left, which fits four one-line rows. The loop
		// leaves row at the first item not drawn.
		for (; row < items.Count && offsets[row] - offsets[first] + heights[row] <= rect.height - lineHeight; row++)
		{
			T item = items[row];
			bool enabled = isEnabled == null || isEnabled(item);
			Rect rowRect = new Rect(rect.x, rect.y + lineHeight + offsets[row] - offsets[first], rect.width, heights[row]);

			if (row == selected)
				GUI.Box(rowRect, "");

			if (getIcon != null)
				GUI.DrawTexture(new Rect(rect.x - lineHeight, rowRect.y, lineHeight, lineHeight), getIcon(item));

			x = rect.x;
			foreach (HeaderColumn c in columns)
			{
				// The disabled grey overrides getColor, and text is white when there is no
				// getColor.
				GUI.color = !enabled ? new Color(0.5f, 0.5f, 0.5f, 1) : getColor != null ? getColor(c, item) : Color.white;
				GUI.Label(new Rect(x, rowRect.y, c.Width, rowRect.height), getText(c, item));
				x += c.Width;
			}

			GUI.color = Color.white;

			if (enabled && rowRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
			{
				// Clicking the selected row uses it, and clicking any other enabled row selects
				// it.
				if (row == selected && onUsed != null)
					onUsed(item);
				else if (row != selected && onSelected != null)
					onSelected(row);
			}
		}

		// first changes through ref. The up button appears only once the list has scrolled, and
		// the down button only while items remain below the last drawn row.
		if (first > 0 && GameUI.Button(rect.xMax, rect.y, GameUI.CreateButtonInfo("Scroll Up", IconTypes.ScrollUp)))
			first--;

		if (row < items.Count && GameUI.Button(rect.xMax, rect.yMax - GameUI.ButtonHeight, GameUI.CreateButtonInfo("Scroll Down", IconTypes.ScrollDown)))
			first++;
	}
}
