/*
 * Passes each drag input to the TouchDevice singleton's OnDrag, ignoring non-drag input and
 * ignoring all input while Enabled is false.
 */
using UnityEngine;

namespace Game.System
{
	public class DragDetector : MonoBehaviour, IGestureDetector
	{
		public bool Enabled = true;
		
		public void Enqueue(CustomInput currentInput)
		{
			if(false == Enabled)
			{
				return ;
			}

			if(true == currentInput.IsDrag)
			{
				SingletonMonoBehaviour<TouchDevice>.Instance.OnDrag(currentInput);
			}
		}
	}
}
