/*
 * Declares a gesture detector that is fed a list of current inputs at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.System
{
	public interface IMultiGestureDetector
	{
		void Enqueue(List<CustomInput> currentInputs);
	}
}
