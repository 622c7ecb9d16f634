/*
 * Reports reachability from Unity's flag alone. The result is false only for NotReachable, and no
 * request is sent.
 */
using UnityEngine;

namespace Game.System {
	public class NetworkCheker {

		public NetworkCheker() {
		}
		
		public static bool CheckNetworkReachability() {
			if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable) {
				return false;
			}
			return true;
		}

	}

}
