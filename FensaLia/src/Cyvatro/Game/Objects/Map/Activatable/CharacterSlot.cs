/*
 * Lets the player buy a character slot with one of two currencies. Activate maps the pressed
 * button to a currency key and a coloured cost string, then asks for confirmation. Only Yes sends
 * the activation packet, and that packet carries the key. ProcessStat writes the prices sent by
 * the server onto the two button labels.
 */
using System;

using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Alerts;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Game;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class CharacterSlot : ActivatableObject
{
	public CharacterSlot(GameObjectData data) : base(data)
	{
	}

	public override void Activate(int button)
	{
		string val = "";
		string costStr = "";
		// Button 0 pays with gold and button 1 with a character unlock. Any other index leaves
		// both strings empty, but the prompt is still shown.
		if (button == 0) {
			val = "gold";
			costStr = "<c#f6ca00>Gold<c/>";
		}
		else if (button == 1) {
			val = "character_unlocks";
			costStr = "a <c#4fb9cf>Character Unlock<c/>";
		}

		Alert.Present(
			Scene,
			"Purchase Confirmation",
			$"Are you sure you want to buy a characer slot for {costStr}?",
			(i) => {
				// Index 0 is "Yes" in the option array passed below. Choosing "No" sends nothing.
				if (i == 0) {
					Client.SendPacket(new GmActivateObject() {
						ObjectId = GameId,
						Value = val,
						Position = World.Player.GamePoint,
						Time = World.ClientTime
					});
				}
			},
			new[] { "Yes", "No" }
		);
	}

	public override void ProcessStat(Stat stat, bool first, int dt, int tick)
	{
		base.ProcessStat(stat, first, dt, tick);

		switch (stat.Type) {
			case StatsType.COST:
				// COST labels button 0 and CHAR_COST labels button 1, matching the currency order
				// used in Activate. For example, a COST of 500 shows "500" on the gold button.
				_buttons[0].SetText($"{stat.Value}");
				break;
			case StatsType.CHAR_COST:
				_buttons[1].SetText($"{stat.Value}");
				break;
		}
	}
}
