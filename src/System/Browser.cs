/*
 * Wraps Unity's Application.OpenURL in a static method and passes the given URL on unchanged.
 */
using UnityEngine;

namespace Game.System
{
        public class Browser {

                //値渡し
                //テキストが長いと挙動に問題が出たのでこれ使ってる
                public static void OpenURL(string url)
                {		
                        UnityEngine.Application.OpenURL(url);
                }
        }
}
