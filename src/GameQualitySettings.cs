/*
 * A serializable set of per-feature quality levels with defaults, all on the shared Quality scale.
 */
using System;

[Serializable]
public class GameQualitySettings
{
	public enum Quality
	{
		None,
		SuperLow,
		Low,
		Medium,
		High,
		Epic,
		Devine,
		/// <summary>
		/// Count comes after the last level, so its value equals the number of levels before it.
		/// </summary>
		Count
	}

	public Quality SSAO;

	public Quality particles = Quality.High;

	public Quality terrain = Quality.High;

	public Quality character = Quality.Epic;

	public Quality sunShadows = Quality.Epic;

	public Quality lightShadows = Quality.Low;

	public Quality water = Quality.Epic;

	public Quality grass = Quality.Medium;

	public Quality drawDistance = Quality.Epic;

	public Quality bloom = Quality.High;

	public Quality lensFlare = Quality.Low;

	public Quality dynamicLight = Quality.High;

	public Quality texture = Quality.High;
}
