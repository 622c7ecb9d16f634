/*
 * Lists the sides, axes and shader choices that transition effects are set with.
 */
namespace Com.LuisPedroFonseca.ProCamera2D
{
	public enum TransitionFXSide
	{
		Left,
		Right,
		Up,
		Down
	}

	public enum TransitionFXDirection
	{
		Horizontal,
		Vertical
	}

	public enum TransitionsFXShaders
	{
		Fade,
		Circle,
		Shutters,
		Wipe,
		Blinds,
		Texture
	}
}
