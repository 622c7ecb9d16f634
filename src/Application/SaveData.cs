using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Reflection;
using UnityEngine;
using NCMB;

namespace Game.Application
{
	/// <summary>
	/// 端末に保存するデータの基底
	/// Every public field is kept in PlayerPrefs as text under "ClassName.Field"; a new record
	/// starts from its field initializers and then takes the saved values.
	/// </summary>
	public abstract class SaveDataBase
	{
		protected SaveDataBase()
		{
			foreach (FieldInfo field in GetType().GetFields())
			{
				if (PlayerPrefs.HasKey(Key(field)))
				{
					string text = PlayerPrefs.GetString(Key(field));
					field.SetValue(this, field.FieldType == typeof(DateTime)
						? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
						: Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
				}
			}
		}

		public void Save()
		{
			foreach (FieldInfo field in GetType().GetFields())
			{
				object value = field.GetValue(this);
				PlayerPrefs.SetString(Key(field), value is DateTime ? ((DateTime)value).ToString("o") : Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			PlayerPrefs.Save();
		}

		private string Key(FieldInfo field)
		{
			return GetType().Name + "." + field.Name;
		}
	}

	/// <summary>
	/// アカウント情報（UUIDはサーバーのユーザー名、Passwordはそのパスワード）
	/// </summary>
	public class AccountSaveData : SaveDataBase
	{
		public string UUID = string.Empty;
		public string Password = string.Empty;
		public string EulaVersion = string.Empty;
		public bool IsRegisteredUUID;
		public bool IsRegisteredPlayerObjectId;
		public bool IsCompleted;
	}

	/// <summary>
	/// 連携コード発行の回数（一日あたり）
	/// </summary>
	public class AccountLinkSaveData : SaveDataBase
	{
		public DateTime LastCreateDate = DateTime.MinValue;
		public int CreateCount;
	}

	/// <summary>
	/// お知らせ表示日と転生中フラグ
	/// </summary>
	public class PlayInfoSaveData : SaveDataBase
	{
		public DateTime LastNewsDate = DateTime.MinValue;
		public bool IsPrestige;
	}

	/// <summary>
	/// 放置ボーナス（休憩時間は分、獲得ゴールドは10進数の文字列）
	/// DateTime.MaxValue as LastSleepTime means no rest is being counted.
	/// </summary>
	public class RestBonusSaveData : SaveDataBase
	{
		public DateTime LastSleepTime = DateTime.MaxValue;
		public double TotalRestTime;
		public string TotalGetGold = "0";

		public void Clear()
		{
			LastSleepTime = DateTime.MaxValue;
			TotalRestTime = 0;
			TotalGetGold = "0";
			Save();
		}
	}

	/// <summary>
	/// サーバーのPlayerSaveと同期するデータ
	/// Load takes the row that the loading sequence fetched; UpdateSaveObject writes the current
	/// values back into that row before it is saved (nothing before a row is loaded).
	/// </summary>
	public class SyncSaveData
	{
		private NCMBObject row;

		public bool Prologue;
		public bool ScenarioPlaying;
		// 所持ゴールド（StageGoldManagerが持つ値）
		public BigInteger Gold;
		public List<LoginBonusSheetDatastore> LoginBonusList;
		public List<LoginBonusScheduleDatastore> LoginBonusScheduleList;
		public List<LoginBonusSheetDatastore> LoginBonusSheetList;

		public void Load(PlayerSaveDatastore data)
		{
			row = data.ncmbObject;
			Prologue = Convert.ToBoolean(row["prologue"]);
			ScenarioPlaying = Convert.ToBoolean(row["scenarioPlaying"]);
			Gold = BigInteger.Parse(Convert.ToString(row["gold"]));
			Main.FlagManager.Load((IList)row["scenarioFlags"]);
			Main.Registry.BattleStatus.Status.Load(row);
		}

		public void UpdateSaveObject()
		{
			if (row == null)
			{
				return;
			}
			row["prologue"] = Prologue;
			row["scenarioPlaying"] = ScenarioPlaying;
			row["gold"] = Gold.ToString();
			row["scenarioFlags"] = Main.FlagManager.CreateScenarioFlagsSaveWork();
			row["playerStats"] = RegistryStats.CreatePlayerSaveWorkForNetwork();
			row["activeSkillLevel"] = BattleStatusData.CreateActiveSkillLevelSaveWorkForNetwork();
			row["activeSkillRecoveryDate"] = BattleStatusData.CreateActiveSkillRecoveryDateSaveWorkForNetwork();
			row["passiveSkillLevel"] = BattleStatusData.CreatePassiveSkillLevelSaveWorkForNetwork();
			row["supportSlot"] = BattleStatusData.CreateSupportSlotSaveWorkForNetwork();
			BattleStatusData status = Main.Registry.BattleStatus.Status;
			row["allianceLevel"] = new ArrayList() { status.Alliancelevel, 0 };
			row["element"] = status.Element;
			row["area"] = new ArrayList() { status.Area, status.Stage, status.LocalStage, status.Wave };
		}
	}
}
