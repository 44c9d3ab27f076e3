namespace JalbeVia.Structures
{
    /// <summary>
    /// Implicit values from 0.
    /// </summary>
    public enum StepModifier
    {
        Linear,
        EaseInSin,
        EaseOutSin,
        EaseInEaseOut,
        BounceEaseIn,
        BounceEaseOut,
        EaseInSquare,
        EaseInCubic,
        EaseOutSquare,
        EaseOutCubic
    }
}
