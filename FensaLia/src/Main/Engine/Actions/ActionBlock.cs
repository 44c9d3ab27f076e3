/*
 * Defines four StepType easing choices, numbered 0 to 3, and a parameterless void delegate.
 */
using FensaLia.Main.Engine.Nodes;

namespace FensaLia.Main.Engine.Actions
{
    public enum StepType
    {
        linear = 0,
        easeInSin = 1,
        easeOutSin = 2,
        easeInOutSin = 3,
    }

    public delegate void ActionBlock();
}
