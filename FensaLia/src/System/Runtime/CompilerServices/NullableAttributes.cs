#pragma warning disable
#nullable enable

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Looked up by the compiler under this full name, so the namespace and type name must stay
    /// exactly as declared.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter |
        AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        // This encodes information about the C# nullable ? type,
        // per compiler spec section 5.2.5.
        // It should be emitted by the C# compiler where there is `?` type annotation.
        // When information for byte, short, int and long is available, it is encoded as an array:
        // - for `byte? a`, we encode `[1]`
        // - for `object?[] a`, we encode `[1, 0]`
        // - for `Dictionary<string?, object?>?[][]`, we encode `[1, 1, 0, 2, 1, 0]` (it's essentially a flattened preorder tree walk)
        // When short-hand can be used for a type (either byte? or Type?) and subsequent bytes have same value, they are elided (per 9.1).
        // - for `string?[]` we encode `[1]` and not `[1, 1]` (see 9.1.2)
        // - for `Dictionary<string?, object?>?[]` we encode `[1, 1, 0, 2]` (see 9.1.7)
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Single-byte form: one flag covers the whole type, the shorthand described above.
        /// </summary>
        public NullableAttribute(byte value)
        {
            NullableFlags = new byte[] { value };
        }

        /// <summary>
        /// Stores the caller's array itself, not a copy, so later changes to that array show
        /// through NullableFlags.
        /// </summary>
        public NullableAttribute(byte[] value)
        {
            NullableFlags = value;
        }
    }

    /// <summary>
    /// Sets the default flag for everything inside the annotated type or method; a
    /// NullableAttribute on a member overrides it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        // This attribute is used as shorthand to encode nullable flags of the same value (byte? or Type?), to save metadata size (per 9.1).
        public readonly byte Flag;

        /// <summary>
        /// Flag uses the same byte encoding as NullableFlags.
        /// </summary>
        public NullableContextAttribute(byte value)
        {
            Flag = value;
        }
    }
}
