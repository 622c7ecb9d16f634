/*
 * At Start, gives the pool's name to every despawned instance in the assigned SpawnPool that
 * carries ParticleAutoDestroyForPoolObject. This lets those effects despawn themselves into the
 * right pool.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

namespace Game.System
{
    /// <summary>
    /// パーティクル終了後プールマネージャーへデスポーンします
    /// </summary>
    public class SpawnPoolRewriteAutoPoolDestroyer : MonoBehaviour
    {

        public SpawnPool pool;

        void Start()
        {
            // The keys are copied into a list, so the loop runs over a fixed snapshot of the
            // prefab pools.
            var keys = new List<string>(pool.prefabPools.Keys);
            foreach (string key in keys)
            {
                var prefabPool = pool.prefabPools[key];
                
                // Only instances in the despawned list at this moment are updated; spawned
                // instances are not visited.
                for (int i = 0; i < prefabPool._despawned.Count; i++)
                {
                    var dPS = prefabPool._despawned[i].GetComponent<ParticleAutoDestroyForPoolObject>();
                    if(dPS)
                    {
                        dPS.SetPoolName(pool.poolName);
                    }
                }
            }
        }
    }
}
