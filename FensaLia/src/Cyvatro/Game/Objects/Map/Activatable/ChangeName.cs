/*
 * Shows a name-change menu while the player is at this object and slides it away when they leave.
 * Enter replaces any earlier menu with a new one that fades in and rises into place. Exit fades
 * the menu and lowers it, then detaches it once the move ends. RemovedFromWorld detaches it at
 * once. The object offers no buttons, so the menu is its only interface.
 */
using JalbeVia.Data;
using JalbeVia.Structures;

using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Menus;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Game;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using WelleMex.Packets;
using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

using Newtonsoft.Json.Linq;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class ChangeName : ActivatableObject
{
	private ChangeNameMenu _menu;

	public ChangeName(GameObjectData data) : base(data)
	{
		Title = "";
	}

	public override void Enter()
	{
		// Dropping the old menu first means a quick re-entry cannot leave two menus stacked in the
		// UI.
		_menu?.RemoveFromParent();
		_menu = null;

		_menu = new ChangeNameMenu(Scene.Size, GameId)
		{
			Layer = 1000,
			Origin = new Vector2(0.5f, 1),
			ParentAnchor = new Vector2(0.5f, 0.9f),
			Position = new Vector3(0, -10, 0),
			Alpha = 0
		};

		_menu.RunAction(NodeAction.Sequence(
			NodeAction.FadeIn(0.3f, duration: 1)
		));
		// This runs alongside the fade as a separate action, so the menu travels from Y -10 to Y 0
		// while it fades in.
		_menu.RunAction(NodeAction.Sequence(
			NodeAction.MoveYTo(_menu.Position.Y + 10, duration: 0.4f)
		));

		Scene.UI.AddChild(_menu);
	}

	public override void Exit()
	{
		_menu?.RunAction(NodeAction.Sequence(
			NodeAction.FadeOut(0.3f, StepModifier.EASE_OUT, 1)
		));
		// The removal is the last step of the move sequence, so the menu is detached only after it
		// has slid down. _menu itself stays set until the next Enter or RemovedFromWorld.
		_menu?.RunAction(NodeAction.Sequence(
			NodeAction.MoveYTo(_menu.Position.Y - 10, StepModifier.EASE_OUT, 0.3f),
			NodeAction.RemoveFromParent()
		));
	}

	public override void RemovedFromWorld(World world)
	{
		base.RemovedFromWorld(world);
		_menu?.RemoveFromParent();
		_menu = null;
	}

	private static readonly Button[] _altButtons = { };

	public override Button[] GetButtons()
	{
		return _altButtons;
	}
}
