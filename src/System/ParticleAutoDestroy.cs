/*
 * Destroys its GameObject once the attached ParticleSystem's duration has passed after Start.
 */
using UnityEngine;

namespace Game.System {
	public class ParticleAutoDestroy : MonoBehaviour {
		
		public ParticleAutoDestroy()
		{
		}
		
		void Start () {
			ParticleSystem ps = GetComponent<ParticleSystem>();
			Destroy(gameObject, ps.duration);
		}
	}

}
