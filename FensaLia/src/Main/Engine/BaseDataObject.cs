/*
 * Pairs a boxed value with a byte tag for its kind: String, Int or Bool.
 */
using System;

namespace FensaLia.Main.Engine
{
    public struct SavableData
    {
        public ValueTypes Type;
        public object Obj;
    }

    public enum ValueTypes : byte
    {
        String,
        Int,
        Bool,
    }
}
