/*
 * Returns a pooled particle effect to its PoolManager pool once the effect's duration has elapsed.
 * OnSpawned schedules a timed Despawn in the pool named by PoolName, and isSpawned records whether
 * the object is between spawn and despawn. PoolName is used as a key into PoolManager.Pools, so it
 * must be set, for example through SetPoolName, before the first spawn.
 */
using UnityEngine;

namespace Game.System {
    public class ParticleAutoDestroyForPoolObject : MonoBehaviour
    {
        public string PoolName;
        private bool isSpawned;

        /// <summary>
        ///  バグ対策必要だったら
        /// </summary>
        void Awake()
        {
            isSpawned = false;
        }

        /// <summary>
        /// バグ対策必要だったら
        /// </summary>
        void OnEnable()
        {
            // If the object is re-enabled while it is still flagged as spawned, it is sent back to
            // the pool at once instead of playing again.
            if (isSpawned)
            {
                PathologicalGames.PoolManager.Pools[PoolName].Despawn(base.transform);
            }
        }

        void OnSpawned()
        {
            isSpawned = true;

            // When no ParticleSystem exists anywhere in the hierarchy this is 0, so the despawn
            // below is scheduled with zero delay.
            float particleDuration = GetParticleDuration(this.transform);

            PathologicalGames.PoolManager.Pools[PoolName].Despawn(this.transform, particleDuration);
        }

        void OnDespawned()
        {
            isSpawned = false;
        }

        public void SetPoolName(string name)
        {
            this.PoolName = name;
        }

        private float GetParticleDuration(Transform t)
        {
            var p = t.GetComponent<ParticleSystem>();

            // The object's own ParticleSystem takes precedence over any on its children.
            if (p != null)
            {
                return p.duration;
            }
            else
            {
                // Children are searched in order, each with its own children, until one gives a
                // duration; 0 is returned when no ParticleSystem is found.
                foreach (Transform _t in t)
                {
                    var _p = _t.GetComponent<ParticleSystem>();
                    if (_p != null)
                    {
                        return _p.duration;
                    }
                    else
                    {
                        float duration = GetParticleDuration(_t);
                        if (duration > 0)
                        {
                            return duration;
                        }
                    }
                }
            }

            return 0;
        }
    }
}
