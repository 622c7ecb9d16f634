/*
 * Result shapes read with Unity's JsonUtility from cloud script and ranking API responses.
 * JsonUtility fills only the public fields of Serializable classes, so each field name must match
 * its JSON key exactly. A key missing from a response leaves its field at the default: 0 for
 * numbers, false for bools.
 */
using System;

namespace Game.Application
{
	// クラウドスクリプトとランキングAPIの応答（JsonUtility で読む）

	[Serializable]
	public class JsonCharacter
	{
		public string objectId;
		public int char_id;
		public int char_level;
		public string artifactId;
		public int atf_skill_id;
		public int atf_level;
		public float atf_skill1_coef;
		public float atf_skill2_coef;
	}

	[Serializable]
	public class JsonPresentCharacter
	{
		public int char_id;
	}

	[Serializable]
	public class JsonGachaResult
	{
		/// <summary>
		/// Each drawn character arrives as a full JsonCharacter record, while each present carries
		/// only a char_id.
		/// </summary>
		public JsonCharacter[] characters;
		public JsonPresentCharacter[] presents;
		public int freeDiamond;
		public int storeDiamond;
	}

	[Serializable]
	public class JsonChestResult
	{
		public JsonCharacter[] characters;
	}

	[Serializable]
	public class JsonUnitPowerupResult
	{
		public string objectId;
		public int level;
		/// <summary>
		/// exp is an int in this result, though CharacterDatastore keeps exp as a float.
		/// </summary>
		public int exp;
	}

	[Serializable]
	public class JsonUnitEvolutionResult
	{
		public string objectId;
		public int evolution;
	}

	[Serializable]
	public class JsonArtifactPowerupResult
	{
		/// <summary>
		/// This result is keyed by characterId, unlike the unit results, which use objectId.
		/// </summary>
		public string characterId;
		public int level;
		public int exp;
	}

	[Serializable]
	public class JsonInheritArtifactResult
	{
		public bool success;
	}

	[Serializable]
	public class JsonPresentResult
	{
		public int freeDiamond;
		public JsonCharacter[] characters;
	}

	[Serializable]
	public class JsonAchievementResult
	{
		public int freeDiamond;
	}

	[Serializable]
	public class JsonOpenChestResult
	{
		public int freeDiamond;
		public int storeDiamond;
	}

	[Serializable]
	public class JsonFairyResult
	{
		public int freeDiamond;
		public int storeDiamond;
	}

	[Serializable]
	public class JsonBuyResult
	{
		public int freeDiamond;
		public int storeDiamond;
	}

	[Serializable]
	public class JsonVerifyGooglePlayResult
	{
		public int freeDiamond;
		public int storeDiamond;
	}

	[Serializable]
	public class JsonVerifyAppleAppStoreResult
	{
		public int freeDiamond;
		public int storeDiamond;
	}

	[Serializable]
	public class JsonRankingError
	{
		public int code;
		public string error;
	}
}
