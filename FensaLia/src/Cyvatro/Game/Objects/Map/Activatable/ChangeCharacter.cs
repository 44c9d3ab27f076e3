/*
 * Map object that offers a single Enter button while the player stands at it and gives itself a
 * fixed title. It does not override Activate, so a press on that button goes through the base
 * ActivatableObject handling.
 */
using JalbeVia.Data;

using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.UI;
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

public class ChangeCharacter : ActivatableObject
{
	public ChangeCharacter(GameObjectData data) : base(data)
	{
		Title = "Change Character";
	}

	/// <summary>
	/// The array is shared by every instance, and the trailing 0 is the button index that Activate
	/// receives when Enter is pressed.
	/// </summary>
	private static readonly Button[] _altButtons = { new Button("Enter", null, 0) };

	public override Button[] GetButtons()
	{
		return _altButtons;
	}
}
