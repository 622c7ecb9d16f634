/*
 * Holds one named flag value of a FlagType, together with a default it can be reset to, and
 * converts between that value and an int. Int flags map directly, and Bool flags map through 1 and
 * 0. For any other type, the setter stores 0 and the getter returns -1.
 */
using UnityEngine;

using Game.Application.UI;

namespace Game.Application {
    public class Flag {
        public Flag(Application.Common.FlagType type, string name, object value, object defaultValue, bool isReset) {
            Type = type;
            Name = name;
            Value = value;
            DefaultValue = defaultValue;
            IsReset = isReset;
        }
		public Application.Common.FlagType Type { get; set; }
        public string Name { get; set; }
		public object Value { get; set;}
        public object DefaultValue { get; set; }
		public bool IsReset { get; set; }
		

        public void UpdateValue(object value) {
            Value = value;
        }

        public void ResetPrestige() {
            // Only flags marked IsReset return to DefaultValue; all others keep their value.
            if (IsReset) Value = DefaultValue;
        }
		
		public void SetIntValue(int value) {
			if (Type == global::Game.Application.Common.FlagType.Int) {
				Value = value;
			} else if (Type == global::Game.Application.Common.FlagType.Bool) {
				// Only exactly 1 becomes true; 0, 2 or -1 all store false.
				Value = 1 == value ? true : false;
			} else {
				Value = 0;
			}
		}
		
		public int GetIntValue() {
			if (Type == global::Game.Application.Common.FlagType.Int) {
				// The casts unbox, so an Int flag's Value must hold a boxed int and a Bool flag's
				// Value a boxed bool, or the cast throws an InvalidCastException.
				return (int)Value;
			} else if (Type == global::Game.Application.Common.FlagType.Bool) {
				return (bool)Value ? 1 : 0;
			} else {
				return -1;
			}
		}
    }
}
