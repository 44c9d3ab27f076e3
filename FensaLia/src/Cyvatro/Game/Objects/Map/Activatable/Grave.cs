/*
 * Lets the player pay respects at a grave for the price shown on its single button. Activate opens
 * one confirmation alert at a time. The alert's callback clears the reference and, on Ok, sends an
 * activation packet with the value "glory". Exit closes any open alert. The NAME stat sets the
 * label and a title built from the name's first word, and the ANIM stat drives the animation.
 */
using System;
using System.Linq;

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

public class Grave : ActivatableObject
{
    /// <summary>
    /// This holds the first space-separated word of the NAME stat.
    /// </summary>
    private string _name;
    private Alert _buyConfirmation;
    private readonly Button _goldButton;
    public Grave(GameObjectData data) : base(data)
    {
        Title = "Pay Respects";
        _goldButton = new Button("6", TextureManager.GetSprite("Items", 1023), 0);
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
        // Presses are ignored while a confirmation is already open.
        if (_buyConfirmation != null)
            return;

        _buyConfirmation = Alert.Present(
            Scene,
            "Purchase Confirmation",
            "Are you sure you want to pay respects?",
            (buttonId) => {
                // The reference is cleared for either answer, so the next press can open a new
                // alert.
                _buyConfirmation = null;
                if(buttonId == 0) {
                    Client.SendPacket(new GmActivateObject() {
                        ObjectId = GameId,
                        Value = "glory",
                        Position = World.Player.GamePoint,
                        Time = World.ClientTime
                    });
                }
            }, new[] { "Ok", "Cancel" }
        );

    }

    public override void Exit()
    {
        // Leaving closes the prompt and forgets it, so no alert outlives the visit.
        _buyConfirmation?.Close();
        _buyConfirmation = null;
    }

    public override void ProcessStat(Stat stat, bool first, int dt, int tick)
    {
        base.ProcessStat(stat, first, dt, tick);

        switch(stat.Type) {
            case StatsType.NAME:
                // Splitting on spaces keeps only the first word, so "Lord of Ash" gives "Lord" in
                // the title. The label still shows the full string.
                string graveName = ((string)stat.Value).Split(' ').FirstOrDefault();
                _name = graveName;
                AddLabel((string)stat.Value);
                Title = $"Pay Respects to {_name}";
                break;

            case StatsType.ANIM:
                // The server sends the animation index as a byte stat.
                SetAnimation((byte)stat.Value);
                break;

        }
    }
}
