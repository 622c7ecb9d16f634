/*
 * Lists Japanese and English, so Max equals the language count, 2.
 */
namespace Game.Application.Common
{
	public enum LanguageType
	{
		JPN,
		ENG,
		Max
	}
}
