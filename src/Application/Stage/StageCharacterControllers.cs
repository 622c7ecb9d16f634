/*
 * Creates and removes the characters that stand on the stage, and the small objects they use to
 * attack. StageMainCharacterController makes one character for each party slot that has a leader
 * and places it in a row by slot number. It also stores the leader's GameObject in the unit object
 * cache under the unit's UID. StageSubCharacterController makes the support characters in two side
 * columns, keeps locked ones inactive, and pops one up when an Unlock support status event
 * arrives. Both controllers load prefabs through StageCharacterFactory, whose DestroyAll also
 * empties their dictionary. BulletControl flies a pooled bullet for a fixed time and then returns
 * it to its pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Application.Common;
using Game.Application.Event;
using Game.Application.Utility;

namespace Game.Application
{
	/// <summary>
	/// パーティリーダー（メインキャラクター）の生成と攻撃
	/// </summary>
	public class StageMainCharacterController : MonoBehaviour
	{
		/// <summary>
		/// Keyed by party slot number; a slot without a leader gets no entry, so lookups for it
		/// miss.
		/// </summary>
		private readonly Dictionary<int, Character> characters = new Dictionary<int, Character>();

		public void CreateCharacters()
		{
			foreach (PartyData party in Main.Registry.Deck.Data.Alliance)
			{
				if (party.LeaderID == Constants.EMPTY_UNIT_UID)
				{
					continue;
				}
				UnitData unit = Main.Registry.UnitData.GetUnitData(party.LeaderID);
				// x = (SlotNo - 2) * 1.2 centres slot 2 at x = 0, so slot 0 sits at -2.4 and slot
				// 4 at 2.4, all at y = -2.
				GameObject go = StageCharacterFactory.Create(unit.ID, this.transform, new Vector3((party.SlotNo - 2) * 1.2f, -2f, 0f));
				Character character = go.GetComponent<Character>();
				character.Initialize(unit.ID, party.SlotNo, Character.Mode.Main);
				characters[party.SlotNo] = character;
				// SkillEffectManager.StartSkillEffect reads this cache entry to place skill
				// effects at the leader's position.
				Main.Registry.Cache.UnitObjectCache[unit.UID] = go;
			}
		}

		public void DestroyCharacters()
		{
			// Leaves the dictionary empty, so CreateCharacters can rebuild from scratch.
			StageCharacterFactory.DestroyAll(characters);
		}

		public void PlayAttackAnimation()
		{
			foreach (Character character in characters.Values)
			{
				character.NotifyAttack();
			}
		}

		/// <summary>
		/// Returns null for a slot that has no leader.
		/// </summary>
		public Character GetCharacterScript(int slotNo)
		{
			Character character;
			return characters.TryGetValue(slotNo, out character) ? character : null;
		}
	}

	/// <summary>
	/// サポートキャラクターの生成、解禁（SupportStatusArgs.Unlock）、リセット
	/// Locked slots are made hidden; an unlocked one appears and attacks on its own timer.
	/// </summary>
	public class StageSubCharacterController : MonoBehaviour
	{
		/// <summary>
		/// Keyed by support slot number; locked slots are included here, but their objects are
		/// inactive.
		/// </summary>
		private readonly Dictionary<int, Character> characters = new Dictionary<int, Character>();

		void Start()
		{
			Main.EventManager.OnUpdateSupportStatus += HandleUpdateSupportStatus;
		}

		void OnDestroy()
		{
			// Main.EventManager is checked before unsubscribing so teardown order cannot throw
			// here.
			if (Main.EventManager != null)
			{
				Main.EventManager.OnUpdateSupportStatus -= HandleUpdateSupportStatus;
			}
		}

		public void CreateCharacters()
		{
			foreach (SupportSlot slot in Main.Registry.BattleStatus.Status.SupportSlot)
			{
				if (slot.UnitID == Constants.EMPTY_UNIT_ID)
				{
					continue;
				}
				// 左右交互に5体ずつ並べる
				int row = slot.SlotNo / 2;
				float side = slot.SlotNo % 2 == 0 ? -1f : 1f;
				GameObject go = StageCharacterFactory.Create(slot.UnitID, this.transform, new Vector3(side * (3.2f + (row % 5) * 0.6f), -1.5f + (row / 5) * 0.8f, 0f));
				Character character = go.GetComponent<Character>();
				character.Initialize(slot.UnitID, slot.SlotNo, Character.Mode.Sub);
				// A locked slot's character exists but stays inactive until it is unlocked.
				go.SetActive(!slot.IsLock);
				characters[slot.SlotNo] = character;
			}
		}

		public void DestroyCharacters()
		{
			StageCharacterFactory.DestroyAll(characters);
		}

		/// <summary>
		/// スロットのキャラクターを出現させる（解禁はBattleStatusDataが受ける）
		/// </summary>
		public void SetActiveCharacter(int slotNo)
		{
			Character character;
			// A slot that had no unit at creation time has no entry, so unlocking it shows
			// nothing.
			if (characters.TryGetValue(slotNo, out character))
			{
				character.PopupCharacter();
			}
		}

		/// <summary>
		/// 全スロットを施錠してキャラクターを隠す
		/// </summary>
		public void ResetAll()
		{
			foreach (SupportSlot slot in Main.Registry.BattleStatus.Status.SupportSlot)
			{
				// Writes straight into the battle status's slot objects, so other readers of
				// SupportSlot see them locked too.
				slot.IsLock = true;
			}
			foreach (Character character in characters.Values)
			{
				character.setVisible(false);
			}
		}

		private void HandleUpdateSupportStatus(object sender, SupportStatusArgs e)
		{
			// Other support status events are ignored here.
			if (e.Event == SupportStatusArgs.EventKind.Unlock)
			{
				SetActiveCharacter(e.SlotNo);
			}
		}
	}

	/// <summary>
	/// ステージに立つキャラクターのプレハブから生成と破棄
	/// </summary>
	public static class StageCharacterFactory
	{
		public static GameObject Create(int charId, Transform parent, Vector3 localPosition)
		{
			// The cast assumes the loaded asset is a GameObject; any other type throws
			// InvalidCastException.
			var prefab = (GameObject)Main.LoadManager.Load(PathGenerator.GetCharacterFilePath(charId));
			GameObject go = UnityEngine.Object.Instantiate(prefab, parent);
			go.transform.localPosition = localPosition;
			return go;
		}

		public static void DestroyAll(Dictionary<int, Character> characters)
		{
			foreach (Character character in characters.Values)
			{
				// Unity's == on objects also reports already destroyed components as null, so
				// those are skipped.
				if (character != null)
				{
					character.Destroy();
					UnityEngine.Object.Destroy(character.gameObject);
				}
			}
			characters.Clear();
		}
	}

	/// <summary>
	/// 弾：撃った位置から向きへ飛び、LIFE_TIME秒でプール "CharaEffect" に戻る
	/// </summary>
	public class BulletControl : MonoBehaviour
	{
		/// <summary>
		/// Over LIFE_TIME the bullet moves 20 * 0.5 = 10 times the length of direction.
		/// </summary>
		private const float SPEED = 20f;
		private const float LIFE_TIME = 0.5f;

		private Vector3 direction;
		private float timer;
		private bool isShooting;

		public void StartShoot(Vector3 from, Vector3 direction)
		{
			transform.position = from;
			this.direction = direction;
			timer = 0;
			isShooting = true;
		}

		void Update()
		{
			if (!isShooting)
			{
				return;
			}
			// direction is not normalised here, so its length scales the speed.
			transform.position += direction * (SPEED * Time.deltaTime);
			timer += Time.deltaTime;
			if (LIFE_TIME <= timer)
			{
				// Cleared before the despawn so a pooled bullet stays still until StartShoot is
				// called again.
				isShooting = false;
				PathologicalGames.PoolManager.Pools["CharaEffect"].Despawn(transform);
			}
		}
	}

	/// <summary>
	/// 弾やエフェクトの出る位置
	/// </summary>
	public class SpineAttacher : MonoBehaviour
	{
		public Transform getTransform()
		{
			return this.transform;
		}
	}
}
