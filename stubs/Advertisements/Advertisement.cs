// Stand-in of the Unity Ads SDK (2.x) for running the game outside Unity. No ad is fetched: after
// Initialize the placements are ready a few frames later; Show prints the placement, plays for
// AdLength seconds of game time and then reports Finished (Failed when no ad was ready).
using System;
using StandIn;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		private const int FramesToReady = 3;
		private const float AdLength = 5f;
		private static bool ready;

		static Advertisement()
		{
			isSupported = true;
		}

		/// <summary>
		/// Whether the platform shows ads; a test may turn it off.
		/// </summary>
		public static bool isSupported { get; set; }

		public static bool isInitialized { get; private set; }

		/// <summary>
		/// Initialization itself is at once, as the SDK reports it; the ads load over a few frames.
		/// </summary>
		public static void Initialize(string gameId, bool testMode)
		{
			if (!isSupported)
			{
				return;
			}
			isInitialized = true;
			if (!ready)
			{
				AfterFrames(FramesToReady, () => ready = true);
			}
		}

		public static bool IsReady(string placementId)
		{
			return isSupported && isInitialized && ready;
		}

		/// <summary>
		/// The result always comes on a later frame, never inside Show.
		/// </summary>
		public static void Show(string placementId, ShowOptions showOptions)
		{
			Action<ShowResult> callback = showOptions == null ? null : showOptions.resultCallback;
			if (!IsReady(placementId))
			{
				AfterFrames(1, () => callback?.Invoke(ShowResult.Failed));
				return;
			}
			Debug.Log("[ads] show " + placementId);
			float end = Time.time + AdLength;
			Action wait = null;
			wait = () =>
			{
				if (Time.time < end)
				{
					Engine.Post(wait);
				}
				else
				{
					callback?.Invoke(ShowResult.Finished);
				}
			};
			Engine.Post(wait);
		}

		private static void AfterFrames(int frames, Action action)
		{
			Engine.Post(() =>
			{
				if (frames <= 1)
				{
					action();
				}
				else
				{
					AfterFrames(frames - 1, action);
				}
			});
		}
	}
}
