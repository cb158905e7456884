/*
 * Keeps the player's last six delays before pressing next level, in seconds, and saves them in
 * PlayerPrefs so they survive restarts. The predicted delay is their mean, and the window counts
 * as ready once it is full.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ads
{
	public class PlayerPressPredictor
	{
		private static PlayerPressPredictor instance = null;
		public static PlayerPressPredictor Instance => instance ?? (instance = new PlayerPressPredictor());

		private const int MaxListSize = 6;

		private List<float> lastPressDelays;

		private PlayerPressPredictor()
		{
			lastPressDelays = PlayerPrefsX.GetFloatArray("lastPressDelays").ToList();
		}

		public void OnPressedNextLevel(long msElapsed)
		{
			var secondsElapsed = msElapsed / 1000.0f;
			lastPressDelays.Add(secondsElapsed);

			if (lastPressDelays.Count > MaxListSize)
				lastPressDelays.RemoveAt(0);
			
			PlayerPrefsX.SetFloatArray("lastPressDelays", lastPressDelays.ToArray());
			PlayerPrefs.Save();
		}

		public float GetPredictedDelay()
		{
			// Enumerable.Average throws on an empty list, so callers should check IsReady first.
			return lastPressDelays.Average();
		}

		public bool IsReady()
		{
			return lastPressDelays.Count == MaxListSize;
		}
	}
}
