/*
 * Builds recoloured copies of sprites. FillEnclosed paints transparent holes that no transparent
 * path links to the sprite's border, and Silhouette turns every visible pixel into one tint while
 * keeping its alpha. Both read pixels through ReadPixels and build the new sprite with
 * CreateSprite. Each keeps its results in a static cache keyed by source sprite and colour as
 * Color32, so colours that round to the same bytes share one entry. Entries are never removed.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PaperSpriteEffects
{
	private static readonly Dictionary<(Sprite, Color32), Sprite> silhouettes = new Dictionary<(Sprite, Color32), Sprite>();

	private static readonly Dictionary<(Sprite, Color32), Sprite> fills = new Dictionary<(Sprite, Color32), Sprite>();

	public static Sprite FillEnclosed(Sprite source, Color color)
	{
		if (source == null || source.texture == null)
		{
			return source;
		}
		Color32 fillColor = (Color32)color;
		(Sprite, Color32) key = (source, fillColor);
		// A cached sprite that has since been destroyed compares equal to null in Unity, so it is
		// rebuilt instead of returned.
		if (fills.TryGetValue(key, out var value) && value != null)
		{
			return value;
		}
		Color32[] pixels = ReadPixels(source, out var w, out var h);
		if (pixels == null)
		{
			return source;
		}
		// Marks transparent pixels reachable from the border. Pixels are stored row by row, so
		// index = y * w + x, and pixel (1, 2) of a 4-wide sprite is index 9.
		bool[] outside = new bool[w * h];
		Queue<int> queue = new Queue<int>();
		// Marks a pixel when it is enqueued rather than when dequeued, so each pixel enters the
		// queue at most once. Pixels with alpha 128 or more act as walls.
		void Seed(int px, int py)
		{
			int index = py * w + px;
			if (!outside[index] && pixels[index].a < 128)
			{
				outside[index] = true;
				queue.Enqueue(index);
			}
		}
		for (int i = 0; i < w; i++)
		{
			Seed(i, 0);
			Seed(i, h - 1);
		}
		for (int j = 0; j < h; j++)
		{
			Seed(0, j);
			Seed(w - 1, j);
		}
		// Breadth-first flood through the four direct neighbours only, so a hole that touches the
		// outside just diagonally still counts as enclosed.
		while (queue.Count > 0)
		{
			int current = queue.Dequeue();
			int cx = current % w;
			int cy = current / w;
			if (cx > 0)
			{
				Seed(cx - 1, cy);
			}
			if (cx < w - 1)
			{
				Seed(cx + 1, cy);
			}
			if (cy > 0)
			{
				Seed(cx, cy - 1);
			}
			if (cy < h - 1)
			{
				Seed(cx, cy + 1);
			}
		}
		bool changed = false;
		// Example: in a 3x3 sprite whose eight edge pixels are opaque, nothing is seeded, so the
		// transparent centre takes the fill colour, alpha included.
		for (int k = 0; k < pixels.Length; k++)
		{
			if (pixels[k].a < 128 && !outside[k])
			{
				pixels[k] = fillColor;
				changed = true;
			}
		}
		// When nothing was enclosed the source itself is cached, so later calls skip the readback.
		if (!changed)
		{
			fills[key] = source;
			return source;
		}
		Sprite result = CreateSprite(pixels, w, h, source, "_filled");
		fills[key] = result;
		return result;
	}

	private static Sprite CreateSprite(Color32[] pixels, int w, int h, Sprite source, string suffix)
	{
		Texture2D texture = new Texture2D(w, h, TextureFormat.RGBA32, false)
		{
			name = (source.name + suffix)
		};
		texture.filterMode = source.texture.filterMode;
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.SetPixels32(pixels);
		// makeNoLongerReadable is true, so the CPU copy is freed after upload and GetPixels on
		// this texture fails later. ReadPixels below still works because it reads through a render
		// target.
		texture.Apply(false, true);
		// The pivot is the centre, not the source's pivot, while pixels per unit and border come
		// from the source.
		Sprite result = Sprite.Create(texture, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), source.pixelsPerUnit, 0u, SpriteMeshType.FullRect, source.border);
		result.name = source.name + suffix;
		return result;
	}

	/// <summary>
	/// Unlike FillEnclosed, returns null rather than the source when the sprite can't be read or
	/// has no visible pixel. That empty case isn't cached, so it is recomputed on every call.
	/// </summary>
	public static Sprite Silhouette(Sprite source, Color color)
	{
		if (source == null || source.texture == null)
		{
			return null;
		}
		Color32 tint = (Color32)color;
		(Sprite, Color32) key = (source, tint);
		if (silhouettes.TryGetValue(key, out var value) && value != null)
		{
			return value;
		}
		Color32[] pixels = ReadPixels(source, out var w, out var h);
		if (pixels == null)
		{
			return null;
		}
		Color32 clear = new Color32(0, 0, 0, 0);
		bool any = false;
		for (int i = 0; i < pixels.Length; i++)
		{
			byte alpha = pixels[i].a;
			// Pixels with alpha 0 become fully clear, dropping whatever colour they held.
			pixels[i] = ((alpha > 0) ? new Color32(tint.r, tint.g, tint.b, alpha) : clear);
			any |= alpha > 0;
		}
		if (!any)
		{
			return null;
		}
		Sprite sprite = CreateSprite(pixels, w, h, source, "_silhouette");
		silhouettes[key] = sprite;
		return sprite;
	}

	private static Color32[] ReadPixels(Sprite source, out int w, out int h)
	{
		Rect textureRect = source.textureRect;
		int x = Mathf.RoundToInt(textureRect.x);
		int y = Mathf.RoundToInt(textureRect.y);
		w = Mathf.RoundToInt(textureRect.width);
		h = Mathf.RoundToInt(textureRect.height);
		if (w <= 0 || h <= 0)
		{
			return null;
		}
		Texture2D texture = source.texture;
		// The whole texture is blitted into a temporary render target and only the sprite's
		// rectangle is read back from it. This works even when the texture isn't CPU-readable.
		RenderTexture temporary = RenderTexture.GetTemporary(texture.width, texture.height, 0, RenderTextureFormat.ARGB32);
		RenderTexture previous = RenderTexture.active;
		try
		{
			Graphics.Blit(texture, temporary);
			RenderTexture.active = temporary;
			Texture2D readback = new Texture2D(w, h, TextureFormat.RGBA32, false);
			readback.ReadPixels(new Rect(x, y, w, h), 0, 0);
			readback.Apply();
			Color32[] pixels = readback.GetPixels32();
			Object.Destroy(readback);
			return pixels;
		}
		finally
		{
			// Runs even if the readback throws, restoring the previously active render texture and
			// releasing the temporary one.
			RenderTexture.active = previous;
			RenderTexture.ReleaseTemporary(temporary);
		}
	}
}
