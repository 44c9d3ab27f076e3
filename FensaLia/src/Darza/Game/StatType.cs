namespace FensaLia.Darza.Game
{
    /// <summary>
    /// Kinds of stat label that GameFormats.StatColor colours.
    /// </summary>
    public enum StatType
    {
        HPMP
    }
}
