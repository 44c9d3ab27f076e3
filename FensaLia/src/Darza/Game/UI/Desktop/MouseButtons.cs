namespace FensaLia.Darza.Game.UI.Desktop
{
    /// <summary>
    /// Button numbers taken by Scene.GetMouseDown, GetMouseUp and GetMouseHeld (0 is the left
    /// button).
    /// </summary>
    public static class MouseButtons
    {
        public const int LEFT = 0;
    }
}
