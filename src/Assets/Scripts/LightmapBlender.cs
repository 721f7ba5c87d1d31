/*
 * Keeps the scene's original far lightmaps and replaces the active lightmaps with tinted copies,
 * in which each pixel's RGB is multiplied by a color. The async path paints one texture per frame,
 * then destroys the textures from the previous paint and swaps in the new set. The editor path
 * paints everything at once from the sources it is given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightmapBlender : MyBehaviour
{
	public static LightmapBlender Instance { get; private set; }

	private Texture2D[] sourceTextures;
	private List<Texture2D> oldTextures = new List<Texture2D>();

	void Awake()
	{
		Instance = this;
		SaveSourceTexture();
	}

	void SaveSourceTexture()
	{
		// The originals are captured only once, so later repaints tint them rather than an already
		// tinted set.
		if (sourceTextures != null)
			return;

		sourceTextures = new Texture2D[LightmapSettings.lightmaps.Length];
		int count = 0;

		foreach (var nowLightmap in LightmapSettings.lightmaps)
		{
			sourceTextures[count] = nowLightmap.lightmapFar;
			count += 1;
		}
	}

	public void PaintLightmapEditor(Color color, Texture2D[] source)
	{
		ClearOldTextures();

		var newLightmaps = new LightmapData[LightmapSettings.lightmaps.Length];

		for (int i = 0; i < LightmapSettings.lightmaps.Length; i++)
		{
			var newTexture = PaintTexture(source[i], color);
			var nowLightmapData = new LightmapData();

			nowLightmapData.lightmapFar = newTexture;
			newLightmaps[i] = nowLightmapData;
		}

		LightmapSettings.lightmaps = newLightmaps;

		foreach (var nowLightmap in newLightmaps)
			oldTextures.Add(nowLightmap.lightmapFar);
	}

	public void PaintLightmapAsync(Color color)
	{
		StartCoroutine(CoroutineAsyncPainting(color));
	}

	IEnumerator CoroutineAsyncPainting(Color color)
	{
		var newLightmaps = new LightmapData[LightmapSettings.lightmaps.Length];
		var nowTextureIndex = 0;

		while (nowTextureIndex < LightmapSettings.lightmaps.Length)
		{
			// The source index follows the current lightmap count, so sourceTextures must have at
			// least that many entries. Async copies are also compressed.
			var newTexture = PaintTexture(sourceTextures[nowTextureIndex], color, true);
			var nowLightmapData = new LightmapData();

			nowLightmapData.lightmapFar = newTexture;
			newLightmaps[nowTextureIndex] = nowLightmapData;

			yield return new WaitForEndOfFrame();
			nowTextureIndex += 1;
		}
		// The previous textures are destroyed only once the whole new set is ready, so the scene
		// keeps its current lightmaps during the paint.
		ClearOldTextures();
		LightmapSettings.lightmaps = newLightmaps;

		foreach (var nowLightmap in newLightmaps)
			oldTextures.Add(nowLightmap.lightmapFar);
	}

	void ClearOldTextures()
	{
		foreach (var nowOldTexture in oldTextures)
		{
			DestroyImmediate(nowOldTexture);
		}

		oldTextures.Clear();
	}


	Texture2D PaintTexture(Texture2D source, Color color, bool compress = false)
	{
		// Object.Instantiate clones the source, so the original texture keeps its pixels.
		var newTexture = Object.Instantiate(source);
		var pixels = newTexture.GetPixels();

		for (int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = Multiply(pixels[i], color);
		}

		newTexture.SetPixels(pixels);
		if (compress)
			newTexture.Compress(true);
		newTexture.Apply();

		return newTexture;
	}

	/// <summary>
	/// Multiplies channel by channel and keeps the source alpha: grey 0.5 times (1, 0.8, 0.6) gives
	/// (0.5, 0.4, 0.3).
	/// </summary>
	Color Multiply(Color source, Color blending)
	{
		var result = new Color();

		result.a = source.a;

		result.r = blending.r * source.r;
		result.g = blending.g * source.g;
		result.b = blending.b * source.b;

		return result;
	}
}
