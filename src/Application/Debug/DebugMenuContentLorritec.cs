/*
 * On each push, switches the "DebugLog" child under "DebugCanvas" to the opposite of its current
 * active state in the hierarchy.
 */
using UnityEngine;

namespace Game.Application.Debug
{
    public class DebugMenuContentLorritec : MonoBehaviour
    {
        public void OnPush()
        {
            Push();
        }

        private void Push()
        {
            var root = GameObject.Find("DebugCanvas").transform;
            GameObject go = root.FindChild("DebugLog").gameObject;
            go.SetActive(!go.activeInHierarchy);
        }
    }
}
