/*
 * Downloads asset bundles through Unity's WWW cache. Start fetches one bundle from a local server
 * and loads a named asset from it, while DownloadAll fetches bundles named 0001 to 1000 one after
 * another from another local port and logs each one's text. Both paths first wait until
 * Caching.ready is true. Both request cache version 1, so a bundle already cached under that
 * version is read from disk instead of downloaded.
 */
using UnityEngine;
using System.Collections;

public class assetLoadCache : MonoBehaviour
{
	public void Start()
	{
		Debug.Log("here");
		StartCoroutine(loadAfile("test", "ApyG0R5C.jpeg"));
	}
	public IEnumerator loadAfile(string assetName, string name)
	{
		// キャッシュ関連などを使用できるまで待つ
		while (!Caching.ready)
		{
			// Yielding null waits one frame between checks of Caching.ready.
			yield return null;
		}

		// The download coroutine is started without being yielded, so loadAfile returns at once
		// while the download runs on as its own coroutine.
		StartCoroutine(DownloadCoroutine(assetName, name));
	}

	/// <summary>
	/// アセットバンドルを削除し再度ダウンロードさせたい場合
	/// </summary>
	public void CleanCache()
	{
		Caching.CleanCache();
		Debug.LogWarning("cache cleaned!");
	}

	/// <summary>
	/// 1～1000を徐々にダウンロード
	/// </summary>
	public void DownloadAll()
	{
		StartCoroutine(DownloadAllCoroutine());
	}

	/// <summary>
	/// 1～1000を徐々にダウンロードするコルーチン。1000個あるんです
	/// </summary>
	/// <returns>The downloda all coroutine.</returns>
	IEnumerator DownloadAllCoroutine()
	{
		// キャッシュ関連などを使用できるまで待つ
		while (!Caching.ready)
		{
			yield return null;
		}

		// i runs from 1 to 1000 inclusive, and each download is yielded, so only one runs at a
		// time.
		for (int i = 1; i < 1001; i++)
		{
			// The format pads to four digits, so 7 becomes 0007 and 1000 stays 1000.
			string name = string.Format("{0:0000}", i);
			yield return StartCoroutine(DownloadCoroutine(name));
		}
	}

	/// <summary>
	/// 指定したアセットバンドル名を取ってくるコルーチン
	/// </summary>
	/// <returns>The download coroutine.</returns>
	IEnumerator DownloadCoroutine(string name)
	{
		string url = "http://localhost:8000/" + name;
		Debug.Log("Download Start : " + url);

		// 色々なキャッシュ廻りのチェックは LoadFromCacheOrDownload の中でやってくれているので、
		// ここでは特に必要なし。何かあればエラーが出ます。

		using (WWW www = WWW.LoadFromCacheOrDownload(url, 1))
		{
			// 進捗管理が必要ならヘッダで wwww.progress を見てください。
			yield return www;

			// Ending on an error inside the using block still disposes the WWW, because leaving an
			// iterator runs its finally blocks.
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log(www.error);
				yield break;
			}

			// キャッシュからとってきたかどうかはわからない。そんな区別いらないし
			Debug.LogWarning("Download Done : " + url);

			AssetBundle assetBundle = www.assetBundle;
			// 適当なアセットを作ってます
			var asset = assetBundle.LoadAsset(name) as TextAsset;

			// ロードはしていないので、ちゃんとファイルがあることが確認できます
			Debug.Log("inner text : " + asset.text);

			// Unload(true) also destroys assets loaded from the bundle, so the asset is only used
			// before this line.
			assetBundle.Unload(true);
		}
	}


	/// <summary>
	/// This is the overload used by Start: assetName picks the bundle's URL and name picks the
	/// asset inside that bundle.
	/// </summary>
	IEnumerator DownloadCoroutine(string assetName, string name)
	{
		string url = "http://localhost:7888/" + assetName;
		Debug.Log("Download Start : " + url);

		// 色々なキャッシュ廻りのチェックは LoadFromCacheOrDownload の中でやってくれているので、
		// ここでは特に必要なし。何かあればエラーが出ます。

		using (WWW www = WWW.LoadFromCacheOrDownload(url, 1))
		{
			// 進捗管理が必要ならヘッダで wwww.progress を見てください。
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log(www.error);
				yield break;
			}

			// キャッシュからとってきたかどうかはわからない。そんな区別いらないし
			Debug.LogWarning("Download Done : " + url);

			AssetBundle assetBundle = www.assetBundle;
			// 適当なアセットを作ってます
			// "ApyG0R5C.jpeg" は画像で TextAsset ではないので、型を問わず読む
			var asset = assetBundle.LoadAsset(name);

			// ロードはしていないので、ちゃんとファイルがあることが確認できます
			Debug.Log("inner text : " + asset);

			// Because the asset was logged above, it is still valid at that point even though
			// Unload(true) destroys it here.
			assetBundle.Unload(true);
		}
	}
}
