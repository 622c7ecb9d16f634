/*
 * Each member hands its call or property read straight to the same-named member of
 * Game.Application.Main and returns that result unchanged. None of them keeps state, so
 * SceneControl.arg is read anew on every access and is never cached here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.System;

// "using Main;" で参照するマネージャーの窓口（Game.Application.Main へ転送する）
namespace Main
{
	public static class FadeManager
	{
		public static void FadeOut(float interval)
		{
			Game.Application.Main.FadeManager.FadeOut(interval);
		}

		public static void FadeIn(float interval)
		{
			Game.Application.Main.FadeManager.FadeIn(interval);
		}

		public static bool IsFadeing()
		{
			return Game.Application.Main.FadeManager.IsFadeing();
		}
	}

	public static class SceneControl
	{
		public static SceneControlArg arg
		{
			get { return Game.Application.Main.SceneControl.arg; }
		}

		public static AsyncOperation loadScene(string scene_name, LoadSceneMode mode)
		{
			return Game.Application.Main.SceneControl.loadScene(scene_name, mode);
		}
	}

	public static class LoadManager
	{
		public static T Load<T>(string path) where T : Object
		{
			return Game.Application.Main.LoadManager.Load<T>(path);
		}
	}
}
