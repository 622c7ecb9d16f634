/*
 * Initializes Unity Ads in test mode at start, then tries every frame to show one rewarded video
 * and logs how it ended.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class TestAds : MonoBehaviour
{

	public void Start()
	{
		if (Advertisement.isSupported)
		{
			//広告プラグインを初期化する。
			Advertisement.Initialize("ADS_GAME_ID_PLACEHOLDER", true);
			Debug.Log("Ads initialized.");
		}
		else
		{
			Debug.Log("Ads not supported.");
		}
	}

	public void Update()
	{
		// Because this runs every frame, "Ads not ready." is logged on each frame the video is not
		// ready, and on every frame after it has been shown.
		ShowRewardedAd();
	}
	/// <summary>
	/// The field is static, so the one-ad limit holds across all instances and scene loads. It is
	/// set to 1 right after Show is called.
	/// </summary>
	private static int shownFlag = 0;
	//広告を表示する処理を呼ぶ。
	public void ShowRewardedAd()
	{
		if (!Advertisement.isInitialized) { Debug.Log("Ads init error."); }
		//広告が読み込まれていれば動画広告を表示する。
		if (Advertisement.IsReady("rewardedVideo") && shownFlag == 0)
		{
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
			shownFlag = 1;
		}
		else
		{
			Debug.Log("Ads not ready.");
		}
	}

	/// <summary>
	/// Only the three ShowResult cases are handled, and each one only writes a log entry.
	/// </summary>
	void HandleShowResult(ShowResult result)
	{
		//引数の広告表示の結果(ShowResult result)により遷移を変更する。
		switch (result)
		{
			//広告動画の再生が完了した時の処理。
			case ShowResult.Finished:
				Debug.Log("The ad was successfully shown.");
				break;

			//広告動画の再生がスキップされた時の処理。
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;

			//広告動画の再生が失敗した時の処理。
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}

}
