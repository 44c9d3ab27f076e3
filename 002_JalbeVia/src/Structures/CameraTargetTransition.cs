namespace JalbeVia.Structures
{
    /// <summary>
    /// Implicit values from 0.
    /// </summary>
    public enum CameraTargetTransition
    {
        Pan,
        Fade
    }
}
