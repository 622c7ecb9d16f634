/*
 * Turns each frame's input list into at most one touch-start event on the MultiTouchDevice
 * singleton. It ignores inputs whose TouchId is DetectionCount or higher, and it ignores whole
 * frames that fall within InvalidPeriod seconds of the last event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.System
{
        public class MultiTouchDetector : MonoBehaviour, IMultiGestureDetector
        {
                [SerializeField]
                bool Enabled = true;

                [SerializeField]
                int DetectionCount;

                [SerializeField]
                float InvalidPeriod;

                float lastEventTime;

                void Awake()
                {
                        // With lastEventTime at 0, the first InvalidPeriod seconds after startup
                        // are also skipped; for example, with 0.5 nothing fires until Time.time
                        // passes 0.5.
                        lastEventTime = 0;
                }

                public void Enqueue(List<CustomInput> currentInputs)
                {
                        if (!Enabled) {
                                return;
                        }

                        // 検知処理をしない期間である場合は処理をスキップする
                        var timeFromLastEvent = Time.time - lastEventTime;
                        if (timeFromLastEvent <= InvalidPeriod) {
                                return;
                        }

                        for (int i = 0; i < currentInputs.Count; i++) {
                                var touchInput = currentInputs[i];
                                if (DetectionCount <= touchInput.TouchId) {
                                        continue;
                                }
                                // タッチの検知処理を行う
                                if (touchInput.IsDown) {
                                        SingletonMonoBehaviour<MultiTouchDevice>.Instance.OnTouchStart(touchInput);
                                        lastEventTime = Time.time;
                                        // Breaking after the first press means two fingers landing
                                        // in one frame give one event, and the next event can only
                                        // come after InvalidPeriod.
                                        break;
                                }
                        }
                }
        }
}
