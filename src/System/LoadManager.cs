/*
 * Caches objects loaded from Resources by path and draws an animated loading indicator with
 * immediate-mode GUI. Awake creates the cache and fills the two twelve-frame texture lists, so it
 * has to run before any Load call or indicator call. ShowLoadingIndicator stores the chosen size
 * and screen anchor and restarts the animation. OnGUI then draws the current frame on each GUI
 * event and advances frames only on repaint, until HiddenLoadingIndicator clears the flag. Both
 * sizes share one frame index, which works because both lists are filled from the same number of
 * paths.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.System
{
        /// <summary>
        /// ロード処理をまとめたマネージャー
        /// </summary>
        public class LoadManager : MonoBehaviour
        {
                /// <summary>
                /// Small draws 64-pixel frames and Big draws 128-pixel frames, and each size has
                /// its own texture list.
                /// </summary>
                public enum IndicatorType
                {
                        Small,
                        Big
                }
                /// <summary>
                /// Screen anchor read by CalcIndicatorDrawPosition; the corner values place the
                /// indicator flush against the screen edges.
                /// </summary>
                public enum IndicatorPosition
                {
                        Center,
                        LeftUp,
                        RightUp,
                        LeftDown,
                        RightDown,
                }
                /// <summary>
                /// Seconds per frame: at 0.1 the twelve frames cycle in about 1.2 seconds, and
                /// longer if repaints come less often.
                /// </summary>
                private const float INDICATOR_ANIMATION_SPEED = 0.1f;  // ローディングインディケーターのアニメーション更新頻度
                /// <summary>
                /// Untyped loads use the path alone as the key, and generic loads use the path plus
                /// the type's full name.
                /// </summary>
                private Dictionary<string,Object> objectDictionary;  // Loadしたオブジェクトを格納するDictionary
                private List<Texture2D> indicatorSmallTextures;  // ローディングインディケーターのテクスチャー群
                private List<Texture2D> indicatorBigTextures;  // ローディングインディケーターのテクスチャー群
                private float indicatorTimer;  // ローディングインディケーターのアニメーション処理が呼ばれてからの経過時間
                /// <summary>
                /// Both lists share this index, which stays valid only because both lists hold
                /// twelve entries.
                /// </summary>
                private int indicatorTextureIndex;  // indicatorTextures参照Index
                private bool isShowIndicator;  // ローディングインディケーターが出力状態かのフラグ
                private IndicatorType indicatorType;
                private IndicatorPosition indicatorPosition;

                /// <summary>
                /// The texture lists must exist before the two loaders run, because the loaders add
                /// to them.
                /// </summary>
                void Awake()
                {
                        objectDictionary = new Dictionary<string, Object>();

                        indicatorSmallTextures = new List<Texture2D>();
                        indicatorBigTextures = new List<Texture2D>();

                        // ローディングアイコン画像読み込み
                        RoadIndicatorTextureForSmall();
                        RoadIndicatorTextureForBig();
                }

                /// <summary>
                /// OnGUI runs once per GUI event, which can be several times a frame. Drawing
                /// happens on every event, but the animation advances only on Repaint, so deltaTime
                /// is added once per frame.
                /// </summary>
                void OnGUI()
                {
                        if (isShowIndicator) {
                                DrawIndicator();  // ローディングインディケータ描画
                                if (Event.current.type == EventType.Repaint) {
                                        UpdateIndicatorAnimation();  // インディケータアニメーション更新            
                                }
                        }
                }

                #region パブリックメソッド

                /// <summary>
                /// ファイルロードの読み込み処理
                /// </summary>
                /// <param name="path">ファイルパス</param>
                public Object Load(string path)
                {
                        // A null result for a missing path is stored too, so later calls return
                        // null without trying Resources again.
                        if (objectDictionary.ContainsKey(path) == false) {
                                objectDictionary[path] = Resources.Load(path);
                        }
                        return objectDictionary[path];
                }

                /// <summary>
                /// This caches under the path and the type, apart from the untyped Load, so a path
                /// loaded as one type is loaded again when asked for as another.
                /// </summary>
                public T Load<T>(string path) where T : Object
                {
                        string key = path + "|" + typeof(T).FullName;
                        if (objectDictionary.ContainsKey(key) == false) {
                                objectDictionary[key] = Resources.Load<T>(path);
                        }
                        return (T)objectDictionary[key];
                }

                /// <summary>
                /// Resetting the timer and frame makes every show start at the first frame. It also
                /// keeps the index in range when the type changes.
                /// </summary>
                public void ShowLoadingIndicator(IndicatorType type = IndicatorType.Big, IndicatorPosition pos = IndicatorPosition.Center)
                {
                        isShowIndicator = true;

                        indicatorTimer = 0;
                        indicatorTextureIndex = 0;

                        indicatorType = type;
                        indicatorPosition = pos;

                }

                /// <summary>
                /// Only stops drawing. The timer and frame keep their values until the next
                /// ShowLoadingIndicator resets them.
                /// </summary>
                public void HiddenLoadingIndicator()
                {
                        isShowIndicator = false;
                }

                #endregion

                #region プライベートメソッド


                /// <summary>
                /// ローディングインディケーター用画像読み込み
                /// </summary>
                private void RoadIndicatorTextureForSmall()
                {
                        string[] paths = new string[]
                        {
                                "Textures/LoadingIndicator/Small/LoadingSmall_0",
                                "Textures/LoadingIndicator/Small/LoadingSmall_1",
                                "Textures/LoadingIndicator/Small/LoadingSmall_2",
                                "Textures/LoadingIndicator/Small/LoadingSmall_3",
                                "Textures/LoadingIndicator/Small/LoadingSmall_4",
                                "Textures/LoadingIndicator/Small/LoadingSmall_5",
                                "Textures/LoadingIndicator/Small/LoadingSmall_6",
                                "Textures/LoadingIndicator/Small/LoadingSmall_7",
                                "Textures/LoadingIndicator/Small/LoadingSmall_8",
                                "Textures/LoadingIndicator/Small/LoadingSmall_9",
                                "Textures/LoadingIndicator/Small/LoadingSmall_10",
                                "Textures/LoadingIndicator/Small/LoadingSmall_11"

                        };
                
                        // Each result is added even when the load gives null, so the list always
                        // holds one entry per path and the shared index stays in range.
                        foreach (string t in paths) {
                                var texture = Resources.Load(t, typeof(Texture2D)) as Texture2D;
                                indicatorSmallTextures.Add(texture);
                        }
                }
                /// <summary>
                /// ローディングインディケーター用画像読み込み
                /// </summary>
                private void RoadIndicatorTextureForBig()
                {
                        string[] paths = new string[]
                        {
                                "Textures/LoadingIndicator/Big/LoadingBig_0",
                                "Textures/LoadingIndicator/Big/LoadingBig_1",
                                "Textures/LoadingIndicator/Big/LoadingBig_2",
                                "Textures/LoadingIndicator/Big/LoadingBig_3",
                                "Textures/LoadingIndicator/Big/LoadingBig_4",
                                "Textures/LoadingIndicator/Big/LoadingBig_5",
                                "Textures/LoadingIndicator/Big/LoadingBig_6",
                                "Textures/LoadingIndicator/Big/LoadingBig_7",
                                "Textures/LoadingIndicator/Big/LoadingBig_8",
                                "Textures/LoadingIndicator/Big/LoadingBig_9",
                                "Textures/LoadingIndicator/Big/LoadingBig_10",
                                "Textures/LoadingIndicator/Big/LoadingBig_11"
                        };
                
                        foreach (string t in paths) {
                                var texture = Resources.Load(t, typeof(Texture2D)) as Texture2D;
                                indicatorBigTextures.Add(texture);
                        }
                }


                /// <summary>
                /// Picks the frame at the shared index from the list for the current type and draws
                /// it as a square at the computed position.
                /// </summary>
                private void DrawIndicator()
                {
                        float size = indicatorType == IndicatorType.Big ? 128 : 64;
                        Texture2D tex = indicatorType == IndicatorType.Big ? indicatorBigTextures[indicatorTextureIndex] : indicatorSmallTextures[indicatorTextureIndex];
                        Vector2 drawPosition = CalcIndicatorDrawPosition();
                        // GUI.depth orders this script's GUI against other scripts, and lower
                        // values draw on top.
                        GUI.depth = 0;
                        GUI.DrawTexture(new Rect(drawPosition.x, drawPosition.y, size, size), tex);
                }

                private void UpdateIndicatorAnimation()
                {
                        indicatorTimer += Time.deltaTime;
                        // The timer goes back to 0 instead of being reduced by the interval. At
                        // most one frame advances per repaint, and any leftover time is dropped.
                        if (INDICATOR_ANIMATION_SPEED <= indicatorTimer) {
                                indicatorTimer = 0;
                                indicatorTextureIndex++;
                                int count = indicatorType == IndicatorType.Big ? indicatorBigTextures.Count : indicatorSmallTextures.Count;
                                // Wraps to the first frame after the last one; for example, index
                                // 12 with 12 textures becomes 0.
                                if (count <= indicatorTextureIndex) {
                                        indicatorTextureIndex = 0;
                                }
                        }
                }

                /// <summary>
                /// Returns the indicator's top-left corner in GUI coordinates, where y grows
                /// downward from the top edge.
                /// </summary>
                private Vector2 CalcIndicatorDrawPosition()
                {
                        Vector2 descriptPosition = default;
                        descriptPosition.x = 0;
                        descriptPosition.y = 0;
                        float size = indicatorType == IndicatorType.Big ? 128 : 64;

                        switch ( indicatorPosition ) {
                        case IndicatorPosition.Center:
                                {
                                        // Example at 1920x1080 with Big: x = 960 - 64 = 896 and y
                                        // = 540 - 64 = 476.
                                        descriptPosition.x = Screen.width / 2f - size / 2;
                                        descriptPosition.y = Screen.height / 2f - size / 2;
                                }
                                break;
                        case IndicatorPosition.LeftUp:
                                {
                                        descriptPosition.x = 0;
                                        descriptPosition.y = 0;
                                }
                                break;
                        case IndicatorPosition.RightUp:
                                {
                                        descriptPosition.x = Screen.width - size;
                                        descriptPosition.y = 0;
                                }
                                break;
                        case IndicatorPosition.LeftDown:
                                {
                                        descriptPosition.x = 0;
                                        // The down positions subtract the size from the screen
                                        // height because GUI y is measured from the top.
                                        descriptPosition.y = Screen.height - size;
                                }
                                break;
                        case IndicatorPosition.RightDown:
                                {
                                        descriptPosition.x = Screen.width - size;
                                        descriptPosition.y = Screen.height - size;
                                }
                                break;
                        }


                        return descriptPosition;
                }

                #endregion
        }
}
