/*
 * Holds shared UI colors as static fields, each parsed from a hex value or built from RGB
 * components, for chat text, shield text, joystick and arrow elements, hover and mana.
 */
using Microsoft.Xna.Framework;
using JalbeVia;
using JalbeVia.Tools;

namespace FensaLia.Darza.Game.UI
{
    public class UIColors
    {
        public static Color AccentGray = ColorUtils.GetColor(0x3b404c);
        public static Color Gray = new Color(18, 20, 26);
        public static Color MoveJoystick = ColorUtils.GetColor("#0E3C7C");
        public static Color MoveArrow = ColorUtils.GetColor("#124d99");
        public static Color ShootArrow = ColorUtils.GetColor("#9E115C");

        // Colors
        public static Color TextLerp = ColorUtils.GetColor("#b3b3b3");


        //Chat text
        public static Color DungeonText = ColorUtils.GetColor("#775C87");
        public static Color BetaText = ColorUtils.GetColor("#775C87");
        /// <summary>
        /// Static initializers run in declaration order, so BetaText must stay above this line for
        /// the darkened copy to read its value.
        /// </summary>
        public static Color BetaDarkText = ColorUtils.DarkenColor(BetaText, 0.6f);

        //Shield text colors
        public static Color ShieldText = ColorUtils.GetColor("#CCB396");
        public static Color ShieldTextGlow = ColorUtils.GetColor("#ffecce");

        /// <summary>
        /// Alpha is 255, so only the lowered red component sets this apart from white.
        /// </summary>
        public static Color ActivatableHover = new Color(100, 255, 255, 255);
        public static Color Mana = ColorUtils.GetColor("#965285");
    }
}
