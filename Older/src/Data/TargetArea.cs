namespace FensaLia.Data
{
    /// <summary>
    /// The area of an AddEffect: Self (no area attribute) touches only the user; a larger value is
    /// the radius around it.
    /// </summary>
    public static class TargetArea
    {
        public const int Self = 0;
    }
}
