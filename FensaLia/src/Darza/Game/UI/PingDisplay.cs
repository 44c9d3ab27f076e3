/*
 * Shows the connection's ping as a coloured icon with hover text. Each late update it picks the
 * icon from Client.Ping, or shows the empty icon if Client.LastPing is stale.
 */
using System;
using FensaLia.Data;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI;

public class PingDisplay : SpriteNode {

	public PingDisplay(float height) : base(TextureManager.GetUI(FensaLia.Data.UI.PingGreen)) {
		Touchable = true;
		SampleState = SampleStates.Point;
		ScaleAspectHeight(height);
	}

	public override void LateUpdate(ClientTime time) {
		base.LateUpdate(time);
		Sprite newSprite;
		// If no ping has arrived for over 4 s, passing 401 forces the empty icon. The hover text
		// GetSprite set is then replaced with a fixed label.
		if ((DateTime.Now - Client.LastPing).TotalMilliseconds > 4000) {
			newSprite = GetSprite(401);
			HoverText = "400+ Ping";
		} else {
			newSprite = GetSprite((int) Client.Ping);
		}
		SetSprite(newSprite, false);
	}

	/// <summary>
	/// Picks a tier from the argument: above 400 is empty, 301–400 red, 101–300 yellow, and
	/// anything lower green. For example, 150 gives yellow. The hover text shows Client.Ping rather
	/// than the argument.
	/// </summary>
	public Sprite GetSprite(int ping) {
		if (ping > 400) {
			HoverText = string.Format("<c#827f80>{0}ms<c/>", (int) Client.Ping);
			return TextureManager.GetUI(FensaLia.Data.UI.PingEmpty);
		}
		if (ping > 300) {
			HoverText = string.Format("<c#aa1939>{0}ms<c/>", (int) Client.Ping);
			return TextureManager.GetUI(FensaLia.Data.UI.PingRed);
		}
		if (ping > 100) {
			HoverText = string.Format("<c#edd126>{0}ms<c/>", (int) Client.Ping);
			return TextureManager.GetUI(FensaLia.Data.UI.PingYellow);
		}
		HoverText = string.Format("<c#4aa828>{0}ms<c/>", (int) Client.Ping);
		return TextureManager.GetUI(FensaLia.Data.UI.PingGreen);
	}		
}
