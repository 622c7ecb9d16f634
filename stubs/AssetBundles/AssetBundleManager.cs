// Stand-in of Unity's AssetBundleManager sample scripts for running the game outside Unity. There is
// no bundle server: every operation logs a warning and is done at once, with no asset. No network
// address is reached.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return false;
		}

		public void Reset()
		{
		}
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return null;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
	{
	}

	public static class AssetBundleManager
	{
		public static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();

		public static string BaseDownloadingURL { get; set; }

		public static string[] ActiveVariants { get; set; }

		public static AssetBundleLoadManifestOperation Initialize()
		{
			Debug.LogWarning("AssetBundleManager: no bundle server, manifest not loaded from " + BaseDownloadingURL);
			return new AssetBundleLoadManifestOperation();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			Debug.LogWarning("AssetBundleManager: no bundle server, " + assetName + " in " + assetBundleName + " not loaded");
			return new AssetBundleLoadAssetOperation();
		}

		public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
		{
			Debug.LogWarning("AssetBundleManager: no bundle server, scene " + levelName + " in " + assetBundleName + " not loaded");
			return new AssetBundleLoadOperation();
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
		}
	}
}
