/*
 * Builds a stats panel of six prefix and value label pairs on a child layer, then refreshes the
 * values each LateUpdate from the shared world's player. CreateStatLabel places each pair in the
 * grid, and UpdateValue reads the base stat, its increase and the maximum, applies bleeding, picks
 * a colour and writes the text. ProcessSize grows the panel from every child added and every value
 * updated, and it never shrinks. Show and Hide drive scale and fade animations through the Opened
 * and Closing flags, and Hidden stops both LateUpdate and Draw.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Components;
using WelleMex;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Darza.Game.UI.Desktop.Menus
{
    /// <summary>
    /// Panel of six player stats in a two-column, three-row grid, coloured by bleeding, maxed,
    /// buffed or debuffed state.
    /// </summary>
    public class StatsWidget : Sprite9SliceNode
    {
        /// <summary>
        /// Labels go into this layer rather than through the panel's AddChild, so they are only
        /// measured when UpdateValue passes a value to ProcessSize.
        /// </summary>
        private readonly BasicObjectLayer _bol = new BasicObjectLayer();
        private readonly LabelNode _armValue;
        private readonly LabelNode _attValue;
        private readonly LabelNode _dexValue;

        private readonly LabelNode _spdValue;
        private readonly LabelNode _vitValue;
        private readonly LabelNode _wisValue;
        /// <summary>
        /// The prefix labels are filled in as out targets by CreateStatLabel, and nothing here
        /// changes them after construction.
        /// </summary>
        private LabelNode _arm;
        private LabelNode _att;
        private LabelNode _dex;
        private LabelNode _spd;
        private LabelNode _vit;
        private LabelNode _wis;
        public bool Closing;
        public bool Opened;

        public StatsWidget(float height): base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Tooltip, TextureManager.LocalSprites.Desktop_Tooltip_Insets)
        {
            Color = UIColors.AccentGray;
            SampleState = SampleStates.Point;

            // Replaces the field's initial layer; this one is added as a child and holds every
            // label.
            _bol = new BasicObjectLayer();
            AddChild(_bol);
            // The first argument is the column and the second the row. Rows go upward, so SPD and
            // DEX form the bottom row and VIT and WIS the top.
            CreateStatLabel(0, 0, height, "SPD:", out _spd, out _spdValue);
            CreateStatLabel(1, 0, height, "DEX:", out _dex, out _dexValue);
            
            CreateStatLabel(0, 1, height, "ARM:", out _arm, out _armValue);
            CreateStatLabel(1, 1, height, "ATT:", out _att, out _attValue);
            
            CreateStatLabel(0, 2, height, "VIT:", out _vit, out _vitValue);
            CreateStatLabel(1, 2, height, "WIS:", out _wis, out _wisValue);
        }

        private void CreateStatLabel(int x, int y, float height, string prefix, out LabelNode label, out LabelNode value)
        {
            label = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Color = Color.White,
                Bold = true,
                ParentAnchor = new Vector2(0, 1),
                Origin = new Vector2(0,1),
                
            };
            // Scaling comes before positioning because the value's X offset below reads this
            // label's ScaledSize.
            label.ScaleTo(height);
            // Columns are 7 heights apart and rows 2 heights apart, upward from a 22, -24 margin.
            // Example: height 10 at column 1, row 2 puts the label at (92, -64).
            label.Position = new Vector3(22 + x * (height * 7), -24 - (height * y * 2), 0);
            label.Text = prefix;
            _bol.AddChild(label);

            value = new LabelNode
            {
                Font = GameFont.Jaunt32,
                ParentAnchor = label.ParentAnchor,
                Origin = label.Origin,
            };
            value.ScaleTo(height);
            // The value starts 0.15 heights after the measured prefix.
            value.Position = label.Position + new Vector3(label.ScaledSize.X + (height * 0.15f), 0,0);
            // The value stays empty until a LateUpdate finds a player.
            value.Text = "";
            _bol.AddChild(value);
        }

        public void Show()
        {
            if (Opened)
                return;

            Opened = true;
            Scale = Vector3.Zero;
            Hidden = false;
            // Dropping the running actions cancels a pending hide, whose callback would otherwise
            // set Hidden after this Show and leave the panel invisible.
            RemoveAllActions();
            RunAction(NodeAction.Sequence
            (
                NodeAction.ScaleTo(1.3f, StepModifier.QuadraticOut, 0.15f),
                NodeAction.ScaleTo(1f, StepModifier.QuadraticIn, 0.15f)
            ));
            RunAction(NodeAction.FadeIn(0.15f, StepModifier.QuadraticOut));
        }

        public void Hide()
        {
            // A Hide issued while one is already running and the panel is closed does nothing. Any
            // other Hide restarts the shrink and fade.
            if (Closing && !Opened)
                return;

            Opened = false;
            Closing = true;
            RemoveAllActions();
            RunAction(NodeAction.Sequence
            (
                NodeAction.ScaleTo(0.3f, StepModifier.QuadraticIn, 0.15f),
                NodeAction.RunAction(() =>
                {
                    // Once Hidden is set, Draw and LateUpdate return early, so stat values freeze
                    // until the next Show.
                    Hidden = true;
                    Closing = false;
                })
            ));
            RunAction(NodeAction.FadeOut(0.15f, StepModifier.QuadraticIn));
        }

        public override void AddChild(Node child)
        {
            base.AddChild(child);
            ProcessSize(child);
        }

        private void ProcessSize(Node node)
        {
            // Example: a value at (100, -64) with a scaled size of (40, 10) gives an edge of (140,
            // 74). A size of (120, 60) then becomes (max(98, 140) + 22, max(38, 74) + 22) = (162,
            // 96).
            var edge = new Vector2(node.Position.X, -node.Position.Y) + node.ScaledSize;
            Size = new Vector2(Math.Max(Size.X - 22, edge.X), Math.Max(Size.Y - 22, edge.Y)) + new Vector2(22, 22);
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            var alphaMod = alpha * Alpha;

            if (Hidden)
                return;

            Draw9Slice(renderer, alphaMod);

            DrawChildren(renderer, alphaMod);
        }

        public override void LateUpdate(ClientTime time)
        {
            if (Hidden)
                return;

            // The base update runs before the world and player checks, so children still update
            // when there is no player.
            base.LateUpdate(time);

            if (World.Shared == null)
                return;

            Player player = World.Shared.Player;
            if (player == null)
                return;

            // Each call recomputes its stat from the player every frame, and no earlier result is
            // kept.
            UpdateValue(_spdValue, PlayerStat.Speed, player);
            UpdateValue(_dexValue, PlayerStat.Dexterity, player);
            
            UpdateValue(_armValue, PlayerStat.Armor, player);
            UpdateValue(_attValue, PlayerStat.Attack, player);

            UpdateValue(_vitValue, PlayerStat.Vitality, player);
            UpdateValue(_wisValue, PlayerStat.Wisdom, player);

            // Keeps the label layer matched to the panel, which only grows.
            _bol.Size = Size;
        }

        private void UpdateValue(LabelNode value, PlayerStat stat, Player player)
        {
            var baseStat = player.GetBaseStat(stat);
            var increase = player.GetStatIncrease(stat);
            // Assumes the player's data is CharacterData; any other type throws here.
            var maxStat = (player.Data as CharacterData).Stats[stat].Max;

            byte timeLeft = 0;
            // None of the six stats shown here is a fame stat, so in this widget the bleeding
            // check runs on every call.
            if (stat != PlayerStat.CurrentFame && stat != PlayerStat.TotalFame)
            {
                var curr = baseStat + increase;
                
                // HasEffect also fills timeLeft, which later selects the bleeding colour.
                if (player.HasEffect(StatusEffect.Bleeding, out timeLeft))
                {
                    // The reduction factor comes from the bleeding effect's value table, keyed by
                    // the time left.
                    var mod = StatusEffectValues.GetValue(StatusEffect.Bleeding, timeLeft);
                    // Bleeding scales the total down, and the loss is folded into increase.
                    // Example: base 50, increase 10, mod 0.2 gives 48, so increase becomes -2.
                    curr = (int)(curr * (1 - mod));
                    increase += curr - (baseStat + increase);
                }
            }

            // Order matters: bleeding outranks the maxed-base colour, which outranks buff or
            // debuff.
            if (timeLeft > 0)
                value.Color = ColorUtils.GetColor(117 << 16 | 128 << 8);
            else if (baseStat == maxStat)
                value.Color = GameFormats.ConvertColor(GameColor.InformativeYellow);
            else if (increase > 0)
                value.Color = GameFormats.ConvertColor(GameColor.SuccessGreen);
            else if (increase < 0)
                value.Color = GameFormats.ConvertColor(GameColor.ErrorRed);
            else
                value.Color = Color.White;
            // Example: total 48 with increase -2 shows "48 (-2)"; a zero increase shows only the
            // total.
            value.Text = $"{baseStat + increase}{(increase != 0 ? " (" + (increase > 0 ? $"+{increase}" : increase.ToString()) + ")" : "")}";
            // The value is measured after its text changes, so a longer number widens the panel on
            // the same frame.
            ProcessSize(value);
        }
    }
}
