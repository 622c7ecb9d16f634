/*
 * Builds asset names by adding a fixed prefix to the ID, zero-padded to at least four digits, or
 * two for area backgrounds (area 3 gives bg_area03). The banner name extends the background name.
 * The two sound-effect names pick a number from 1 up to and including their maximum, since Unity's
 * integer Random.Range leaves out its upper bound.
 */
using Game.Application.Common;

namespace Game.Application.Model
{
	/// <summary>
	/// IDからアセットのファイル名を作る
	/// </summary>
	public static class FileNameGenerator
	{
		private const int LOADING_SE_MAX = 3;

		public static string GetCharacterFileName(int id)
		{
			return "CH" + id.ToString("0000");
		}

		public static string GetEnemyFileName(int id)
		{
			return "EN" + id.ToString("0000");
		}

		public static string GetBgImageName(int id)
		{
			return "bg_area" + id.ToString("00");
		}

		public static string GetBgBannerImageName(int id)
		{
			return GetBgImageName(id) + "_area";
		}

		public static string GetActiveSkillCutinImageName(int charaId)
		{
			return "CUTIN_CH" + charaId.ToString("0000");
		}

		public static string GetActiveSkillIconImageName(int charaId)
		{
			return "ICON_SKILL_ACTIVE_" + charaId.ToString("0000");
		}

		// 1から最大数までのランダム
		public static string GetLogoSeRandom()
		{
			return "SE_LOGO_" + UnityEngine.Random.Range(1, Constants.LOGO_SE_MAX + 1).ToString("0000");
		}

		public static string GetLoadingSeRandom()
		{
			return "SE_LOADING_" + UnityEngine.Random.Range(1, LOADING_SE_MAX + 1).ToString("0000");
		}
	}
}
