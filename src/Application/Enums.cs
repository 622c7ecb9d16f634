/*
 * Defines result codes for network and datastore calls. Each enum starts with Success at 0 and
 * ends with CommunicationError, with call-specific failures in between.
 */
namespace Game.Application
{
    public enum NetworkInheritArtifactMessage
    {
        Success,
        Failed,
        CommunicationError
    }

	public enum NetworkPrestigeMessage
	{
		Success,
		NoChest,
		TooManyChests,
		CommunicationError
	}

	public enum PresentBoxMessage
	{
		Success,
		/// <summary>
		/// This alias shares 0 with Success, so the members after it keep counting from 1:
		/// PossessionLimit is 1 and Expired is 2.
		/// </summary>
		success = Success,
		PossessionLimit,
		Expired,
		CommunicationError
	}

	public enum NetworkOpenChestMessage
	{
		Success,
		Unopenable,
		UnopenableAdsLimit,
		CommunicationError
	}

	public enum NetworkGachaMessage
	{
		Success,
		NotEnoughtDiamonds,
		CommunicationError
	}

	public enum NetworkEvolutionCharacterMessage
	{
		Success,
		LimitEvolution,
		CommunicationError
	}

	public enum NetworkPowerupCharacterMessage
    {
		Success,
		/// <summary>
		/// Error_Non is another name for Success (0), so CommunicationError stays at 1.
		/// </summary>
		Error_Non = Success,
		CommunicationError
	}

	public enum NetworkPowerupArtifactMessage
	{
		Success,
		CommunicationError
	}

	public enum NetworkCommonMessage
	{
		Success,
		success = Success,
		OK = Success,
		CommunicationError
	}

	public enum DatastoreMessage
	{
		Success,
		success = Success,
		OK = Success,
		CommunicationError
	}
}
