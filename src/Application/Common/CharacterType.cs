/*
 * Classifies a character as playable or as one of several artifact and material kinds, with None
 * at 0.
 */
namespace Game.Application.Common
{
	public enum CharacterType
	{
		None,
		Playable,
		Artifact,
		ArtifactMaterial,
		CharacterMaterial,
		EvolutionMaterial
	}
}
