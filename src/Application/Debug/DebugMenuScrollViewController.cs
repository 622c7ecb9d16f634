/*
 * At start, creates one copy of each prefab in contents, in array order, and parents it under this
 * object; passing false keeps each copy's local layout values.
 */
using UnityEngine;

namespace Game.Application.Debug
{
    public class DebugMenuScrollViewController : MonoBehaviour
    {
        [SerializeField]
        RectTransform[] contents;

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < contents.Length; i++)
            {
                var go = Instantiate(contents[i]);
                go.transform.SetParent(transform, false);
            }
        }
    }
}
