/*
 * Builds voice cue names from a character number and a voice category and plays nothing itself.
 * Each category maps by its enum value to a format string, and the number is padded to four
 * digits. getVoiceName chooses the character by category: at random from the leaders of the
 * current deck's five slots, from the caller's uid, or from the fixed range 1 to 33. For attack1
 * and areaclear1 it also picks one of the two variants at random. An empty string comes back when
 * no character can be chosen or the category has no case.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Game.Application.Utility
{
	/// <summary>
	/// ボイス名を返すクラス
	///             ボイス管理でやり取りを行い、返すボイスを選択する
	///             ボイスを呼ぶときに選択プロセスもここをとおすようにする
	/// 
	/// ●演出ごとに再生するボイスを決めておいて、キャラクターコードで再生するかどうかを決定する
	/// </summary>

	public class VoiceSelector : MonoBehaviour {

		//再生する可能性のあるVoice一覧
		//	attack1 			= 攻撃時にランダムにセリフを返す
		//	attack2 			= 攻撃時にランダムにセリフを返す
		//	skill1 				= スキル発動時にランダムにセリフを返す
		//	skill2 				= スキル発動時にランダムにセリフを返す
		//	bocosuka 			= 喋れる子はこちらで、ボコスカ用のセリフ
		//	revive 				= 復活時
		//	levelup 			= キャラ指定がなければパーティに編成されているキャラからランダムで選択
		//	areaclear1 			= ワールドボスクリアか「何が起こるか分からない」的なセリフ
		//	areaclear2 			= 詳細不明
		//	gacha 				= ガチャ引いたシーンに
		//	lastform			= 最終形態アクティブ時ランダムに選択 
		//	titlecall1		 	= タイトルコールでランダム
		//	loading				= ローディング中、ランダムで流す


		public enum VoiceSelectType
		{
			/// <summary>
			/// Each value is the index into voiceName, so the 16 values must stay in the same order
			/// as the format strings; attack1/attack2 and areaclear1/areaclear2 must also stay
			/// adjacent, because getVoiceName reaches the second variant by adding 1.
			/// </summary>
			attack1 		= 0,
			attack2 		= 1,
			skill1 			= 2,
			skill2 			= 3,
			bocosuka 		= 4,
			revive 			= 5,
			levelup 		= 6,
			areaclear1 		= 7,
			areaclear2 		= 8,
			gacha 			= 9,
			lastform		= 10,
			reinforce		= 11,
			evolution 		= 12,
			titlecall 		= 13,
			gamebank 		= 14,
			loading 		= 15,
		};

		//static ↓に存在するボイスだけを返す
		private static string[] voiceName = new string[]
			{
			"CH{0:0000}_voice_attack_01",  //CRI.EventName.Battle_CH_***_voice_attack_01
			"CH{0:0000}_voice_attack_02",
			"CH{0:0000}_voice_skill_01",
			"CH{0:0000}_voice_skill_02",
			"CH{0:0000}_voice_bocosuka_01",
			"CH{0:0000}_voice_revive_01",
			"CH{0:0000}_voice_levelup_01",
			"CH{0:0000}_voice_areaclear_01",
			"CH{0:0000}_voice_areaclear_02",
			"CH{0:0000}_voice_gacha_01",
			"CH{0:0000}_voice_lastform_01",
			"CH{0:0000}_voice_reinforce_01",
			"CH{0:0000}_voice_evolution_01",
			"CH{0:0000}_voice_titlecall_01",
			"CH{0:0000}_voice_gamebank_01",
			"CH{0:0000}_voice_loading_01",
			};

		/// <summary>
		/// 攻撃するときのボイスをランダムで選択して再生するための関数
		/// </summary>
		/// <param name="uid">パーティの先頭キャラの番号をいれる</param>
		/// <returns></returns>

		public static string getAttackVoiceName(int uid)
		{
			int type;
			// Range(0, 100) yields 0 to 99, so below 50 is an even split between the two attack
			// variants; the uid is used as given, with no party lookup.
			if (UnityEngine.Random.Range(0, 100) < 50) type = (int)VoiceSelectType.attack1;
			else type = (int)VoiceSelectType.attack2;
			return VoiceSelect((VoiceSelectType)type, uid);
		}


		/// <summary>
		/// static ↑に存在するボイスだけを返す
		/// </summary>
		/// <param name="type">VoiceSelectType（名前リストから一致するものを引数にいれよう）</param>
		/// <param name="uid">パーティの先頭キャラの番号をいれる</param>
		/// <returns></returns>
		public static string getVoiceName(VoiceSelectType type, int uid = -1)
		{
			//パーティ一覧
			List<int> partyChara = new List<int>();

			//現在のパーティから、先頭キャラのみ取リストに加える
			RegistryDeck deck = Main.Registry.Deck;
			int index;
			UnitData charaData;

			//リーダーがゼロなら帰ってこない？？
			for (index = 0; index < 5; ++index)
			{
				// Reads the leaders of deck slots 0 to 4, so the deck's Alliance list needs at
				// least five entries; leaders that resolve to null or ID 0 are left out, so the
				// list holds zero to five numbers, duplicates kept.
				charaData = Main.Registry.UnitData.GetUnitData(deck.Data.Alliance[index].LeaderID);
				if (charaData != null && charaData.ID != 0)
				{
					partyChara.Add(charaData.ID);
				}
			}
			int randNum = UnityEngine.Random.Range(0, 100);
			VoiceSelectType randtype = type;

			// Only attack1 and areaclear1 are split: half the time they become the next enum value
			// (attack2, areaclear2), while passing attack2 or areaclear2 directly always yields
			// that variant.
			if (type == VoiceSelectType.attack1 || type == VoiceSelectType.areaclear1)
			{
				if (randNum < 50)
				{
					randtype = type + 1;
				}
			}

			// Example: levelup with uid 12 gives CH0012_voice_levelup_01, and with the default uid
			// -1 a random party leader is used instead. Types with no case below, skill1 and
			// skill2 among them, fall through to the empty string.
			switch (randtype)
			{
				//パーティボイス 編成されているキャラからランダムに選択して帰す
				case VoiceSelectType.attack1:
				case VoiceSelectType.attack2:
				case VoiceSelectType.bocosuka:
				case VoiceSelectType.revive:
				case VoiceSelectType.areaclear1:
				case VoiceSelectType.areaclear2:
					return VoiceOne(randtype, partyChara);

				//paramに応じて、キャラクター検索を行う Nが渡されない場合、パーティキャラから選出 Nが渡された場合、そのキャラクターに対する呼び出し。
				case VoiceSelectType.levelup:
					if (uid == -1)
					{
						return VoiceOne(randtype, partyChara);
					}
					else
					{
						return VoiceSelect(randtype, uid);
					}

				//パラメータで渡されたキャラクターを返す
				case VoiceSelectType.gacha:
				case VoiceSelectType.lastform:
				case VoiceSelectType.reinforce:
				case VoiceSelectType.evolution:
					return VoiceSelect(randtype, uid);

				//キャラ番号が入る場所に決め打ちで番号を入れて、ランダムで返す
				case VoiceSelectType.titlecall:
				case VoiceSelectType.gamebank:
				case VoiceSelectType.loading:
					return VoiceOne(randtype);
			}
			return "";


		}
		/// <summary>
		/// パーティの中からランダムで返すがキャラクターがいない場合は空文字
		/// </summary>
		/// <param name="type">VoiceSelector.VoiceSelectType</param>
		/// <param name="charaList">キャラクター番号が入ったIntリスト</param>
		/// <returns></returns>

		private static string VoiceOne(VoiceSelectType type, List<int> charaList)
		{
			if (charaList.Count == 0)
			{
				return "";
			}
			else
			{
				// The int Range excludes its upper bound, so every index 0 to Count-1 can be
				// drawn; with leaders 3 and 15 the result is CH0003 or CH0015 with equal chance.
				int charaIndex = charaList[UnityEngine.Random.Range(0, charaList.Count)];
				return string.Format(voiceName[(int)type], charaIndex); ;
			}
		}
		private static string VoiceOne(VoiceSelectType type)
		{
			// Picks a character number from 1 to 33, since the int Range excludes 34, without
			// looking at the party.
			int charaIndex = UnityEngine.Random.Range(1, 34);//ハードコードしちゃったなー
			return string.Format(voiceName[(int)type], charaIndex);
		}
		/// <summary>
		/// 引数に渡された番号のキャラクターの指定されたボイスを返す
		/// </summary>
		/// <param name="type">VoiceSelector.VoiceSelectType</param>
		/// <param name="uid">キャラクター番号</param>
		/// <returns></returns>
		private static string VoiceSelect(VoiceSelectType type, int uid)
		{
			// {0:0000} pads the number to four digits, e.g. 7 becomes CH0007.
			return string.Format(voiceName[(int)type], uid);
		}
	}
}
