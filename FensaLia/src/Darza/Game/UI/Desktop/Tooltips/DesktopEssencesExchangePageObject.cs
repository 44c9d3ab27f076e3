/*
 * Declares a class with only an empty parameterless constructor; it holds no state and does
 * nothing.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using JalbeVia.Structures;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class DesktopEssencesExchangePageObject
    {
        public DesktopEssencesExchangePageObject()
        {

        }
    }
}
