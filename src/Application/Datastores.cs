/*
 * Plain holders for rows read from NCMB server classes and for present-box entries. Each
 * constructor copies its arguments as given, with no checks, so null strings and any numbers pass
 * straight through. ServerDatastore is the only one that converts its input, turning an ArrayList
 * of versions into strings. GachaDatastore has no constructor, and its fields are filled after it
 * is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NCMB;

namespace Game.Application
{
	// サーバー（NCMB）の各クラスの行を読み込んだデータ

	/// <summary>
	/// "Server"：メンテナンス、利用規約とアプリのバージョン
	/// </summary>
	public class ServerDatastore
	{
		public bool maintenance;
		public string eulaVersion;
		public string iOSVersion;
		public string androidVersion;
		// 連携を無効にするアプリのバージョン
		public List<string> disableAccountLinkVer;

		public ServerDatastore(bool maintenance, string eulaVersion, string iOSVersion, string androidVersion, ArrayList disableLink)
		{
			this.maintenance = maintenance;
			this.eulaVersion = eulaVersion;
			this.iOSVersion = iOSVersion;
			this.androidVersion = androidVersion;
			// When disableLink is null the list is never created, so disableAccountLinkVer stays
			// null rather than empty and readers must check for null.
			if (disableLink != null)
			{
				disableAccountLinkVer = new List<string>();
				foreach (object ver in disableLink)
				{
					// Convert.ToString accepts each element whatever its type, so a number such as
					// 2 is stored as "2" and a null element becomes an empty string.
					disableAccountLinkVer.Add(Convert.ToString(ver));
				}
			}
		}
	}

	/// <summary>
	/// ログイン中のユーザー
	/// </summary>
	public class UserDatastore
	{
		public string objectId;

		public UserDatastore(string objectId)
		{
			this.objectId = objectId;
		}
	}

	/// <summary>
	/// "Player"
	/// </summary>
	public class PlayerDatastore
	{
		public string objectId;
		public string playerName;
		/// <summary>
		/// These are two separate balances, and nothing here adds them together.
		/// </summary>
		public int diamond;
		public int freeDiamond;
		public DateTime age;
		public string inquiryKey;

		public PlayerDatastore(string objectId, string playerName, int diamond, int freeDiamond, DateTime age, string inquiryKey)
		{
			this.objectId = objectId;
			this.playerName = playerName;
			this.diamond = diamond;
			this.freeDiamond = freeDiamond;
			this.age = age;
			this.inquiryKey = inquiryKey;
		}
	}

	/// <summary>
	/// "Character"
	/// </summary>
	public class CharacterDatastore
	{
		public string objectId;
		public int char_id;
		public string artifactId;
		/// <summary>
		/// exp is a float here, while JsonUnitPowerupResult carries exp as an int.
		/// </summary>
		public float exp;
		public int level;
		public int evolution;
		public int prestige;
		public bool lockFlag;
		public int activeSkill;
		public int passiveSkill01;
		public int passiveSkill02;

		public CharacterDatastore(string objectId, int char_id, string artifactId, float exp, int level, int evolution, int prestige, bool lockFlag, int activeSkill, int passiveSkill01, int passiveSkill02)
		{
			this.objectId = objectId;
			this.char_id = char_id;
			this.artifactId = artifactId;
			this.exp = exp;
			this.level = level;
			this.evolution = evolution;
			this.prestige = prestige;
			this.lockFlag = lockFlag;
			this.activeSkill = activeSkill;
			this.passiveSkill01 = passiveSkill01;
			this.passiveSkill02 = passiveSkill02;
		}
	}

	/// <summary>
	/// "Artifact"
	/// </summary>
	public class ArtifactDatastore
	{
		public string objectId;
		public int level;
		public float exp;
		public int atf_skill_id;
		public float atf_skill1_coef;
		public float atf_skill2_coef;

		public ArtifactDatastore(string objectId, int level, float exp, int atf_skill_id, float atf_skill1_coef, float atf_skill2_coef)
		{
			this.objectId = objectId;
			this.level = level;
			this.exp = exp;
			this.atf_skill_id = atf_skill_id;
			this.atf_skill1_coef = atf_skill1_coef;
			this.atf_skill2_coef = atf_skill2_coef;
		}
	}

	/// <summary>
	/// "Unit"：編成（5組 × リーダーとメンバー6人の objectId）
	/// </summary>
	public class UnitDatastore
	{
		/// <summary>
		/// The constructor keeps a reference to the server row object itself, not a copy, beside
		/// its parsed slots.
		/// </summary>
		public NCMBObject ncmbObject;
		/// <summary>
		/// Each array is one party's object ids, the leader first and then the members. This is the
		/// form RegistryDeck.WriteSaveObject writes as slot0 to slot4, where an empty string stands
		/// for a uid with no unit.
		/// </summary>
		public List<string[]> slotData;

		public UnitDatastore(NCMBObject ncmbObject, List<string[]> slotData)
		{
			this.ncmbObject = ncmbObject;
			this.slotData = slotData;
		}
	}

	/// <summary>
	/// "BonusSchedule"
	/// </summary>
	public class LoginBonusScheduleDatastore
	{
		public string objectId;
		public string bonusName;
		/// <summary>
		/// Nothing checks that startDate comes before endDate.
		/// </summary>
		public DateTime startDate;
		public DateTime endDate;

		public LoginBonusScheduleDatastore(string objectId, string bonusName, DateTime startDate, DateTime endDate)
		{
			this.objectId = objectId;
			this.bonusName = bonusName;
			this.startDate = startDate;
			this.endDate = endDate;
		}
	}

	/// <summary>
	/// "BonusSheet"：スケジュールの何日目に何をもらえるか
	/// </summary>
	public class LoginBonusSheetDatastore
	{
		public string objectId;
		public string bonusScheduleId;
		public int day;
		public string rewardName;
		public int rewardNum;

		public LoginBonusSheetDatastore(string objectId, string bonusScheduleId, int day, string rewardName, int rewardNum)
		{
			this.objectId = objectId;
			this.bonusScheduleId = bonusScheduleId;
			this.day = day;
			this.rewardName = rewardName;
			this.rewardNum = rewardNum;
		}
	}

	/// <summary>
	/// "Bonus"：受け取り済みのシート
	/// </summary>
	public class LoginBonusDatastore
	{
		public string bonusSheetId;
		public DateTime createDate;

		public LoginBonusDatastore(string bonusSheetId, DateTime createDate)
		{
			this.bonusSheetId = bonusSheetId;
			this.createDate = createDate;
		}
	}

	/// <summary>
	/// "LinkPassword"：連携コードのパスワード（作成から14日有効）
	/// </summary>
	public class LinkPassword
	{
		public string objectId;
		/// <summary>
		/// Only the creation time is stored, so any expiry has to be worked out from createDate; no
		/// end date is kept.
		/// </summary>
		public DateTime createDate;

		public LinkPassword(string objectId, DateTime createDate)
		{
			this.objectId = objectId;
			this.createDate = createDate;
		}
	}

	/// <summary>
	/// "PresentSchedule"
	/// </summary>
	public class PresentScheduleDatastore
	{
		public string objectId;

		public PresentScheduleDatastore(string objectId)
		{
			this.objectId = objectId;
		}
	}

	/// <summary>
	/// プレゼントボックスの1件（"Present"）
	/// </summary>
	public class PresentInfo
	{
		/// <summary>
		/// The caller supplies the position, and it is not checked against other entries, so two
		/// entries can share an Index.
		/// </summary>
		public int Index;
		public string ObjectId;
		// 配信スケジュールのプレゼントならその objectId、それ以外は空
		public string ScheduleId;
		public string Title;
		public string Reason;
		public DateTime CreateDate;
		public DateTime LimitDate;
		public bool Receipt;

		public PresentInfo(int index, string objectId, string scheduleId, string title, string reason, DateTime createDate, DateTime limitDate, bool receipt)
		{
			Index = index;
			ObjectId = objectId;
			ScheduleId = scheduleId;
			Title = title;
			Reason = reason;
			CreateDate = createDate;
			LimitDate = limitDate;
			Receipt = receipt;
		}
	}

	/// <summary>
	/// 受け取り済みプレゼントの履歴の1件
	/// </summary>
	public class PresentHistoryInfo
	{
		public int Index;
		public string Title;
		public string Reason;
		public DateTime ReceiptDate;

		public PresentHistoryInfo(int index, string title, string reason, DateTime receiptDate)
		{
			Index = index;
			Title = title;
			Reason = reason;
			ReceiptDate = receiptDate;
		}
	}

	/// <summary>
	/// "Achievement"
	/// </summary>
	public class AchievementDatastore
	{
		public int achv_id;
		public int level;

		public AchievementDatastore(int achv_id, int level)
		{
			this.achv_id = achv_id;
			this.level = level;
		}
	}

	/// <summary>
	/// "Chest"：時間逆行の宝箱
	/// </summary>
	public class ChestDatastore
	{
		public string objectId;
		public int dropNum;
		public string chestType;
		public bool opening;
		public DateTime openDate;

		public ChestDatastore(string objectId, int dropNum, string chestType, bool opening, DateTime openDate)
		{
			this.objectId = objectId;
			this.dropNum = dropNum;
			this.chestType = chestType;
			this.opening = opening;
			this.openDate = openDate;
		}
	}

	/// <summary>
	/// "GachaSchedule"
	/// </summary>
	public class GachaScheduleDatastore
	{
		// ガチャの objectId
		public string objectId;
		public string title;
		public string appVersion;
		public string banner;
		public string sales;
		public int priority;
		public DateTime startDate;
		public DateTime endDate;

		public GachaScheduleDatastore(string objectId, string title, string appVersion, string banner, string sales, int priority, DateTime startDate, DateTime endDate)
		{
			this.objectId = objectId;
			this.title = title;
			this.appVersion = appVersion;
			this.banner = banner;
			this.sales = sales;
			this.priority = priority;
			this.startDate = startDate;
			this.endDate = endDate;
		}
	}

	/// <summary>
	/// "Gacha"：レアリティごとの排出率と排出キャラ
	/// </summary>
	public class GachaDatastore
	{
		/// <summary>
		/// The four rates are stored as floats, and nothing here checks that they are non-negative
		/// or add up to any total.
		/// </summary>
		public float N;
		public float R;
		public float SR;
		public float UR;
		/// <summary>
		/// The list starts empty, so it is never null unless replaced, and ids can be added right
		/// after construction; duplicates are kept.
		/// </summary>
		public List<int> charaIdList = new List<int>();
	}
}
