/*
 * Represents a portal with an Enter button and, for most portal ids, a Call button. Enter sends an
 * activation packet. Call sends a chat line naming the portal, and _callTimer, counted down in
 * LateUpdate, limits this to one message every 5 seconds. The constructor can pop the portal in
 * with a scale animation, AddedToWorld picks the particle effect from its data, and stats set the
 * title and tag.
 */
using System.Collections.Generic;

using JalbeVia.Data;
using JalbeVia.Structures;

using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.UI;
using static FensaLia.Darza.Game.UI.ObjectActivator;

using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

using Newtonsoft.Json.Linq;

using FensaLia.Darza.Networking;
using FensaLia.Data;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class Portal : ActivatableObject
{
	/// <summary>
	/// This holds the seconds left before Call may send another chat message. Zero or less allows
	/// it.
	/// </summary>
	private float _callTimer;

	public Portal(GameObjectData data) : base(data)
	{
		// With the popin preference on, the portal starts at zero scale, overshoots to 1.2 over
		// 0.3 seconds, and eases back to 1.
		if (Prefs.popin) {
			Scale = Vector3.Zero;
			RunAction(NodeAction.Sequence(
				NodeAction.ScaleTo(1.2f, duration: 0.3f),
				NodeAction.ScaleTo(1f, StepModifier.EASE_OUT, 0.2f)
			));
		}

	}

	public override void AddedToWorld(World world)
	{
		base.AddedToWorld(world);


		// An empty Effect clears any earlier effect instead of looking one up.
		if (Data.Effect != "") {
			CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem(Data.Effect);

		} else {
			CurrentSkinEffect = null;
		}
	}

	public override void Activate(int button)
	{
		DarzaWindow.Broker.PlayHapticFeedbackShort();
		// Button 0 enters, and any other index is treated as Call.
		if (button == 0) {
			Client.SendPacket(new GmActivateObject() {
				ObjectId = GameId,
				Position = World.Player.GamePoint,
				Time = World.ClientTime
			});
		} else {
			// A Call inside the cooldown is dropped silently.
			if (_callTimer > 0)
				return;
			string portalName = Data.Id;
			// This strips the " Portal" suffix, so "Forest Portal" sends "Forest here!".
			if (portalName.EndsWith(" Portal")) {
				portalName = portalName.Replace(" Portal", "");
			}

			Client.SendPacket(new GmChat() {
				Text = portalName + " here!"
			});
			// This starts the 5 second cooldown that LateUpdate counts down.
			_callTimer = 5;
		}
	}

	/// <summary>
	/// This array is shared by every portal that allows Call, and index 1 reaches the Call branch
	/// in Activate.
	/// </summary>
	private static readonly Button[] _portalButtons = new[]
		{ new Button("Enter", null, 0), new Button("Call", null, 1) };

	public override Button[] GetButtons()
	{
		string portalId = Data.Id;
		// Ids in this list get only Enter. The list is compared against Data.Id, not the title set
		// from the NAME stat.
		var noCallButton = new List<string>
		{
			"Dominion Portal", "Storage Vault",
			"GM Jail Portal", "Easter Egg Hunt",
			"Storage Vault", "Guild Hall Portal", "Exit",
			"Guild Hall", "Portal"
		};

		if (noCallButton.Contains(portalId)) {
			return new Button[]
			{
				new Button("Enter", null, 0)
			};
		}

		return _portalButtons;
	}

	public override void ProcessStat(Stat stat, bool first, int dt, int tick)
	{
		base.ProcessStat(stat, first, dt, tick);

		switch (stat.Type) {
			case StatsType.NAME:
				Title = (string)stat.Value;
				break;

			case StatsType.USER:
				// The USER stat is stored as the node's tag.
				Tag = (string)stat.Value;
				break;

		}
	}

	public override void LateUpdate(ClientTime time)
	{
		base.LateUpdate(time);
		// Each frame subtracts its elapsed seconds. The timer may drop below zero, which Activate
		// treats as ready.
		if (_callTimer > 0)
			_callTimer -= time.ElapsedSec;
	}
}
