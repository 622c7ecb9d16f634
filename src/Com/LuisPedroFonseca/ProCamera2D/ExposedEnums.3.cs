/*
 * Declares an on/off mode for trigger rails and two trigger outline shapes.
 */
namespace Com.LuisPedroFonseca.ProCamera2D
{
	public enum TriggerRailsMode
	{
		Disable,
		Enable
	}

	public enum TriggerShape
	{
		CIRCLE,
		RECTANGLE
	}
}
