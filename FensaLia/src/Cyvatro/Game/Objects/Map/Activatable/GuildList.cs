/*
 * Shows the guild list menu on activation and hides the activator while the menu is open. The menu
 * is handed CloseMenu, which only shows the activator again. Exit detaches the menu and also calls
 * CloseMenu. The View button is offered only when the local player has a guild name.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Desktop.Menus;
using FensaLia.Darza.Game.UI.Menus;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Game;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

using Newtonsoft.Json.Linq;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class GuildList : ActivatableObject
{
	private GuildListMenu _menu;
	public GuildList(GameObjectData data) : base(data)
	{
	}

	public override void Activate(int button)
	{
		// Each press assigns a newly built menu to _menu.
		_menu = new GuildListMenu(Scene.Size)
		{
			Layer = 9999,
			CloseMenu = CloseMenu
		};
		Scene.UI.AddChild(_menu);

		if (Scene is GameScene g) {
			g.HideActivator(true);
		}
	}

	public override void Exit()
	{
		_menu?.RemoveFromParent();
		_menu = null;

		// This runs even if no menu was opened; in that case it simply shows the activator.
		CloseMenu();
	}

	public override void RemovedFromWorld(World world)
	{
		base.RemovedFromWorld(world);
	}

	private void CloseMenu()
	{
		if (Scene is GameScene g) {
			g.HideActivator(false);
		}
	}
    public override Button[] GetButtons()
    {
		// Without a guild name the activator receives no buttons, so View is not offered.
		if(string.IsNullOrEmpty(Player.MyGuildName)) {
			return new Button[] {};
        }
        return new[]
        {
	        new Button("View", null, 0)
        };
    }
}
