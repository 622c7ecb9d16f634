/*
 * Declares a gesture detector that is fed one input at a time.
 */
using UnityEngine;

namespace Game.System
{
	public interface IGestureDetector
	{
		void Enqueue(CustomInput currentInput);
	}
}
