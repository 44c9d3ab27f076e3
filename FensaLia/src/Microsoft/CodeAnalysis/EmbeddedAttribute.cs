#pragma warning disable
#nullable enable

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that a type has been synthesized. i.e. Not available in source.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
