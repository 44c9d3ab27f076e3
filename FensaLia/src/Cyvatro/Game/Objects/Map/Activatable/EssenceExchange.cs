/*
 * Opens the essences menu on activation and hides the activator until the menu goes away.
 * RemoveMenu detaches the menu, clears the reference and shows the activator again. Exit calls
 * RemoveMenu, and LateUpdate also calls it once it finds the menu has lost its parent.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.IxvatecPages;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;

using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class EssenceExchange : ActivatableObject
{
	private EssencesMenu _menu;
	private static readonly Button[] Buttons = new[] { new Button("Open", null, 0) };

	public EssenceExchange(GameObjectData data) : base(data)
	{
		Title = "Essence Exchange";
	}

	public override void Activate(int button)
	{
		// Only one menu can be open at a time.
		if (_menu != null) return;
		_menu = new EssencesMenu(Scene.Size)
		{
			Layer = 1000,
		};
		Scene.UI.AddChild(_menu);

		if (Scene is GameScene g) {
			g.HideActivator(true);
		}
	}

    public override void Exit()
    {
        base.Exit();
		RemoveMenu();
    }

    public override Button[] GetButtons()
	{
		return Buttons;
	}

	private void RemoveMenu()
	{
		if (_menu != null) {
			// The null-conditional lets removal run even when the object is no longer in a scene.
			Scene?.UI.RemoveChild(_menu);
			_menu = null;
		}
		if (Scene is GameScene g)
		{
			g.HideActivator(false);
		}
	}
	public override void LateUpdate(ClientTime time)
	{
		base.LateUpdate(time);
		// This catches a menu that was detached by other code, so the reference is cleared and the
		// activator restored.
		if (_menu != null && _menu.Parent == null) {
			RemoveMenu();
		}
	}
}
