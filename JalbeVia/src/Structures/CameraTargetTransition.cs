namespace JalbeVia.Structures
{
    /// <summary>
    /// Implicit values from 0.
    /// </summary>
    public enum CameraTargetTransition
    {
        Pan,
        Fade,
        /// <summary>
        /// The camera moves to the new target at once.
        /// </summary>
        None
    }
}
