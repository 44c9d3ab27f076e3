/*
 * Flags that choose which characters text input takes.
 */
namespace FensaLia.Nodes;

using System;

[Flags]
public enum TextInputFlags
{
    /// <summary>
    /// All is 0 and sets no bits, so HasFlag(All) is true for any value.
    /// </summary>
    All = 0,
    Numbers = 1,
    Letters = 2,
    NumbersAndLetters = Numbers | Letters
}
