/*
 * Opens the character creation menu over the scene UI whenever the object is activated, passing
 * the menu this object's GameId. Every button index does the same thing.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes.Actions;

using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class CreateCharacter : ActivatableObject
{
	public CreateCharacter(GameObjectData data) : base(data)
	{
	}

	public override void Activate(int button)
	{
		// Without a scene there is no UI to attach the menu to, so activation does nothing.
		if (Scene == null) {
			return;
        }
		CreateCharacterMenu menu = new(Scene.Size, GameId)
		{
			Layer = 1000,
		};
		Scene.UI.AddChild(menu);
	}
}
