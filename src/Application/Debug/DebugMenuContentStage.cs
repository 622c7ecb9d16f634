/*
 * Asks the StageScene on the "Scene" object to skip ahead by the inspector-set SkipNum stages
 * through DebugSkipStage. The object is looked up on every push, so it must exist at that moment.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Application.Common;
using Game.Application.Event;
using Game.Application.Param;

namespace Game.Application.Debug
{
    /// <summary>
    /// デバッグ用機能：注目ステージ飛ばし
    /// </summary>
    public class DebugMenuContentStage : MonoBehaviour
    {
        [SerializeField]
        private int SkipNum;

        public void OnPush()
        {
            Push();
        }

        private void Push()
        {
            GameObject.Find("Scene").GetComponent<StageScene>().DebugSkipStage(SkipNum);        
        }
    }
}
