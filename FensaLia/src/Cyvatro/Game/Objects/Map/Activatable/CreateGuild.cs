/*
 * Switches between a guild creation menu and a leave-guild panel, depending on whether the local
 * player has a guild name. Enter only sets a flag. While that flag is set, Update checks
 * membership every frame; when the panel for the current state is missing, it removes the other
 * panel, builds the right one and clears the activator buttons. Activate asks for confirmation
 * before sending the leave command. Exit removes both panels and any open alert, and clears the
 * flag.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Desktop.Menus;
using FensaLia.Darza.Game.UI.Menus;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

using Newtonsoft.Json.Linq;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class CreateGuild : ActivatableObject
{
	/// <summary>
	/// A missing world or player counts as not being in a guild.
	/// </summary>
	private bool InGuild => !string.IsNullOrEmpty(World?.Player?.GuildName);
	private CreateGuildMenu _menu;
	private LeaveGuildDisplay _leaveGuild;
	private static readonly Button[] LeaveGuildButtons = new[]
	{
		new Button("Leave Guild", null, 0)
	};
	private Alert _currentAlert;
	/// <summary>
	/// Enter sets this and Exit clears it. Update builds no panels while it is false.
	/// </summary>
	private bool _entered;


	public CreateGuild(GameObjectData data) : base(data)
	{
		Title = "";
	}

	public override void Enter()
	{
		_entered = true;
	}

	public override void Update(ClientTime time)
	{
		base.Update(time);
		if (!_entered)
			return;
		if (InGuild) {
			// The panel is built only when it is missing, so this branch runs once per change of
			// membership. If GuildName later becomes empty, the else branch replaces this panel
			// with the creation menu.
			if (_leaveGuild == null) {
				_menu?.RemoveFromParent();
				_menu = null;
				_leaveGuild = new LeaveGuildDisplay(Scene.Size, World.Player.GuildName, World.Player.GuildRank)
				{
					Layer = 1000,
					Origin = new Vector2(0.5f, 1),
					ParentAnchor = new Vector2(0.5f, 0.9f)
				};
				Scene.UI.AddChild(_leaveGuild);
				(Scene as GameScene).GetActivator()?.ClearButtons();
			}
		}
		else {
			if (_menu == null) {
				_leaveGuild?.RemoveFromParent();
				_leaveGuild = null;
				_menu = new CreateGuildMenu(Scene.Size, GameId)
				{
					Layer = 1000,
					Origin = new Vector2(0.5f, 1),
					ParentAnchor = new Vector2(0.5f, 0.9f)
				};
				Scene.UI.AddChild(_menu);
				(Scene as GameScene).GetActivator()?.ClearButtons();
			}
		}
	}

	public override void Activate(int button)
	{
		// Presses are ignored while a confirmation is already open.
		if (_currentAlert == null) {
			_currentAlert = Alert.Present(Scene, "Leave Guild Confirmation", "Are you sure you want to leave your guild?", OnAlertPressed, new[] { "Yes", "No" });
		}
	}

	private void OnAlertPressed(int buttonIndex)
	{
		if (buttonIndex == 0) {
			CharacterActions.SendCommand("leave", "");
		}
		// The alert is cleared for either answer, so a later press can open a new one.
		_currentAlert = null;
	}

	public override void Exit()
	{
		_menu?.RemoveFromParent();
		_menu = null;

		_leaveGuild?.RemoveFromParent();
		_leaveGuild = null;

		_currentAlert?.Close();
		_currentAlert = null;

		_entered = false;
	}

	public override Button[] GetButtons()
	{
		// Outside a guild there is nothing to leave, so the activator gets no buttons.
		if (!InGuild) {
			return new Button[] {};
		}

		return LeaveGuildButtons;
	}
}
