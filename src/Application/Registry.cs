/*
 * Holds the in-memory player data as fixed sub-registries built once in the constructor;
 * LateInitialize then derives support slots and skills from the loaded deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Application.Common;

namespace Game.Application
{
	/// <summary>
	/// プレイヤーデータ（メモリ上）
	/// </summary>
	public class Registry
	{
		public Registry()
		{
			BattleStatus = new RegistryBattleStatus();
			UnitData = new RegistryUnitData();
			Deck = new RegistryDeck();
			UserInfo = new RegistryUserInfo();
			Settings = new RegistrySettings();
			Cache = new RegistryCache();
		}

		/// <summary>
		/// Private setters keep the instances made in the constructor as the ones every caller
		/// shares.
		/// </summary>
		public RegistryBattleStatus BattleStatus { get; private set; }
		public RegistryUnitData UnitData { get; private set; }
		public RegistryDeck Deck { get; private set; }
		public RegistryUserInfo UserInfo { get; private set; }
		public RegistrySettings Settings { get; private set; }
		public RegistryCache Cache { get; private set; }

		/// <summary>
		/// ユニットと編成を読み込んだ後に呼ぶ：サポート枠とスキルを編成から作る
		/// </summary>
		public void LateInitialize()
		{
			BattleStatus.Status.SetupSupportSlot(Deck.Data, false);
			Main.SkillManager.Setup(true);
		}
	}

	public class RegistryUserInfo
	{
		public string GameID;
		public int Diamond;
		public int FreeDiamond;
		public DateTime BirthDay;

		public int GetDiamondTotal()
		{
			// Paid and free diamonds added together, e.g. 100 and 20 give 120.
			return Diamond + FreeDiamond;
		}
	}

	public class RegistrySettings
	{
		public LanguageType Language;
		public bool disableAccountLink;
	}

	/// <summary>
	/// 生成済みユニットのオブジェクト（UIDごと）
	/// </summary>
	public class RegistryCache
	{
		public RegistryCache()
		{
			UnitObjectCache = new Dictionary<int, GameObject>();
		}

		public Dictionary<int, GameObject> UnitObjectCache { get; private set; }

		public void ClearUnitObjectCache()
		{
			// Only the dictionary is emptied; this call does not destroy the GameObjects
			// themselves.
			UnitObjectCache.Clear();
		}
	}

	/// <summary>
	/// プレイ統計（PlayerSaveのplayerStats）
	/// No statistic is counted yet, so the saved list is empty.
	/// </summary>
	public static class RegistryStats
	{
		public static object CreatePlayerSaveWorkForNetwork()
		{
			// Returns a new empty list on each call, which SyncSaveData.UpdateSaveObject writes as
			// playerStats.
			return new ArrayList();
		}
	}
}
