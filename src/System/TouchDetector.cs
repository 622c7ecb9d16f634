/*
 * Forwards one CustomInput to the TouchDevice singleton: a press calls OnTouchStart and a release
 * calls OnTouchEnd, both run when both flags are set, and nothing is sent while Enabled is false.
 */
using UnityEngine;

namespace Game.System
{
        public class TouchDetector : MonoBehaviour, IGestureDetector
        {
                public bool Enabled = true;

                public void Enqueue(CustomInput currentInput)
                {
                        if (!Enabled) {
                                return;
                        }

                        if (currentInput.IsDown) {
                                SingletonMonoBehaviour<TouchDevice>.Instance.OnTouchStart(currentInput);
                        }

                        if (currentInput.IsUp) {
                                SingletonMonoBehaviour<TouchDevice>.Instance.OnTouchEnd(currentInput);
                        }
                }
        }
}
