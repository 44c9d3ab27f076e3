/*
 * Collects a character's appearance, eight base stats, four equipment slots, killer, glory, name
 * and revive cost from server stats, and shows them in a menu while the player is at the object.
 * ProcessStat stores each value. Glory and name also rebuild the label and swap the object's data,
 * sprites and size to the type that GravestoneType picks for the glory. Cost builds the revive
 * button. Enter creates the menu from whatever values are held at that moment and animates it in.
 * Exit animates it out before removing it, and leaving the scene removes it at once.
 */
using System;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Menus;
using static FensaLia.Darza.Game.UI.ObjectActivator;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using WelleMex;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;

using Microsoft.Xna.Framework;

using JalbeVia.Structures;

namespace FensaLia.Cyvatro.Game.Objects.Map.Activatable;

public class DeathDisplay : ActivatableObject
{
	/// <summary>
	/// These start at -1 until the matching stat arrives, and the menu receives whatever value is
	/// held when Enter runs. _type starts at 0.
	/// </summary>
	private short _type;
	private short _skin = -1;
	private short _mask1 = -1;
	private short _mask2 = -1;

	private short _maxHp;
	private short _maxMp;
	private short _attack;
	private short _armor;
	private short _dexterity;
	private short _speed;
	private short _vitality;
	private short _wisdom;

	/// <summary>
	/// This stays at -1 until COST arrives, and the same stat also builds the revive button.
	/// </summary>
	private int _cost = -1;

	private DeathDisplayMenu _menu;

	/// <summary>
	/// The array is indexed by slot, from EQUIP_0 to EQUIP_3. A slot with no stat keeps the default
	/// Item value.
	/// </summary>
	private readonly Item[] _equips = new Item[4];

	private short _killer = -1;
	/// <summary>
	/// UpdateLabel does nothing while this is -1. A name that arrives before glory therefore shows
	/// no label until glory comes in.
	/// </summary>
	private int _glory = -1;
	private string _name = "";
	/// <summary>
	/// This is null until COST arrives, which makes GetButtons fall back to the empty array.
	/// </summary>
	private Button[] _button;

	public DeathDisplay(GameObjectData data) : base(data)
	{
		Title = "";
	}

	public override void ProcessStat(Stat stat, bool first, int dt, int tick)
	{
		base.ProcessStat(stat, first, dt, tick);

		switch (stat.Type) {
			default:
				// Equipment stats reach the default branch. The offset from EQUIP_0 gives the
				// slot, for example EQUIP_2 maps to index 2, which assumes the four EQUIP values
				// are consecutive.
				if (stat.Type >= StatsType.EQUIP_0 && stat.Type <= StatsType.EQUIP_3) {
					_equips[stat.Type - StatsType.EQUIP_0] = (Item)stat.Value;
				}
				break;
			case StatsType.GR_SKIN:
				_skin = (short)stat.Value;
				break;
			case StatsType.GR_OUTFIT1:
				_mask1 = (short)stat.Value;
				break;
			case StatsType.GR_OUTFIT2:
				_mask2 = (short)stat.Value;
				break;
			case StatsType.GR_TYPE:
				_type = (short)stat.Value;
				break;
			case StatsType.GR_GLORY:
				_glory = (int)stat.Value;
				UpdateLabel();
				break;
			case StatsType.NAME:
				_name = (string)stat.Value;
				UpdateLabel();
				break;
			case StatsType.GR_KILLER:
				_killer = (short)stat.Value;
				break;
			case StatsType.COST:
				_cost = (int)stat.Value;
				// The button is rebuilt on each COST stat so its label shows the latest price. For
				// example, a cost of 50 reads "50 - Revive".
				_button = new[] {
					new Button($"{_cost} - Revive", TextureManager.GetSprite("Items", 1022), 0)
				};
				break;
			case StatsType.GR_MAXHP:
				_maxHp = (short)stat.Value;
				break;
			case StatsType.GR_MAXMP:
				_maxMp = (short)stat.Value;
				break;
			case StatsType.GR_ATTACK:
				_attack = (short)stat.Value;
				break;
			case StatsType.GR_ARMOR:
				_armor = (short)stat.Value;
				break;
			case StatsType.GR_DEXTERITY:
				_dexterity = (short)stat.Value;
				break;
			case StatsType.GR_SPEED:
				_speed = (short)stat.Value;
				break;
			case StatsType.GR_VITALITY:
				_vitality = (short)stat.Value;
				break;
			case StatsType.GR_WISDOM:
				_wisdom = (short)stat.Value;
				break;
		}
	}

	private void UpdateLabel()
	{
		// Both GR_GLORY and NAME call this method, so it waits until glory is known.
		if (_glory == -1) return;
		string nameStr = _name;
		// Names shorter than two characters get a leading space, so "A" gives " A\n12 Glory". An
		// empty or blank name drops the name line and gives just "12 Glory".
		if(_name.Length < 2) nameStr = " "+_name;
		AddLabel($"{(string.IsNullOrWhiteSpace(_name) ? "" : nameStr + "\n")}{_glory} Glory");
		// The glory value selects an object type, and that type's data replaces Data before the
		// sprites and size are reloaded. As a result, the object's look follows its glory.
		var _gloryType = GameNetworkingConstants.GravestoneType(_glory, out var glorySize);
		Data = DataManager.Data.Objects[_gloryType];
		LoadSprites(Data);
		SetSize(Data.GetSize());
	}

	private static readonly Button[] _altButtons = { };

	public override Button[] GetButtons()
	{
		// The array stays empty until a cost has been received.
		return _button ?? _altButtons;
	}

	/// <summary>
	/// A button press triggers no client-side action on this object.
	/// </summary>
	public override void Activate(int button)
	{
	}

	public override void Enter()
	{
		// This falls back to the local player's name when no NAME stat has arrived.
		string name = _name;
		if (string.IsNullOrEmpty(name)) {
			name = World.Shared.Player.Name;
		}
		// The stats are passed in this fixed order: max HP, max MP, attack, armor, dexterity,
		// speed, vitality, wisdom.
		short[] stats = new[] { _maxHp, _maxMp, _attack, _armor, _dexterity, _speed, _vitality, _wisdom };
		_menu = new DeathDisplayMenu(Scene.Size, name, GameId, _type, _skin, _mask1, _mask2, _killer, _equips, stats)
		{
			Layer = 20,
			Origin = new Vector2(0.5f, 1),
			ParentAnchor = new Vector2(0.5f, 0.9f),
			Alpha = 0
		};
		Scene.UI.AddChild(_menu);

		_menu.RunAction(NodeAction.Sequence(
			NodeAction.FadeIn(0.4f, duration: 1)
		));
		// The move runs alongside the fade as a separate action and takes the menu to Y 25. Exit
		// later moves it back to Y 0.
		_menu.RunAction(NodeAction.Sequence(
			NodeAction.MoveYTo(25, duration: 0.5f)
		));
	}
	/// <summary>
	/// When the object leaves a scene, the menu is dropped immediately without the Exit animation.
	/// </summary>
	protected override void OnRemoveFromScene(Nodes.Scene scene)
    {
        base.OnRemoveFromScene(scene);
		_menu?.RemoveFromParent();
		_menu = null;
    }

    public override void Exit()
	{
		// There is nothing to animate if Enter never ran or the menu was already removed with the
		// scene.
		if (_menu == null) return;
		// Removal is queued after the fade and a further 0.2 second wait. The move back to Y 0
		// runs in parallel.
		_menu.RunAction(NodeAction.Sequence(
			NodeAction.FadeOut(0.4f, StepModifier.EASE_OUT, 1),
			NodeAction.Wait(0.2f),
			NodeAction.RemoveFromParent()
		));
		_menu.RunAction(NodeAction.Sequence(
			NodeAction.MoveYTo(0f, StepModifier.EASE_OUT, 0.5f)
		));
	}
}
