/*
 * Base for components reached through a static Instance, found with FindObjectOfType on first use
 * and then cached. When no such object exists it logs a warning, returns null and searches again
 * on the next access.
 */
using UnityEngine;

namespace Game.System {
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

		private static T instance;

		public static T Instance {
			get {
				// instance が null だったらここで探します
				if(instance == null) {
					instance = (T)FindObjectOfType(typeof(T));

					if(instance == null) {
						Debug.LogWarning(typeof(T) + " is nothing");
					}
				}
				
				return instance;
			}
		}
	}
}
