/*
 * Runs an enumerator on a new GameObject made just for it, so the work does not depend on the
 * caller staying alive. That object destroys itself when the enumerator finishes.
 */
using System.Collections;
using UnityEngine;

namespace Game.System.Utility
{

    public class GlobalCoroutine : MonoBehaviour
    {

        public static void Go(IEnumerator coroutine)
        {
            GameObject go = new GameObject();
            go.name = "GlobalCoroutine";
            GlobalCoroutine globalCoroutine = go.AddComponent<GlobalCoroutine>();

            if (globalCoroutine != null)
            {
                globalCoroutine.StartCoroutine(globalCoroutine.Do(coroutine));
            }
        }
        /// <summary>
        /// Advances src once per frame and ignores what it yields, so yielded wait objects and
        /// nested enumerators are not waited on.
        /// </summary>
        IEnumerator Do(IEnumerator src)
        {
            while (src.MoveNext())
            {
                yield return null;
            }
            Destroy(this.gameObject);
        }
    }
}
