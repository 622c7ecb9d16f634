/*
 * Toggles a debug scroll view open and closed by setting an Animator's "IsOpen" bool. The gesture
 * is one of three modes chosen in the inspector, and the Tab key also toggles it in every mode.
 * Each frame, Update asks CanUpdateScrollViewStatus whether a toggle gesture has completed; if so,
 * the shown flag flips and is passed to the animator. The touch modes share isTouchCheckEnable,
 * which is re-armed only when no fingers are down, so a held gesture toggles once. The corner and
 * gyro modes share timer, which fills while the gesture is held and drains otherwise.
 */
using UnityEngine;

namespace Game.Application.Debug
{
    public class DebugMenuCanvasController : MonoBehaviour
    {
        /// <summary>
        /// Seconds a finger must stay in the top-right corner before a corner tap counts; it is
        /// also the cap on timer in that mode.
        /// </summary>
        const float CORNER_TAP_TIME = 0.2f;

        public enum OpenType
        {
            FOUR_POINTS_TAP,
            CORNER_TAP,
            GYRO
        };

        [SerializeField]
        OpenType Type;

        Animator scrollViewAnimator;

        bool isDispScrollView;

        /// <summary>
        /// Arming flag for touch gestures: set on a frame with no touches and cleared when a
        /// gesture fires, so all fingers must lift before the next toggle.
        /// </summary>
        bool isTouchCheckEnable;

        /// <summary>
        /// Hold time in seconds. It is clamped to 0 to CORNER_TAP_TIME for corner taps and 0 to 0.5
        /// for gyro, and reset to 0 when a toggle fires.
        /// </summary>
        float timer;

        // Use this for initialization
        void Start()
        {
            scrollViewAnimator = GameObject.Find("DebugScrollView").GetComponent<Animator>();
            isDispScrollView = false;
            isTouchCheckEnable = false;
            timer = 0.0f;

            // Gyro mode falls back to four-finger tap on devices without a gyroscope, because the
            // gyro check in CanUpdateScrollViewStatus requires Input.gyro.enabled.
            if (Type == OpenType.GYRO && SystemInfo.supportsGyroscope)
            {
                Input.gyro.enabled = true;
            }
            else if (Type == OpenType.GYRO)
            {
                Type = OpenType.FOUR_POINTS_TAP;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (CanUpdateScrollViewStatus())
            {
                UpdateScrollViewStatus();
                // The bool is sent only when a toggle fires, so the animator keeps its value
                // between toggles.
                scrollViewAnimator.SetBool("IsOpen", isDispScrollView);
            }
        }

        bool CanUpdateScrollViewStatus()
        {
            // Several checks below can set this; even if more than one fires in the same frame,
            // the view toggles only once.
            bool isUpdate = false;

            // キーを押していたら
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                isUpdate = true;
            }

            if (Input.touchSupported && Type == OpenType.FOUR_POINTS_TAP)
            {
                if (Input.touchCount == 0)
                {
                    isTouchCheckEnable = true;
                }
                else if (isTouchCheckEnable && Input.touchCount == 4)
                {
                    isTouchCheckEnable = false;
                    isUpdate = true;
                }
            }

            if (Input.touchSupported && Type == OpenType.CORNER_TAP)
            {
                if (Input.touchCount == 0)
                {
                    isTouchCheckEnable = true;
                }
                else if (isTouchCheckEnable && Input.touchCount == 1)
                {
                    Vector2 tapPosition = Input.touches[0].position;

                    // 画面端
                    int width = Screen.width;
                    int height = Screen.height;

                    // 画面の右上
                    if (isDispScrollView == false)
                    {
                        // The corner is the top-right 100 by 100 pixel square, since touch
                        // positions start at the bottom-left. The open and close branches test the
                        // same region and differ only in the logged text.
                        if (width - 100 <= tapPosition.x && height - 100 <= tapPosition.y)
                        {
                            timer += Time.deltaTime;
                            timer = Mathf.Min(CORNER_TAP_TIME, timer);
                            // Logs the fill percentage; for example, timer at 0.1 s gives 0.1 /
                            // 0.2 * 100 = "50%".
                            System.DebugGUI.Log("Open Debug Window : " + (timer / CORNER_TAP_TIME * 100).ToString("00") + "%", 0f);
                        }
                        else
                        {
                            // Moving off the corner drains the timer at the same rate rather than
                            // resetting it, so a brief slip only costs time.
                            timer -= Time.deltaTime;
                            timer = Mathf.Max(0.0f, timer);
                        }
                    }
                    else
                    {
                        if (width - 100 <= tapPosition.x && height - 100 <= tapPosition.y)
                        {
                            timer += Time.deltaTime;
                            timer = Mathf.Min(CORNER_TAP_TIME, timer);
                            System.DebugGUI.Log("Close Debug Window : " + (timer / CORNER_TAP_TIME * 100).ToString("00") + "%", 0f);
                        }
                        else
                        {
                            timer -= Time.deltaTime;
                            timer = Mathf.Max(0.0f, timer);
                        }
                    }

                    // ウィンドウが開く間長く押している判定
                    if (timer >= CORNER_TAP_TIME)
                    {
                        isTouchCheckEnable = false;
                        timer = 0.0f;
                        isUpdate = true;
                    }
                }
            }

            if (Input.gyro.enabled && Type == OpenType.GYRO)
            {
                Quaternion rotation = Input.gyro.attitude;
                Vector3 euler = rotation.eulerAngles;

                // 一定時間向こうを向いていたら
                if (!isDispScrollView) // 開く判定
                {
                    // Opening needs the attitude's Y angle between 45 and 90 degrees for 0.5 s,
                    // and closing needs 270 to 315 degrees. Unlike the touch modes, there is no
                    // re-arming; the timer simply resets.
                    if (45.0f <= euler.y && euler.y <= 90.0f)
                    {
                        timer += Time.deltaTime;
                        timer = Mathf.Min(0.5f, timer);
                    }
                    else
                    {
                        timer -= Time.deltaTime;
                        timer = Mathf.Max(0.0f, timer);
                    }
                }
                else // 閉じる判定
                {
                    if (270.0f <= euler.y && euler.y <= 315.0f)
                    {
                        timer += Time.deltaTime;
                        timer = Mathf.Min(0.5f, timer);
                    }
                    else
                    {
                        timer -= Time.deltaTime;
                        timer = Mathf.Max(0.0f, timer);
                    }
                }

                // ウィンドウが開く間正面を向いている判定
                if (timer >= 0.5f)
                {
                    timer = 0.0f;
                    isUpdate = true;
                }
            }

            return isUpdate;
        }

        void UpdateScrollViewStatus()
        {
            isDispScrollView = !isDispScrollView;
        }
    }
}
