/*
 * Holds one reading of a finger, mouse button or key for a single frame. MultiTouchDevice builds
 * these readings and gesture detectors read them.
 */
using UnityEngine;

namespace Game.System
{
        public class CustomInput
        {
                //指のID
                public int TouchId{get;set;}

                //指の画面上の座標
                public Vector3 ScreenPosition{get;set;}

                //指の移動値（前回呼出し時からの移動値）
                public Vector3 DeltaPosition{get;set;}

                //処理時間
                public float Time{get;set;}

                //経過時間
                public float DeltaTime{get;set;}

                //一回のUpdate内で処理するため
                public bool IsDrag{get;set;}
                /// <summary>
                /// MultiTouchDevice sets at most one of IsDrag, IsUp and IsDown on each reading,
                /// and may set none of them.
                /// </summary>
                public bool IsUp{get;set;}
                public bool IsDown{get;set;}
        }
}
