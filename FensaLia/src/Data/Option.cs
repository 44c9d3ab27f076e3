/*
 * Wraps one typed setting stored in GameSettings under "o_" plus the option name. The value type
 * comes from the default's runtime type: int, bool and float map to their own kind, and anything
 * else is saved as a string. SetValue stores a changed value in memory and in GameSettings, then
 * raises OnValueChanged.
 */
using System;

namespace FensaLia.Data
{
    public class Option
    {
        private readonly ValueTypes _type;

        private readonly string _key;

        private static readonly Type _intType = typeof(int);
        private static readonly Type _boolType = typeof(bool);
        private static readonly Type _floatType = typeof(float);

        private object _value;

        public Option(Options option, object defaultValue)
        {
            _key = $"o_{option}";

            _type = ValueTypes.Bool;

            _value = defaultValue;

            _type = GetType(defaultValue);

            // The type must be set before loading, because LoadValue picks the getter from it. A
            // value already stored under the key replaces the default.
            _value = LoadValue(defaultValue);
        }

        public event Action<object> OnValueChanged;

        /// <summary>
        /// The cast unboxes, so T must match the stored type exactly; GetValue&lt;float&gt;() on an
        /// int option throws.
        /// </summary>
        public T GetValue<T>() {
            return (T)_value;
        }

        public object GetValue()
        {
            return _value;
        }

        public void SetValue(object value)
        {
            // Equals on a boxed value also compares the type, so setting the int 1 on a float
            // option that holds 1f counts as a change.
            if (_value.Equals(value)) return;

            _value = value;

            switch (_type)
            {
                case ValueTypes.Int:
                    // The value is converted to the option's type so the stored entry matches what
                    // LoadValue reads back.
                    GameSettings.setInt(_key, Convert.ToInt32(value));
                    break;

                case ValueTypes.Bool:
                    GameSettings.setBool(_key, Convert.ToBoolean(value));
                    break;

                case ValueTypes.String:
                    GameSettings.setString(_key, Convert.ToString(value));
                    break;

                case ValueTypes.Float:
                    GameSettings.setFloat(_key, Convert.ToSingle(value));
                    break;
            }

            OnValueChanged?.Invoke(value);
        }

        private ValueTypes GetType(object value)
        {
            Type _type = value.GetType();

            if (_intType.IsEquivalentTo(_type)) return ValueTypes.Int;

            if (_boolType.IsEquivalentTo(_type)) return ValueTypes.Bool;

            if (_floatType.IsEquivalentTo(_type)) return ValueTypes.Float;

            return ValueTypes.String;
        }

        private object LoadValue(object defaultValue)
        {
            switch(_type)
            {
                case ValueTypes.Int:
                    return GameSettings.getInt(_key, Convert.ToInt32(defaultValue));

                case ValueTypes.Bool:
                    return GameSettings.getBool(_key, Convert.ToBoolean(defaultValue));

                case ValueTypes.String:
                    return GameSettings.getString(_key, Convert.ToString(defaultValue));

                case ValueTypes.Float:
                    return GameSettings.getFloat(_key, Convert.ToSingle(defaultValue));

                default:
                    return defaultValue;
            }
        }
    }
}
