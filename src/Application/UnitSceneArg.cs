using UnityEngine;
using Game.System;

namespace Game.Application {
    /// <summary>
    /// 画面を遷移する引数管理クラス
    /// </summary>
    public class UnitSceneArg : SceneControlArg {
        /// <summary>
        /// 遷移種別（TransitionType）
        /// </summary>
        public enum TransitionType {
            /// <summary>
            /// None is the default for the constructor, so an argument built without a type carries
            /// no direction.
            /// </summary>
            None = 0,
            Back,
            Forward
        }

        /// <summary>
        /// 引数作成
        /// </summary>
        /// <param name="type">Type.</param>
        public UnitSceneArg(TransitionType type = TransitionType.None) {
            Type = type;
        }

        /// <summary>
        /// 遷移種別（TransitionType）
        /// </summary>
        public TransitionType Type {
            get;
            set;
        }
    }
}
