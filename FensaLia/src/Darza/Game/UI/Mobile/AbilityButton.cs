/*
 * Placeholder button bound to an ability slot, drawn with the generic slot-type sprite.
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Darza.Game.UI.Mobile
{
	public class AbilityButton : PlaceholderButton
	{
		public AbilityButton(float size, Slot slot) : base(size, SlotTypeSprites.Generic, slot)
		{
		}
	}
}
