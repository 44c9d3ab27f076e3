/*
 * Lets the player pay to raise this shrine's loot chance through a single priced button. Activate
 * shows at most one confirmation alert. On Ok it sends an activation packet with the value "gold",
 * and either answer clears the alert reference. Exit closes any open alert, and the ANIM stat
 * drives the shrine's animation.
 */
using System;

using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Graphics;
using FensaLia.Nodes.Actions;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;
using FensaLia.Darza.Game.Objects.Entities;
using static FensaLia.Darza.Game.UI.ObjectActivator;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class LootShrine : ActivatableObject
{
    /// <summary>
    /// This is non-null while a confirmation alert is open. It blocks further prompts until an
    /// answer or Exit clears it.
    /// </summary>
    private Alert _buyConfirmation;
    private readonly Button _goldButton;
    public LootShrine(GameObjectData data) : base(data)
    {
        Title = "Boost Dungeon Loot Chance by 10%";
        // The price label is set once here and no stat updates it.
        _goldButton = new Button("15", TextureManager.GetSprite("Items", 1022), 0);
    }

    public override Button[] GetButtons()
    {
        return new[]
        {
            _goldButton
        };
    }

    public override void Activate(int button)
    {
        // Presses are ignored while a confirmation is already on screen.
        if (_buyConfirmation != null)
            return;

        _buyConfirmation = Alert.Present(
            Scene,
            "Purchase Confirmation",
            "Are you sure you want level up this loot shrine?",
            (buttonId) => {
                // The reference is cleared first, whichever button was chosen, so the next press
                // can prompt again.
                _buyConfirmation = null;
                if(buttonId == 0) {
                    Client.SendPacket(new GmActivateObject() {
                        ObjectId = GameId,
                        Value = "gold",
                        Position = World.Player.GamePoint,
                        Time = World.ClientTime
                    });
                }
            }, new[] { "Ok", "Cancel" }
        );

    }

    public override void Exit()
    {
        // Walking away closes the prompt, so it does not stay on screen after the player leaves.
        _buyConfirmation?.Close();
        _buyConfirmation = null;
    }

    public override void ProcessStat(Stat stat, bool first, int dt, int tick)
    {
        base.ProcessStat(stat, first, dt, tick);

        switch(stat.Type) {
            case StatsType.ANIM:
                // The server sends the animation index as a byte stat.
                SetAnimation((byte)stat.Value);
                break;

        }
    }
}
