// Stand-in of Path-o-logical Games' PoolManager for running the game outside Unity: named pools of
// reusable instances. Spawn activates a despawned instance or makes a new one under the pool and sends
// it OnSpawned; Despawn sends OnDespawned and deactivates it. A name with no prefab pool gets a blank
// GameObject of that name as its prefab (missing art is a blank placeholder).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				if (!pools.TryGetValue(poolName, out pool) || pool == null)
				{
					throw new KeyNotFoundException("No SpawnPool named \"" + poolName + "\" is registered in PoolManager.Pools");
				}
				return pool;
			}
		}

		/// <summary>
		/// The latest pool of a name wins, so a reloaded scene replaces its old pools.
		/// </summary>
		internal void Add(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		public bool Remove(SpawnPool spawnPool)
		{
			foreach (KeyValuePair<string, SpawnPool> pair in pools)
			{
				if (ReferenceEquals(pair.Value, spawnPool))
				{
					return pools.Remove(pair.Key);
				}
			}
			return false;
		}
	}

	public class PrefabsDict
	{
		private readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

		public bool ContainsKey(string prefabName)
		{
			return prefabs.ContainsKey(prefabName);
		}

		internal void Add(string prefabName, Transform prefab)
		{
			prefabs[prefabName] = prefab;
		}
	}

	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		public bool preloadTime = false;
		public bool limitInstances = false;
		public int limitAmount = 100;
		public bool limitFIFO = false;
		public bool cullDespawned = false;
		public bool _logMessages = false;
		public List<Transform> _despawned = new List<Transform>();
		internal readonly List<Transform> spawned = new List<Transform>();
		internal SpawnPool spawnPool;
		private int made;

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		/// <summary>
		/// The same settings, with no instances.
		/// </summary>
		internal PrefabPool Settings()
		{
			return new PrefabPool(prefab)
			{
				preloadAmount = preloadAmount,
				preloadTime = preloadTime,
				limitInstances = limitInstances,
				limitAmount = limitAmount,
				limitFIFO = limitFIFO,
				cullDespawned = cullDespawned,
				_logMessages = _logMessages,
			};
		}

		internal string Name
		{
			get { return prefab.name; }
		}

		internal void Preload()
		{
			while (_despawned.Count + spawned.Count < preloadAmount && !AtLimit())
			{
				Transform inst = Make(Vector3.zero, Quaternion.identity);
				inst.gameObject.SetActive(false);
				_despawned.Add(inst);
			}
		}

		/// <summary>
		/// An instance taken out of the pool, not yet active; null when at the limit without FIFO.
		/// </summary>
		internal Transform Take(Vector3 pos, Quaternion rot)
		{
			spawned.RemoveAll(t => t == null);
			_despawned.RemoveAll(t => t == null);
			if (_despawned.Count == 0 && AtLimit())
			{
				if (!limitFIFO || spawned.Count == 0)
				{
					Log("limit of " + limitAmount + " reached, nothing spawned");
					return null;
				}
				Log("limit of " + limitAmount + " reached, recycling the oldest");
				spawnPool.Despawn(spawned[0]);
			}
			Transform inst;
			if (_despawned.Count > 0)
			{
				inst = _despawned[0];
				_despawned.RemoveAt(0);
				inst.position = pos;
				inst.rotation = rot;
			}
			else
			{
				inst = Make(pos, rot);
			}
			spawned.Add(inst);
			Log("spawning " + inst.name);
			return inst;
		}

		internal bool Release(Transform inst)
		{
			if (!spawned.Remove(inst))
			{
				return false;
			}
			_despawned.Add(inst);
			Log("despawning " + inst.name);
			return true;
		}

		private bool AtLimit()
		{
			return limitInstances && _despawned.Count + spawned.Count >= limitAmount;
		}

		private Transform Make(Vector3 pos, Quaternion rot)
		{
			GameObject go = Object.Instantiate(prefab.gameObject, pos, rot);
			made++;
			go.name = go.name + made.ToString("000");
			go.transform.SetParent(spawnPool.transform);
			return go.transform;
		}

		private void Log(string message)
		{
			if (_logMessages)
			{
				Debug.Log("SpawnPool " + spawnPool.poolName + " (" + Name + "): " + message);
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		/// <summary>
		/// The name in PoolManager.Pools; the GameObject's name when left empty.
		/// </summary>
		public string poolName = "";

		/// <summary>
		/// Prefab pools made when the pool wakes (settings only; each pool makes its own instances).
		/// </summary>
		public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

		public Dictionary<string, PrefabPool> prefabPools { get; private set; }

		public PrefabsDict prefabs { get; private set; }

		private void Awake()
		{
			prefabPools = new Dictionary<string, PrefabPool>();
			prefabs = new PrefabsDict();
			if (string.IsNullOrEmpty(poolName))
			{
				poolName = gameObject.name;
			}
			PoolManager.Pools.Add(this);
			foreach (PrefabPool options in _perPrefabPoolOptions)
			{
				CreatePrefabPool(options.Settings());
			}
		}

		private void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (prefabPools.ContainsKey(prefabPool.Name))
			{
				Debug.LogWarning("SpawnPool " + poolName + ": a prefab pool for " + prefabPool.Name + " already exists");
				return;
			}
			prefabPool.spawnPool = this;
			prefabPools.Add(prefabPool.Name, prefabPool);
			prefabs.Add(prefabPool.Name, prefabPool.prefab);
			prefabPool.Preload();
		}

		public Transform Spawn(string prefabName)
		{
			return Spawn(prefabName, Vector3.zero, Quaternion.identity);
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
		{
			PrefabPool prefabPool;
			if (!prefabPools.TryGetValue(prefabName, out prefabPool))
			{
				// No art for this name: a blank, inactive template kept under the pool.
				var blank = new GameObject(prefabName);
				blank.SetActive(false);
				blank.transform.SetParent(transform);
				prefabPool = new PrefabPool(blank.transform) { preloadAmount = 0 };
				CreatePrefabPool(prefabPool);
			}
			Transform inst = prefabPool.Take(pos, rot);
			if (inst == null)
			{
				return null;
			}
			inst.gameObject.SetActive(true);
			Send(inst, "OnSpawned");
			return inst;
		}

		public void Despawn(Transform instance)
		{
			foreach (PrefabPool prefabPool in prefabPools.Values)
			{
				if (prefabPool.Release(instance))
				{
					Send(instance, "OnDespawned");
					instance.SetParent(transform);
					instance.gameObject.SetActive(false);
					return;
				}
			}
			Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " is not spawned from this pool");
		}

		public void Despawn(Transform instance, float seconds)
		{
			StartCoroutine(DespawnAfter(instance, seconds));
		}

		public void DespawnAll()
		{
			foreach (PrefabPool prefabPool in prefabPools.Values)
			{
				foreach (Transform instance in prefabPool.spawned.ToArray())
				{
					Despawn(instance);
				}
			}
		}

		/// <summary>
		/// At least a frame later; dropped when the instance was deactivated meanwhile.
		/// </summary>
		private IEnumerator DespawnAfter(Transform instance, float seconds)
		{
			GameObject go = instance.gameObject;
			do
			{
				yield return null;
				if (go == null || !go.activeInHierarchy)
				{
					yield break;
				}
				seconds -= Time.deltaTime;
			}
			while (seconds > 0f);
			Despawn(instance);
		}

		/// <summary>
		/// Unity's BroadcastMessage without receiver: calls a parameterless method of that name on
		/// every script of the instance and its active children.
		/// </summary>
		private static void Send(Transform instance, string message)
		{
			foreach (MonoBehaviour script in instance.GetComponentsInChildren<MonoBehaviour>())
			{
				for (System.Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
					if (method != null)
					{
						try
						{
							method.Invoke(script, null);
						}
						catch (TargetInvocationException e)
						{
							Debug.LogError(e.InnerException);
						}
						break;
					}
				}
			}
		}
	}
}
