/*
 * Component whose only method, Awake, is empty, so it adds no behaviour of its own.
 */
using UnityEngine;

namespace Game.System
{
    public class ReleasingMemory : MonoBehaviour
    {

        void Awake()
        {
        }
    }
}
