namespace FensaLia.Main.Src.GameObjects
{
    /// <summary>
    /// Animation slots of a character that an action sets anew: the frame speed index and
    /// animation frame the attack restarts from.
    /// </summary>
    public static class Dirty
    {
        public const int Attack = 0;
    }
}
