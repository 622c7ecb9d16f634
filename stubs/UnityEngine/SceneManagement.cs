// Stand-in of the Unity engine for running the game outside Unity: SceneManager over the scene
// table that the start program registers (Engine.RegisterScene).
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single, Additive
	}

	public struct Scene
	{
		internal SceneData data;

		internal Scene(SceneData data)
		{
			this.data = data;
		}

		public string name { get { return data == null ? null : data.name; } }

		/// <summary>True once the scene has finished loading (and until it is unloaded).</summary>
		public bool IsValid()
		{
			return data != null && data.loaded;
		}

		public GameObject[] GetRootGameObjects()
		{
			return data == null || !data.loaded ? new GameObject[0] : Engine.Roots(data).ToArray();
		}
	}

	public static class SceneManager
	{
		/// <summary>Builds the scene now; it is activated in a later frame once progress is 0.9 and activation is allowed.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.LoadAsync(sceneName, mode);
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.ActiveScene);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(Engine.scenes.FirstOrDefault(s => s.name == name));
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid())
				return false;
			Engine.SetActive(scene.data);
			return true;
		}

		/// <summary>Destroys the scene's objects at once; refuses (false, warning) a scene not loaded or the last loaded one.</summary>
		public static bool UnloadScene(string sceneName)
		{
			SceneData scene = Engine.scenes.FirstOrDefault(s => s.name == sceneName && s.loaded);
			if (scene == null)
			{
				Debug.LogWarning("Scene '" + sceneName + "' is not loaded and cannot be unloaded.");
				return false;
			}
			if (Engine.scenes.Count(s => s.loaded) <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene " + sceneName + " is not supported.");
				return false;
			}
			Engine.Unload(scene, true);
			return true;
		}
	}
}
