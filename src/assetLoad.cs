/*
 * Sets up AssetBundleManager with a base download URL and disk cache limits, waits for its
 * manifest to load, then loads one texture from a bundle into a UI Image as a sprite. While
 * downloads are in flight, Update prints their average progress. The loadingStart flag is raised
 * only once a load request exists, and it gates that printout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AssetBundles;

public class assetLoad : MonoBehaviour
{

	[SerializeField]
	Image image;

	bool loadingStart;

	IEnumerator Start()
	{
		// アセットバンドルのベースとなるURLを設定する
		AssetBundleManager.BaseDownloadingURL = "http://アセットバンドルのベースとなるURL/"; // iOSビルドするプロジェクトフォルダの場合(".../yourprojectName/Assets/AssetBundles/iOS/")で指定

		// 524288000 bytes is 500 × 1024 × 1024, the 500 MB named in the note.
		Caching.maximumAvailableDiskSpace = 524288000; // 500MBのキャッシュ作成を確保する。
		// 12960000 seconds is 150 × 86400, the 150 days named in the note.
		Caching.expirationDelay = 12960000; //150日間期限を有効にする

		var request = AssetBundleManager.Initialize();//アセットバンドル のマニフェスト読込
		if (request == null)
		{
			Debug.LogWarning("AssetBundleManager initialize failed.");
			yield break;
		}
		// The asset load below is started only after the manifest request finishes. If Initialize
		// returns null, the coroutine stops above and nothing is loaded.
		yield return StartCoroutine(request);//終了待ち


		testLoad("test", "ApyG0R5C.jpeg");
	}

	void Update()
	{
		if (loadingStart && AssetBundleManager.m_DownloadingWWWs.Values.Count > 0)
		{
			float totlProgress = 0;
			foreach (var www1 in AssetBundleManager.m_DownloadingWWWs.Values)
			{
				totlProgress += www1.progress;
			}
			// The printed value is the mean of each download's progress from 0 to 1; for example,
			// two downloads at 0.2 and 0.6 print 0.4. The Count check above keeps the division
			// from running on zero downloads.
			print("Loading : " + totlProgress / AssetBundleManager.m_DownloadingWWWs.Values.Count);
		}

	}
	void testLoad(string assetName, string name)
	{
		AssetBundleManager.ActiveVariants = new string[] { "" };
		StartCoroutine(LoadImageFromAssetBundles(assetName, name));

	}
	IEnumerator LoadImageFromAssetBundles(string assetBundleName, string assetName)
	{
		// A null request means the load could not be started, so the coroutine logs a warning and
		// stops before loadingStart is set.
		var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Texture2D));
		if (request == null)
		{
			Debug.LogWarning("There is no asset with name \"" + assetName + "\" in " + assetBundleName + ".");
			yield break;
		}
		loadingStart = true;
		yield return StartCoroutine(request); // 終了待ち
		Texture2D texture = request.GetAsset<Texture2D>();
		// The sprite covers the whole texture with its pivot at Vector2.zero, the bottom-left
		// corner. SetNativeSize then sizes the Image to the sprite's pixel size.
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		image.sprite = sprite;
		image.SetNativeSize();
		// The bundle is released only after the texture has been read and assigned to the Image.
		AssetBundleManager.UnloadAssetBundle(assetBundleName);
	}

	IEnumerator LoadImageFromSceneBundles(string assetBundleName, string sceneName)
	{
		//シーンは着地地点が作れないので取り込めない・・・
		var request = AssetBundleManager.LoadLevelAsync(assetBundleName, sceneName, false);
		if (request == null)
		{
			Debug.LogWarning("There is no asset with name \"" + sceneName + "\" in " + assetBundleName + ".");
			yield break;
		}
		loadingStart = true;
		yield return StartCoroutine(request); // 終了待ち
	}

	/// <summary>
	/// アセットバンドルを削除し再度ダウンロードさせたい場合
	/// </summary>
	public void CleanCache()
	{
		Caching.CleanCache();
		Debug.LogWarning("cache cleaned!");
	}
}
