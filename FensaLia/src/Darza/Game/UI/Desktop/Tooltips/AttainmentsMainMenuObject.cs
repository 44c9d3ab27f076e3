/*
 * Declares an empty marker class with no fields or behavior, so instances can only be told apart
 * by their identity.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using DesktopTooltips = FensaLia.Graphics.Data;
using FensaLia.Graphics;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class AttainmentsMainMenuObject
    {
        public AttainmentsMainMenuObject()
        {
        }
    }
}
