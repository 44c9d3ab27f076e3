using JalbeVia.Data;
using JalbeVia.Geometry;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;

namespace FensaLia.Darza.Game.UI;

/// <summary>
/// Item use piece of Slot.
/// </summary>
public partial class Slot
{
	/// <summary>
	/// Sends the use of this slot's item to the server and plays the item's use sound. An aimed
	/// use passes the aimed point; any other use (a tap, or the potion hotkey) targets the player's
	/// own position.
	/// </summary>
	public void Activate(GamePoint? target = null)
	{
		Player player = World.Shared?.Player;
		if (player == null || Item.IsBlank)
		{
			return;
		}

		GamePoint from = new(player.Position.X, player.Position.Y);

		Client.SendPacket(new GmUseItem
		{
			Time = World.Shared.ClientTime,
			SlotId = (byte)Id,
			From = from,
			Target = target ?? from
		});

		PlaySfx(SoundEffectAction.Use);
	}
}
