/*
 * Advances an in-game clock and drives the day and night visuals from it. Update adds 59 game
 * seconds roughly every 2 seconds of scaled time, and each tick raises agility, refreshes the UI
 * clock and toggles the player torch. A coroutine periodically finds which of the four time-of-day
 * phases, or which gap between two of them, the clock falls in. It then sets the skybox texture
 * pair and blend, the ambient and fog colors, and a lightmap repaint. Cached phase choices avoid
 * reapplying textures and colors when the pair has not changed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameTimeManager : MyBehaviour
{
	/// <summary>
	/// Not initialized here. Only its TimeOfDay feeds the torch and the visuals.
	/// </summary>
	public DateTime GameTime;

	[HeaderAttribute ("Matrials")]
	[SerializeField] private Material skyboxMat;
	[SerializeField, HeaderAttribute ("Light")] private Light directionLight;
	[SerializeField] private GameObject playerTorch;

	[SerializeField, HeaderAttribute ("Skybox textures")] private SkyboxTextures daySkybox;
	[SerializeField] private SkyboxTextures morningSkybox;
	[SerializeField] private SkyboxTextures eveningSkybox;
	[SerializeField] private SkyboxTextures nightSkybox;

	[SerializeField, HeaderAttribute ("Lightmap colors")] private Color morningLightmap;
	[SerializeField] private Color dayLightmap;
	[SerializeField] private Color eveningLightmap;
	[SerializeField] private Color nightLightmap;

	[SerializeField, HeaderAttribute ("Fog colors")] private Color morningFog;
	[SerializeField] private Color dayFog;
	[SerializeField] private Color eveningFog;
	[SerializeField] private Color nightFog;

	[SerializeField] private bool isEnabledVisual = true;
	[SerializeField] private float intervalBetweenChangeAppearance = 15f;
	/// <summary>
	/// Each Min/Max pair marks a span where one phase is shown fully. The gap between one phase's
	/// Max and the next phase's Min is a crossfade.
	/// </summary>
	[SerializeField, HeaderAttribute ("Full sky interval")] private TimeSpan morningMin = new TimeSpan(5, 0, 0);
	[SerializeField] private TimeSpan morningMax = new TimeSpan(6, 0, 0);

	[SerializeField] private TimeSpan dayMin = new TimeSpan(8, 0, 0);
	[SerializeField] private TimeSpan dayMax = new TimeSpan(17, 0, 0);
	
	[SerializeField] private TimeSpan eveningMin = new TimeSpan(19, 0, 0);
	[SerializeField] private TimeSpan eveningMax = new TimeSpan(21, 0, 0);

	[SerializeField] private TimeSpan nightMin = new TimeSpan(22, 0, 0);
	/// <summary>
	/// nightMax is earlier than nightMin, so the night span wraps past midnight.
	/// </summary>
	[SerializeField] private TimeSpan nightMax = new TimeSpan(4, 0, 0);
	
	/// <summary>
	/// With these values the torch is on from 22:00 to 05:00, across midnight.
	/// </summary>
	const byte HoursStartTorch = 22;
	const byte HoursEndTorch = 5;
	const float speed = 2f;

	/// <summary>
	/// Game seconds added per tick. Sixty ticks of about 2 seconds each add roughly 59 game minutes
	/// every 2 real minutes.
	/// </summary>
	const float step = 59;
	/// <summary>
	/// The last skybox sets and phases applied. New calls compare against them so unchanged slots
	/// are not reassigned.
	/// </summary>
	SkyboxTextures firstTemp, secondTemp;
	TypeTimeOfDay? firstTime, secondTime;

	/// <summary>
	/// Scaled seconds accumulated toward the next tick.
	/// </summary>
	float timer;
		
	Color firstAmbColor, firstFogColor;
	Color secondAmbColor, secondFogColor;

	enum TypeTimeOfDay
	{
		Morning,
		Day,
		Evening,
		Night
	}

	/// <summary>
	/// One texture per cube face, assigned to either the ..Tex1 or the ..Tex2 properties of the
	/// skybox material.
	/// </summary>
	[System.Serializable]
	class SkyboxTextures
	{
		public Texture Front;
		public Texture Back;
		public Texture Left;
		public Texture Right;
		public Texture Up;
		public Texture Down;
	}

	public static GameTimeManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		if (isEnabledVisual)
		{
			StartCoroutine(CoroutineChangingAppearance());
		}

		// Clearing these after the coroutine starts is fine, because the coroutine waits until the
		// end of the frame before its first update.
		firstTime = null;
		secondTime = null;
	}
	
	// Update is called once per frame
	void Update()
	{
		// A tick fires on the first frame after the timer reaches speed. Any overshoot is dropped
		// when the timer resets to 0, so ticks run slightly longer than 2 seconds.
		if(timer < speed)
		{
			timer += Time.deltaTime;
		}
		else
		{
			timer = 0f;
			GameTime += TimeSpan.FromSeconds(step);
			// Each tick adds PlayerStats' AgilityForGameMinute to its Agility.
			PlayerStats.Instance.Agility += PlayerStats.Instance.AgilityForGameMinute;
			GameUIManager.Instance.ShowGameTime(GameTime);

			SetTorchAvailable ();
		}
	}

	void SetTorchAvailable()
	{
		var torchStart = new TimeSpan (HoursStartTorch, 0, 0);
		var torchEnd = new TimeSpan (HoursEndTorch, 0, 0);

		playerTorch.SetActive(TimeInInterval(GameTime.TimeOfDay, torchStart, torchEnd));
	}

	public void SetSkyboxAndColorByCurrentTimeOfDay()
	{
		// Checks run in order: the four full-phase spans first, then the four gaps, and the first
		// match wins. Bounds are inclusive, so a time at a shared edge goes to the earlier check.
		// With the default spans every time of day matches one of them.
		if (isEnabledVisual)
		{
			if(TimeInInterval(GameTime.TimeOfDay, morningMin, morningMax))
			{
				SetSkyboxTexture(morningSkybox, daySkybox, 0);
				BlendColors(TypeTimeOfDay.Morning, TypeTimeOfDay.Day, 0);
				return;
			}

			if(TimeInInterval(GameTime.TimeOfDay, dayMin, dayMax))
			{
				SetSkyboxTexture(daySkybox, eveningSkybox, 0);
				BlendColors(TypeTimeOfDay.Day, TypeTimeOfDay.Evening, 0);
				return;
			}

			if(TimeInInterval(GameTime.TimeOfDay, eveningMin, eveningMax))
			{
				SetSkyboxTexture(eveningSkybox, daySkybox, 0);
				BlendColors(TypeTimeOfDay.Evening, TypeTimeOfDay.Night, 0);
				return;
			}

			if(TimeInInterval(GameTime.TimeOfDay, nightMin, nightMax))
			{
				SetSkyboxTexture(nightSkybox, morningSkybox, 0);
				BlendColors(TypeTimeOfDay.Night, TypeTimeOfDay.Morning, 0);
				return;
			}

			// Gap from 04:00 to 05:00, where the blend rises from night to morning: at 04:30
			// GetBlend returns 0.5.
			if(TimeInInterval(GameTime.TimeOfDay, nightMax, morningMin))
			{
				SetSkyboxTexture(nightSkybox, morningSkybox, GetBlend(nightMax, morningMin));
				BlendColors(TypeTimeOfDay.Night, TypeTimeOfDay.Morning, GetBlend(nightMax, morningMin));
				return;
			}

			if(TimeInInterval(GameTime.TimeOfDay, morningMax, dayMin))
			{
				SetSkyboxTexture(morningSkybox, daySkybox, GetBlend(morningMax, dayMin));
				BlendColors(TypeTimeOfDay.Morning, TypeTimeOfDay.Day, GetBlend(morningMax, dayMin));
				return;
			}

			if(TimeInInterval(GameTime.TimeOfDay, dayMax, eveningMin))
			{
				SetSkyboxTexture(daySkybox, eveningSkybox, GetBlend(dayMax, eveningMin));
				BlendColors(TypeTimeOfDay.Day, TypeTimeOfDay.Evening, GetBlend(dayMax, eveningMin));
				return;
			}

			if(TimeInInterval(GameTime.TimeOfDay, eveningMax, nightMin))
			{
				SetSkyboxTexture(eveningSkybox, nightSkybox, GetBlend(eveningMax, nightMin));
				BlendColors(TypeTimeOfDay.Evening, TypeTimeOfDay.Night, GetBlend(eveningMax, nightMin));
				return;
			}
		}
	}

	/// <summary>
	/// Returns 1 minus the share of the span still remaining. For 06:00 to 08:00 at 07:30 the span
	/// is 120 minutes and 30 remain, which gives 0.75. The first branch is taken only for a span
	/// configured across midnight.
	/// </summary>
	float GetBlend(TimeSpan startTime, TimeSpan endTime)
	{
		TimeSpan distance = new TimeSpan();
		TimeSpan leftDistance = new TimeSpan();

		if(endTime < startTime)
		{
			distance = startTime - endTime;
			leftDistance = GameTime.TimeOfDay - endTime;
		}
		else
		{
			distance = endTime - startTime;
			leftDistance = endTime - GameTime.TimeOfDay;
		}

		return 1f - (float)(leftDistance.TotalMinutes / distance.TotalMinutes);
	}

	/// <summary>
	/// Both ends are inclusive. When second is earlier than first the interval wraps midnight, so
	/// 22:00 to 04:00 contains 23:00 and 03:00 but not 12:00.
	/// </summary>
	bool TimeInInterval(TimeSpan nowTime, TimeSpan first, TimeSpan second)
	{
		if (second < first)
		{
			return nowTime >= first || nowTime <= second;
		}

		return nowTime >= first && nowTime <= second;
	}

	void SetSkyboxTexture(SkyboxTextures first, SkyboxTextures second, float blend)
	{
		// A reference comparison with the last applied set skips the six texture assignments when
		// slot 1 keeps the same phase.
		if (firstTemp != first)
		{
			skyboxMat.SetTexture("_FrontTex1", first.Front);
			skyboxMat.SetTexture("_BackTex1", first.Back);
			skyboxMat.SetTexture("_LeftTex1", first.Left);
			skyboxMat.SetTexture("_RightTex1", first.Right);
			skyboxMat.SetTexture("_UpTex1", first.Up);
			skyboxMat.SetTexture("_DownTex1", first.Down);
			firstTemp = first;
		}

		
		if (secondTemp != second)
		{
			skyboxMat.SetTexture("_FrontTex2", second.Front);
			skyboxMat.SetTexture("_BackTex2", second.Back);
			skyboxMat.SetTexture("_LeftTex2", second.Left);
			skyboxMat.SetTexture("_RightTex2", second.Right);
			skyboxMat.SetTexture("_UpTex2", second.Up);
			skyboxMat.SetTexture("_DownTex2", second.Down);
			secondTemp = second;
		}

		// The blend is written on every call, because it changes while the textures stay the same.
		skyboxMat.SetFloat("_Blend", blend);
	}

	void BlendColors(TypeTimeOfDay first, TypeTimeOfDay second, float blend)
	{
		// firstTime and secondTime start as null, so the first call always loads colors for both
		// slots.
		if (!firstTime.HasValue)
		{
			SetFirstColorByDayTime(first);
			firstTime = first;
		}
		else if (firstTime.Value != first)
		{
			SetFirstColorByDayTime(first);
			firstTime = first;
		}
		
		if (!secondTime.HasValue)
		{
			SetSecondColorByDayTime(second);
			secondTime = second;
		}
		else if (secondTime.Value != second)
		{
			SetSecondColorByDayTime(second);
			secondTime = second;
		}

		var ambient = Color.Lerp (firstAmbColor, secondAmbColor, blend);

		// Every call starts a new repaint in LightmapBlender that spans several frames, tinting
		// the lightmaps with the same ambient color.
		LightmapBlender.Instance.PaintLightmapAsync(ambient);
		RenderSettings.ambientLight = ambient;
		RenderSettings.fogColor = Color.Lerp (firstFogColor, secondFogColor, blend);
	}

	IEnumerator CoroutineChangingAppearance()
	{
		// Defers the first visual update to the end of the first frame.
		yield return new WaitForEndOfFrame();

		while (true)
		{
			SetSkyboxAndColorByCurrentTimeOfDay ();
			// WaitForSeconds uses scaled time, so updates come every
			// intervalBetweenChangeAppearance seconds (15 by default) and pause while the time
			// scale is 0.
			yield return new WaitForSeconds (intervalBetweenChangeAppearance);
		}
	}

	/// <summary>
	/// Loads the slot-1 ambient and fog colors for a phase. SetSecondColorByDayTime does the same
	/// for slot 2.
	/// </summary>
	void SetFirstColorByDayTime(TypeTimeOfDay typeTime)
	{
		switch (typeTime)
		{
			case TypeTimeOfDay.Morning:
			{
				firstAmbColor = morningLightmap;
				firstFogColor = morningFog;
				break;
			}
			
			case TypeTimeOfDay.Day:
			{
				firstAmbColor = dayLightmap;
				firstFogColor = dayFog;
				break;
			}
			
			case TypeTimeOfDay.Evening:
			{
				firstAmbColor = eveningLightmap;
				firstFogColor = eveningFog;
				break;
			}
			
			case TypeTimeOfDay.Night:
			{
				firstAmbColor = nightLightmap;
				firstFogColor = nightFog;
				break;
			}
		}
	}

	void SetSecondColorByDayTime(TypeTimeOfDay typeTime)
	{
		switch (typeTime)
		{
			case TypeTimeOfDay.Morning:
			{
				secondAmbColor = morningLightmap;
				secondFogColor = morningFog;
				break;
			}
				
			case TypeTimeOfDay.Day:
			{
				secondAmbColor = dayLightmap;
				secondFogColor = dayFog;
				break;
			}
				
			case TypeTimeOfDay.Evening:
			{
				secondAmbColor = eveningLightmap;
				secondFogColor = eveningFog;
				break;
			}
				
			case TypeTimeOfDay.Night:
			{
				secondAmbColor = nightLightmap;
				secondFogColor = nightFog;
				break;
			}
		}
	}
}
