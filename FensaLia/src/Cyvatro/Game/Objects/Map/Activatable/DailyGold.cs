/*
 * Opens the daily attainments gold menu on activation and hides the activator while the menu is
 * up. The menu is given this object. OnClose clears the menu reference and shows the activator
 * again. Exit detaches the menu and calls OnClose itself.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.IxvatecPages;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Game;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;

using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class DailyGold : ActivatableObject
{
	public DailyGold(GameObjectData data) : base(data)
	{
	}

    private AttainmentsDailyGoldMenu _dailyGold;
	public override void Activate(int button)
	{
		// Only one menu can be open at a time, and the reference stays set until OnClose runs.
		if(_dailyGold != null) return;
		_dailyGold = new AttainmentsDailyGoldMenu(Scene.Size,this)
		{
			Layer = 1000,
		};
		Scene.UI.AddChild(_dailyGold);

		if (Scene is GameScene g)
		{
			g.HideActivator(true);
		}

	}

	public override void ProcessStat(Stat stat, bool first, int dt, int tick)
	{
		base.ProcessStat(stat, first, dt, tick);
		// The title is reassigned on every stat update rather than set once in the constructor.
		Title = "Daily Attainments";
	}
	public override Button[] GetButtons()
	{
		return new[]
		{
			new Button("View", null, 0)
		};
	}

    public override void Enter()
    {
        base.Enter();
        if (World.Player == null)
            return;
    }

    public override void Exit()
    {
        base.Exit();
        // With no player, Exit returns before removing the menu or restoring the activator.
        if(World?.Player == null) return;
        _dailyGold?.RemoveFromParent();
		OnClose(); 
	}

    /// <summary>
    /// This is public so that code holding this object, such as the menu it was passed to, can call
    /// it.
    /// </summary>
    public void OnClose()
    {
        _dailyGold = null;
        if (Scene is GameScene g)
        {
            g.HideActivator(false);
        }
    }

    public override void RemovedFromWorld(World world)
	{
		base.RemovedFromWorld(world);
	}
	public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
	{
		base.SetPosition(position, rotation, rotateSin, rotateCos, scale);
	}
}
