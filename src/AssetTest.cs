/*
 * Loads a texture from an asset bundle, shows it in a UI Image and logs the average download
 * progress each frame. Start sets the base URL and initializes the bundle manager, but only on the
 * first instance. It then starts the image load. The loaders set loadingStart, which turns on
 * Update's progress logging.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using AssetBundles;

public class AssetTest : MonoBehaviour {
	[SerializeField]
	private Image image;
	private bool loadingStart = false;
	/// <summary>
	/// Static, so initialization and the test load run only for the first instance; later instances
	/// skip both.
	/// </summary>
	private static bool flag = false;
	IEnumerator Start () {
		AssetBundleManager.BaseDownloadingURL = "http://アセットバンドルのベースとなるURL/";
		if (!flag) {
			flag = true;
			var request = AssetBundleManager.Initialize ();
			if (request != null) {
				yield return StartCoroutine (request);
			} else {
				Debug.LogWarning("AssetBundleManager initialize failed.");
				yield break;
			}
			testLoad ();
		}
	}
	private void testLoad () {
		StartCoroutine (LoadImageFromAssetBundles ("test", "ApyG0R5C.jpeg"));
	} 
	void Update () {
		if (!loadingStart)
			return;
		// Averages the progress of active downloads, e.g. 0.5 and 1.0 log 0.75. It is skipped when
		// there are none, which avoids dividing by zero.
		if (AssetBundleManager.m_DownloadingWWWs.Values.Count > 0) {
			float progressSum = 0;
			foreach (var item in AssetBundleManager.m_DownloadingWWWs.Values) {
				progressSum += item.progress;
			}
			print ("Loading : " + (progressSum / (float)AssetBundleManager.m_DownloadingWWWs.Values.Count));
		}
	}

	IEnumerator LoadImageFromAssetBundles(string assetBundleName, string assetName)
	{
		var request = AssetBundleManager.LoadAssetAsync (assetBundleName, assetName, typeof(Texture2D));
		if (null == request)
		{
			Debug.LogWarning("There is no asset with name \"" + assetName + "\" in " + assetBundleName + ".");
			yield break;
		}
		loadingStart = true;
		yield return StartCoroutine (request);
		Texture2D texture = request.GetAsset<Texture2D> ();
		// A pivot of Vector2.zero puts the sprite's origin at its bottom-left corner.
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		if (sprite != null) {
			image.sprite = sprite;
			image.SetNativeSize ();
		}
		AssetBundleManager.UnloadAssetBundle (assetBundleName);
	}

	IEnumerator LoadImageFromSceneBundles(string assetBundleName, string sceneName)
	{
		var request = AssetBundleManager.LoadLevelAsync (assetBundleName, sceneName, false);
		if (null == request)
		{
			Debug.LogWarning("There is no asset with name \"" + sceneName + "\" in " + assetBundleName + ".");
			yield break;
		}
		// Like the image loader, this lets Update report progress while the scene bundle
		// downloads.
		loadingStart = true;
		yield return StartCoroutine (request);
	}
}
