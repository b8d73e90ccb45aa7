using System;
using UnityEngine;

namespace Belmera.Utils
{
    [Serializable]
    public class ValueComparer
    {
        public enum ComparisonType
        {
            Equal,
            NotEqual,
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual
        }

        [SerializeField] private ComparisonType _comparison;
        [SerializeField] private float _value;

        public float Value => _value;

        public bool IsValidValue(float value)
        {
            switch (_comparison)
            {
                case ComparisonType.Equal:
                    return Mathf.Approximately(value, _value);
                case ComparisonType.NotEqual:
                    return !Mathf.Approximately(value, _value);
                case ComparisonType.Less:
                    return value < _value;
                case ComparisonType.LessOrEqual:
                    return value <= _value;
                case ComparisonType.Greater:
                    return value > _value;
                case ComparisonType.GreaterOrEqual:
                    return value >= _value;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
