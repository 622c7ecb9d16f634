// Stand-in of the gree unity-webview plugin for running the game outside Unity. Nothing is loaded or
// drawn: LoadURL prints the address and reports it loaded on the next frame.
using System;
using StandIn;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> onLoaded;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		onLoaded = ld;
	}

	public void LoadURL(string url)
	{
		Debug.Log("[webview] " + url);
		Engine.Post(() =>
		{
			if (this != null && onLoaded != null)
			{
				onLoaded(url);
			}
		});
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void SetVisibility(bool visibility)
	{
	}
}
