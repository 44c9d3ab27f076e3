/*
 * Shows the player's name, guild, experience, health and mana bars and six stat values in a panel
 * that slides in from the right. The constructor builds each node at its resting position and
 * registers the sliding nodes through AddElement. AddElement records each node's resting X and
 * pushes it one tab width to the right. OnOpen and OnClose use those recorded X values to animate
 * the elements in or out, staggered by insertion order. While the tab is visible, LateUpdate
 * refreshes every text, colour and bar fill from the current player. All text labels are also
 * registered as draw-only objects on their own layer.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using WelleMex;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs {
	public class StatsTab : Tab {
		/// <summary>
		/// Holds the animation order. The constructor adds eleven nodes: name, guild, three bar
		/// backgrounds, three fills and three stat groups. Each node's index sets its stagger
		/// delay.
		/// </summary>
		private readonly List<Node> _elements = new List<Node>();
		/// <summary>
		/// Resting X of each element, captured before AddElement shifts it off screen.
		/// </summary>
		private readonly Dictionary<Node, float> _positions = new Dictionary<Node, float>();
		private readonly PlayerName _name;
		private readonly LabelNode _healthText;
		private readonly SpriteNode _healthBar;
		private readonly LabelNode _manaText;
		private readonly SpriteNode _manaBar;
		private readonly LabelNode _expText;
		private readonly SpriteNode _expBar;
		private readonly LabelNode _spd;
		private readonly LabelNode _dex;
		private readonly LabelNode _atk;
		private readonly LabelNode _arm;
		private readonly LabelNode _wis;
		private readonly LabelNode _vit;
		private readonly GuildDisplay _guild;
		/// <summary>
		/// Receives every text label as a draw-only object and is added as the tab's last child.
		/// </summary>
		private readonly GameObjectLayer _gol;

		public override float Width => Size.Y * 0.7f;
		public override float ButtonScale => 1.3f;

		protected override bool BackgroundTouchable => false;

		public StatsTab(Vector2 screenSize) : base(screenSize) {
			// Small inset from the right edge, shared by the header and the bars.
			float xOffset = -screenSize.X * 0.01f;

			_gol = new GameObjectLayer();
			
			// header
			_name = new PlayerName("", 0, screenSize.Y * 0.06f){Origin = new Vector2(1, 1), ParentAnchor = new Vector2(1, 1)};
			_name.Position = new Vector3(xOffset - DarzaWindow.WidthOffset, -screenSize.Y * 0.02f, 0);
			AddChild(_name);
			AddElement(_name);

			_guild = new GuildDisplay(screenSize.Y * 0.07f){MyGuildDisplay = true, ParentAnchor = new Vector2(0, 1), Origin = new Vector2(1, 1)};
			_guild.Position = new Vector3(xOffset - DarzaWindow.WidthOffset, -screenSize.Y * 0.11f, 0);
			AddChild(_guild);
			AddElement(_guild);

			// bars
			GameTexture ui = TextureManager.LocalTextures.UI;
			// Bars are 8% of the screen height tall and are spaced 1.2 bar heights apart:
			// experience, then health, then mana.
			float barHeight = screenSize.Y * 0.08f;
			float textOffset = barHeight * 1.2f;
			
			var expBack = new SpriteNode(ui, TextureManager.LocalSprites.Mobile_Health_Bar_Green_Background){Origin = new Vector2(0, 1)};
			expBack.ParentAnchor = new Vector2(1, 1);
			expBack.ScaleAspectHeight(barHeight);
			// The origin is at the left and the anchor at the right, so subtracting the scaled
			// width puts the bar's right edge at xOffset minus WidthOffset. Each background and
			// its fill share one position, so the fill sits exactly on top.
			expBack.Position = new Vector3(xOffset - expBack.Size.X * expBack.Scale.X - DarzaWindow.WidthOffset, -screenSize.Y * 0.195f, 0);
			AddChild(expBack);
			AddElement(expBack);
			_expBar = new SpriteNode(ui, TextureManager.LocalSprites.Mobile_Health_Bar_Green){Origin = new Vector2(0, 1)};
			_expBar.ParentAnchor = new Vector2(1, 1);
			_expBar.ScaleAspectHeight(barHeight);
			_expBar.Position = new Vector3(xOffset - _expBar.Size.X * _expBar.Scale.X - DarzaWindow.WidthOffset, -screenSize.Y * 0.195f, 0);
			AddChild(_expBar);
			AddElement(_expBar);
			_expText = CreateBarText(barHeight, _expBar);
			// The text is a child of the fill, so it slides with it; it is also drawn through the
			// draw-only layer.
			_expBar.AddChild(_expText);
			_gol.AddDrawOnly(_expText);
            
			var healthBack = new SpriteNode(ui, TextureManager.LocalSprites.Mobile_Health_Bar_Red_Background){Origin = new Vector2(0, 1)};
			healthBack.ParentAnchor = new Vector2(1, 1);
			healthBack.ScaleAspectHeight(barHeight);
			healthBack.Position = new Vector3(xOffset - healthBack.Size.X * healthBack.Scale.X - DarzaWindow.WidthOffset, _expBar.Position.Y - textOffset, 0);
			AddChild(healthBack);
			AddElement(healthBack);
			_healthBar = new SpriteNode(ui, TextureManager.LocalSprites.Mobile_Health_Bar_Red){Origin = new Vector2(0, 1)};
			_healthBar.ParentAnchor = new Vector2(1, 1);
			_healthBar.ScaleAspectHeight(barHeight);
			_healthBar.Position = new Vector3(xOffset - _healthBar.Size.X * _healthBar.Scale.X - DarzaWindow.WidthOffset, _expBar.Position.Y - textOffset, 0);
			AddChild(_healthBar);
			AddElement(_healthBar);
			_healthText = CreateBarText(barHeight, _healthBar);
			_healthBar.AddChild(_healthText);
			_gol.AddDrawOnly(_healthText);
            
			var manaBack = new SpriteNode(ui, TextureManager.LocalSprites.Mobile_Health_Bar_Blue_Background){Origin = new Vector2(0, 1)};
			manaBack.ParentAnchor = new Vector2(1, 1);
			manaBack.ScaleAspectHeight(barHeight);
			manaBack.Position = new Vector3(xOffset - manaBack.Size.X * manaBack.Scale.X - DarzaWindow.WidthOffset, _healthBar.Position.Y - textOffset, 0);
			AddChild(manaBack);
			AddElement(manaBack);
			_manaBar = new SpriteNode(ui, TextureManager.LocalSprites.Mobile_Health_Bar_Blue){Origin = new Vector2(0, 1)};
			_manaBar.ParentAnchor = new Vector2(1, 1);
			_manaBar.ScaleAspectHeight(barHeight);
			_manaBar.Position = new Vector3(xOffset - _manaBar.Size.X * _manaBar.Scale.X - DarzaWindow.WidthOffset, _healthBar.Position.Y - textOffset, 0);
			AddChild(_manaBar);
			AddElement(_manaBar);
			_manaText = CreateBarText(barHeight, _manaBar);
			_manaBar.AddChild(_manaText);
			_gol.AddDrawOnly(_manaText);

			float statY = _healthBar.Position.Y;
			if (_manaBar != null) statY = _manaBar.Position.Y;
            
			// The stat grid starts 0.18 screen heights below the mana bar, one bar width left of
			// the right edge.
			Vector3 basePosition = new Vector3(-_healthBar.Size.X * _healthBar.Scale.X - DarzaWindow.WidthOffset, statY - screenSize.Y * 0.18f, 0);
			// The three groups share one base position. The label index, not the group, picks the
			// grid cell, so together they form one grid of two columns and three rows that slides
			// in as three separate elements.
			Node statGroup0 = CreateStatGroup(basePosition);
			Node statGroup1 = CreateStatGroup(basePosition);
			Node statGroup2 = CreateStatGroup(basePosition);
			float statHeight = screenSize.Y * 0.04f;
			// Columns are half a bar width apart and rows 2.2 stat heights apart.
			Vector2 labelSpacing = new Vector2(_healthBar.Size.X * _healthBar.Scale.X * 0.5f, statHeight * 2.2f);

			LabelNode spdLabel = CreateStatLabel("Spd:", statHeight, 0, labelSpacing, statGroup0);
			LabelNode dexLabel = CreateStatLabel("Dex:", statHeight, 1, labelSpacing, statGroup0);
			LabelNode atkLabel = CreateStatLabel("Atk:", statHeight, 2, labelSpacing, statGroup1);
			LabelNode armLabel = CreateStatLabel("Arm:", statHeight, 3, labelSpacing, statGroup1);
			LabelNode wisLabel = CreateStatLabel("Wis:", statHeight, 4, labelSpacing, statGroup2);
			LabelNode vitLabel = CreateStatLabel("Vit:", statHeight, 5, labelSpacing, statGroup2);
            
			_spd = CreateStatResource(spdLabel, statHeight, statGroup0);
			_dex = CreateStatResource(dexLabel, statHeight, statGroup0);
			_atk = CreateStatResource(atkLabel, statHeight, statGroup1);
			_arm = CreateStatResource(armLabel, statHeight, statGroup1);
			_wis = CreateStatResource(wisLabel, statHeight, statGroup2);
			_vit = CreateStatResource(vitLabel, statHeight, statGroup2);
            
			AddChild(_gol);
		}

		private Node CreateStatGroup(Vector3 position) {
			var group = new Node {Position = position, ParentAnchor = new Vector2(1, 1)};
			AddChild(group);
			AddElement(group);
			return group;
		}
        
		private LabelNode CreateStatLabel(string text, float height, int index, Vector2 spacing, Node group) {
			var label = new LabelNode();
			label.Font = GameFont.Jaunt32;
			label.Outlined = true;
			label.Color = new Color(0.8f, 0.8f, 0.8f);
			label.Origin = new Vector2(0, 1);
			label.Text = text;
			label.ScaleTo(height);
			// index % 2 picks the column and index / 2 the row. For example, index 3 (Arm) lands
			// one column right and one row down.
			label.Position = new Vector3(spacing.X * (index % 2), -spacing.Y * (index / 2), 0);
			label.ForceGameObjectDraw = true;
			group.AddChild(label);
			_gol.AddDrawOnly(label);
			return label;
		}

		private LabelNode CreateStatResource(LabelNode label, float height, Node group) {
			var resource = new LabelNode();
			resource.Font = GameFont.Jaunt32;
			resource.Origin = new Vector2(0, 1);
			// This placeholder is in place when ScaleTo runs. UpdateValue overwrites it on every
			// refresh.
			resource.Text = "999999999999999999";
			resource.ScaleTo(height);
			// Places the value just right of its label's scaled width, with a gap of 0.15 of the
			// text height.
			resource.Position = new Vector3(label.Position.X + label.Size.X * label.Scale.X + height * 0.15f,
				label.Position.Y, 0);
			resource.ForceGameObjectDraw = true;
			group.AddChild(resource);
			_gol.AddDrawOnly(resource);
			return resource;
		}

		private LabelNode CreateBarText(float size, SpriteNode bar) {
			var label = new LabelNode {Font = GameFont.Jaunt32, Outlined = true};
			label.ScaleTo(bar.Size.Y * 0.45f);
			label.Origin = new Vector2(0.5f, 0.5f);
			label.ParentAnchor = new Vector2(0, 0.5f);
			// This X is set once from the bar's full width. UpdateBar later narrows the fill's
			// Size.X, but the text stays centred on the whole bar rather than the filled part.
			label.Position.X = bar.Size.X / 2;
			label.Position.Y = -2;
			label.Text = "";
			label.ForceGameObjectDraw = true;
			return label;
		}

		private void AddElement(Node element) {
			_elements.Add(element);

			_positions.Add(element, element.Position.X);
			// Starts the element one tab width right of its resting X. OnOpen doesn't reuse this
			// offset; it recomputes its own start position.
			element.Position.X += Width;
		}

		public override Node CreateButton() {
			return new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Stats));
		}

		protected override void OnClose(float time) {
			// Closing staggers over 0.10 of the time, shorter than the 0.24 used when opening.
			float animationTime = time * 0.65f;
			float offsetTime = time * 0.10f;

			int count = _elements.Count;
			float width = Width;
			for (int i = 0; i < count; i++) {
				Node node = _elements[i];
				
				float position = _positions[node];
				// Snaps to the resting X first, so the slide-out covers the same distance even
				// after an interrupted open.
				node.Position.X = position;
				node.RemoveAllActions();
				node.RunAction(NodeAction.Sequence(
					NodeAction.Wait(offsetTime * (i / (float) count)),
					NodeAction.MoveXTo(position + Math.Max(width * 1.2f, node.Size.X * 1.2f),
						StepModifier.EaseInQuad, animationTime)));
			}
		}

		protected override void OnOpen(float time) {
			float animationTime = time * 0.65f;
			float offsetTime = time * 0.24f;

			int count = _elements.Count;
			float width = Width;
			for (int i = 0; i < count; i++) {
				Node node = _elements[i];
				
				float position = _positions[node];
				// For example, with eleven elements and time 1, element 10 waits 0.24 * 10/11 ≈
				// 0.22 and arrives at about 0.87.
				node.Position.X = position + Math.Max(width * 1.2f, node.Size.X * 1.2f);
				node.RemoveAllActions();
				node.RunAction(NodeAction.Sequence(
					NodeAction.Wait(offsetTime * (i / (float) count)),
					NodeAction.MoveXTo(position,
						StepModifier.EaseOutQuad, animationTime)));
			}
		}

		public override void LateUpdate(ClientTime time) {
			base.LateUpdate(time);
			
			if (World.Shared is not {Player: { } player}) return;
			// Nothing refreshes while there is no player or the tab is hidden.
			if (Hidden) return;

			// Null when Data isn't CharacterData. It supplies the class maximums for the HP and MP
			// colours below.
			CharacterData characterData = player.Data as CharacterData;
			
			_name.Set(player.Name + " - Lvl " + player.Level, (int) player.ShieldTier, player.Rank == 4);

			int increase = 0;

			// At level 20 the experience bar is drawn full and switched to the orange sprite.
			if (player.Level == 20) {
				UpdateBar(_expBar, 1);
				_expBar.SetCoords(TextureManager.LocalSprites.Mobile_Health_Bar_Orange);
			}
			else {
				// The cast makes this a float division, so for example Exp 150 of MaxExp 600 gives
				// a quarter-filled bar.
				UpdateBar(_expBar, (float) player.Exp / player.MaxExp);
			}

			_expText.Text = player.Exp.ToString();

			// increase is the bonus over base health. The label gets current health, the unbuffed
			// maximum (hp - increase) and the bonus. The fill is current health over the total
			// maximum.
			increase = player.GetStatIncrease(PlayerStat.HealthPoints);
			int hp = player.GetStat(PlayerStat.HealthPoints);
			_healthText.Color = GameFormats.StatColor(hp, characterData.Stats[PlayerStat.HealthPoints].Max, StatType.HPMP);
			_healthText.Text = GameFormats.ResourceLabel(player.Health, hp - increase, increase);
			UpdateBar(_healthBar, (float)player.Health / hp);
			
			// The class with this data id gets no mana display: its bar and text are hidden
			// instead of updated.
			if (player.Data.Id != "Juggernaut") {
				_manaText.Hidden = false;
				_manaBar.Hidden = false;
				increase = player.GetStatIncrease(PlayerStat.ManaPoints);
				int mp = player.GetStat(PlayerStat.ManaPoints);
				_manaText.Color = GameFormats.StatColor(mp, characterData.Stats[PlayerStat.ManaPoints].Max, StatType.HPMP);
				_manaText.Text = GameFormats.ResourceLabel(player.Mana, mp - increase, increase);
				UpdateBar(_manaBar, (float)player.Mana / mp);
			} else {
				_manaText.Hidden = true;
				_manaBar.Hidden = true;
			}

			UpdateValue(_spd, PlayerStat.Speed, player);
			UpdateValue(_dex, PlayerStat.Dexterity, player);
			UpdateValue(_atk, PlayerStat.Attack, player);
			UpdateValue(_arm, PlayerStat.Armor, player);
			UpdateValue(_wis, PlayerStat.Wisdom, player);
			UpdateValue(_vit, PlayerStat.Vitality, player);

			_guild.UpdateGuild(player.GuildName, player.GuildRank, player.GuildLevel);
		}

		private void UpdateValue(LabelNode value, PlayerStat stat, Player player) {
			int baseStat = player.GetBaseStat(stat);
			int increase = player.GetStatIncrease(stat);
			
			CharacterData data = (CharacterData) player.Data;
			int max = data.Stats[stat].Max;
			byte weakenStrength = 0;
			int total = baseStat + increase;
			
			// Weakened scales the total down by the effect fraction, truncated, and folds the loss
			// into increase, so the shown modifier equals total minus base. For example, base 50,
			// bonus 10 and fraction 0.25 give a total of (int)(60 * 0.75) = 45 and an increase of
			// 10 + 45 - 60 = -5.
			if (stat is not (PlayerStat.HealthPoints or PlayerStat.ManaPoints) && player.HasEffect(StatusEffect.Weakened, out weakenStrength)) {
				float effectStrength = StatusEffectValues.GetValue(StatusEffect.Weakened, weakenStrength);
				total = (int)(total * (1 - effectStrength));
				increase += total - (baseStat + increase);
			}
			
			// Colour precedence: a base already at the class maximum shows yellow whatever the
			// modifiers. Otherwise a positive modifier is green, a negative one red, and none
			// white.
			if (baseStat == max) {
				value.Color = GameFormats.ConvertColor(GameColor.InformativeYellow);
			}else if (increase > 0) {
				value.Color = GameFormats.ConvertColor(GameColor.SuccessGreen);
			}else if (increase < 0) {
				value.Color = GameFormats.ConvertColor(GameColor.ErrorRed);
			}else {
				value.Color = Color.White;
			}

			// Renders text such as "45 (-5)" or "60 (+10)", or just "50" when the modifier is
			// zero.
			value.Text = $"{total}{(increase != 0 ? " (" + (increase > 0 ? $"+{increase}" : increase.ToString()) + ")" : "")}";
		}

		private void UpdateBar(SpriteNode bar, float percent) {
			// All three bars are measured against the width of the blue fill sprite.
			int maxWidth = TextureManager.LocalSprites.Mobile_Health_Bar_Blue.Width;
            
			// Rounds to the nearest pixel. For example, width 200 and percent 0.333 give (int)67.1
			// = 67.
			int barWidth = (int) (maxWidth * percent + 0.5f);
			// Narrowing the source rectangle and the node size together crops the fill image
			// instead of stretching it.
			bar.SpriteData.Coords.Width = barWidth;
			bar.Size.X = barWidth;
		}
	}
}
