/*
 * Helpers that search the whole scene rather than one object. FindComponent and FindComponents
 * scan every active GameObject returned by FindObjectsOfType, and HasComponent and
 * HasComponentAndEnabled are built on FindComponent. GetRootTransform climbs parent links to the
 * top of a hierarchy.
 */
using UnityEngine;

namespace Game.System.Utility
{
	public static class GameObjectExtensions
	{

		/// <summary>
		/// self is never read. The result is whether the first component of type T found in the
		/// scene is enabled, and false when none exists.
		/// </summary>
		public static bool HasComponentAndEnabled<T>(this GameObject self) where T : Behaviour
		{
			// 商品トップでコンポーネントが有効化されているか
			T component = FindComponent<T>();
			bool isEnabled;

			if (component != null)
			{
				isEnabled = component.enabled;
			}
			else
			{
				isEnabled = false;
			}
			return isEnabled;
		}

		public static bool HasComponent<T>() where T : UnityEngine.Component
		{
			// 商品トップでコンポーネントが有効化されているか
			T component = FindComponent<T>();
			return component != null;
		}

		public static T FindComponent<T>() where T : UnityEngine.Component
		{
			GameObject[] goes = Object.FindObjectsOfType<GameObject>();
			foreach (var go in goes)
			{
				T c = go.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Takes at most one component per GameObject, the one GetComponent returns.
		/// </summary>
		public static T[] FindComponents<T>() where T : UnityEngine.Component
		{
			global::System.Collections.Generic.List<T> cs = new global::System.Collections.Generic.List<T>();
			GameObject[] goes = Object.FindObjectsOfType<GameObject>();
			foreach (var go in goes)
			{
				T c = go.GetComponent<T>();
				if (c != null)
				{
					cs.Add(c);
				}
			}
			return cs.ToArray();
		}

		/// <summary>
		/// Stops at the first Transform with no parent, so a root Transform returns itself.
		/// </summary>
		public static Transform GetRootTransform(this Transform self)
		{
			Transform parent = self;
			while (true)
			{
				Transform nextParent = parent.parent;
				if (nextParent == null)
				{
					break;
				}
				parent = nextParent;
			}
			return parent;
		}
	}
}
