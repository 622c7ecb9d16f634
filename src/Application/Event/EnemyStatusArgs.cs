/*
 * Event data for enemy events: the kind (spawned, despawned or damaged), the enemy type, its
 * attribute, whether it is a bonus, and a damage amount. The constructor sets all five values
 * once, and the private setters keep them fixed. Damage is a BigInteger, so it is not limited to
 * the range of int or long.
 */
using System;
using System.Numerics;
using Game.Application;
using Game.Application.Common;

namespace Game.Application.Event
{
    /// <summary> エネミー関連のイベント </summary>
    public class EnemyStatusArgs : EventArgs
    {
        #region Variable

        /// <summary> イベントの種類 </summary>
        public enum EventKind
        {
            Spawned,
            Despawned,
            Damaged,
        }

        /// <summary> イベントの種類 </summary>
        public EventKind Event { get; private set; }

        /// <summary> エネミーの種類 </summary>
        public EnemyType Type { get; private set; }

        /// <summary> 属性 </summary>
        public AttributeType Attribute { get; private set; }

        /// <summary> ボーナス </summary>
        public bool IsBonus { get; private set; }

        /// <summary> ダメージ </summary>
        public BigInteger Damage { get; private set; }


        #endregion

        #region Method
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EnemyStatusArgs(EventKind eventKind, EnemyType type, AttributeType attribute, bool isBonus, BigInteger damage)
        {
            this.Event = eventKind;
            this.Type = type;
            this.Attribute = attribute;
            this.IsBonus = isBonus;
            // The constructor requires a damage value for every kind, including spawn and despawn.
            this.Damage = damage;
        }


        #endregion
    }

}
