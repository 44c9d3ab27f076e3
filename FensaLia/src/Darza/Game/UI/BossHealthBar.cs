/*
 * Builds a boss panel: an icon box holding a live copy of the boss sprite, a name label, and a
 * health bar and action timer on a cropped layer. SetValue turns health into a percentage plus
 * compact K/M/B text, and SetInvulnerable swaps the bar to its blue sprite set. SetActionTimer
 * starts a timer that LateUpdate advances each frame and ends through CancelActionTimer.
 * LateUpdate also mirrors the boss's animation onto the icon and picks glow colours, but only
 * while the boss still has the Data captured at construction.
 */
using JalbeVia.Data;
using FensaLia.Nodes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Darza.Game.Objects;
using FensaLia.Nodes.Actions;
using System;
using FensaLia.Darza.Game.UI.Desktop;
using Microsoft.Xna.Framework;
using JalbeVia.Structures;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Darza.Game.Objects.Entities;

namespace FensaLia.Darza.Game.UI
{
    public class BossHealthBar : Node
    {

        public ItemObject IconBox;

        private GameObject _bossIcon;
        public GameObject Boss;
        public StatBar HealthBar;
        public StatBar ActionTimer;
        public LabelNode Name;
        public LabelNode ActionName;

        public static Color GlowColor = ColorUtils.GetColor("#86273c", 1f);
        public static Color GlowColorBlue = ColorUtils.GetColor("#3357a5", 1f);
        public static Color GlowColorOrange = ColorUtils.GetColor("#CC5D14", 1f);

        public bool Invulnerable;

        /// <summary>
        /// Sprite rectangles in the order StatBar and SetCoords take them: background, fill, hit,
        /// white, frame. The blue set, used while invulnerable, shares the white rectangle.
        /// </summary>
        Rectangle[] _spriteCoords;
        Rectangle[] _spriteCoordsBlue;
        /// <summary>
        /// Background, bar and an invisible rectangle; the constructor repeats the bar for the hit
        /// slot and the invisible one for the white and frame slots.
        /// </summary>
        Rectangle[] _timerCoords;

        GameObjectData _bossData;

        /// <summary>
        /// Compact K/M/B strings set by SetValue; null before its first call.
        /// </summary>
        String _maxHealth;
        String _health;

        String _currentActionName;
        /// <summary>
        /// Seconds elapsed in the current boss action and its full length; LateUpdate advances the
        /// first only while the second is above zero.
        /// </summary>
        double _currentActionDuration;
        double _totalActionDuration;

        public BossHealthBar(GameObject boss)
        {
            Boss = boss;
            _bossData = boss.Data;
            _spriteCoords = new Rectangle[5]
            {
                TextureManager.LocalSprites.Boss_Health_Bar_Background,
                TextureManager.LocalSprites.Boss_Health_Bar,
                TextureManager.LocalSprites.Boss_Health_Bar_Hit,
                TextureManager.LocalSprites.Boss_Health_Bar_White,
                TextureManager.LocalSprites.Boss_Health_Bar_Frame
            };

            _spriteCoordsBlue = new Rectangle[5]
            {
                TextureManager.LocalSprites.Boss_Health_Bar_Background_Blue,
                TextureManager.LocalSprites.Boss_Health_Bar_Blue,
                TextureManager.LocalSprites.Boss_Health_Bar_Hit_Blue,
                TextureManager.LocalSprites.Boss_Health_Bar_White,
                TextureManager.LocalSprites.Boss_Health_Bar_Frame_Blue
            };

            _timerCoords = new Rectangle[3]
            {
                TextureManager.LocalSprites.Boss_Timer_Background,
                TextureManager.LocalSprites.Boss_Timer_Bar,
                TextureManager.LocalSprites.Boss_Timer_Invisible
            };

            CroppedObjectLayer barLayer = new CroppedObjectLayer();
            barLayer.Origin = new Vector2(0, 0);
            barLayer.ParentAnchor = new Vector2(0, 0.5f);
            AddChild(barLayer);

            HealthBar = new StatBar(_spriteCoords[0], _spriteCoords[1], _spriteCoords[2], _spriteCoords[3], _spriteCoords[4], true);
            HealthBar.Origin = new Vector2(0, 0);
            HealthBar.ParentAnchor = new Vector2(0, 0.5f);
            barLayer.AddChild(HealthBar);

            ActionTimer = new StatBar(_timerCoords[0], _timerCoords[1], _timerCoords[1], _timerCoords[2], _timerCoords[2], true);
            ActionTimer.Origin = new Vector2(0, 1f);
            ActionTimer.ParentAnchor = new Vector2(0, 0.5f);
            // Starts transparent; SetActionTimer fades it in.
            ActionTimer.Alpha = 0;
            barLayer.AddChild(ActionTimer);

            Name = new LabelNode();
            Name.Font = GameFont.Jaunt32;
            Name.Text = _bossData.Id;
            Name.Origin = new Vector2(0, 0f);
            Name.ParentAnchor = new Vector2(0, 0.5f);
            Name.ScaleAspectHeight(36);
            Name.SampleState = SampleStates.Point;
            Name.Alignment = Alignment.Left;
            Name.ForceGameObjectDraw = true;
            AddChild(Name);

             
            IconBox = new ItemObject(new Sprite(TextureManager.LocalSprites.Boss_Icon_Box, TextureManager.LocalTextures.UI, false));
            IconBox.DisableDraw = true;
            IconBox.Origin = new Vector2(0, 0.5f);
            IconBox.ParentAnchor = new Vector2(0, 0.5f);
            IconBox.SampleState = SampleStates.Point;
            AddChild(IconBox);

            Node node = new Node();
            node.ParentAnchor = new Vector2(0.5f, 0.05f);
            IconBox.AddChild(node);

            _bossIcon = new GameObject(boss.Data);
            _bossIcon.ScaleAspectHeight(75f);
            _bossIcon.AlphaOutline = true;
            node.AddChild(_bossIcon);


            HealthBar.Position = new Vector3(IconBox.Size.X + 2, -IconBox.Size.Y / 2f, 0);
            // The timer bar sits 1.33 health-bar heights away on Y, measured from its bottom-left
            // origin.
            ActionTimer.Position = new Vector3(HealthBar.Position.X, -(HealthBar.ScaledSize.Y * 1.33f), 0);
            
            Name.Position = new Vector3(IconBox.Size.X +5, HealthBar.Position.Y + HealthBar.Size.Y - 8, 0);

            // Both strings are still null, and concatenating null gives an empty string, so the
            // first text is just "/" until SetValue runs.
            HealthBar.AddText(_health + "/" + _maxHealth, 0.8f, false);

            Size = new Vector2(IconBox.Size.X + HealthBar.Size.X + HealthBar.Position.X,IconBox.Size.Y);

            Entity bossEntity = boss as Entity;

            // A boss that already carries Invincible_Short starts with the blue bar.
            if(bossEntity != null && bossEntity.HasEffect(StatusEffect.Invincible_Short))
            {
                SetInvulnerable(true);
            }
        }

        public void SetActionTimer(String actionName, double totalDuration)
        {
            _currentActionName = actionName;
            _currentActionDuration = 0;
            _totalActionDuration = totalDuration;
            // A null action name is shown as empty text.
            ActionTimer.AddActionText(_currentActionName ?? "", 0.6f, false);

            ActionTimerFadeIn();
        }

        public void CancelActionTimer()
        {
            // Returns early while no time has been counted. A cancel in the same frame as
            // SetActionTimer, before LateUpdate has advanced the timer, therefore leaves it
            // running.
            if (_currentActionDuration <= 0)
                return;

            _currentActionName = string.Empty;
            _currentActionDuration = 0;
            _totalActionDuration = 0;
            ActionTimerFadeOut();
        }

        public void ActionTimerFadeIn()
        {
            ActionTimer.RemoveAction("fade in");
            ActionTimer.RemoveAction("fade out");
            // Forcing alpha to 0 first makes every start replay the full fade from invisible, even
            // if a fade-out was half done.
            ActionTimer.Alpha = 0;
            ActionTimer.RunAction(NodeAction.FadeIn(0.2f, StepModifier.EaseOut, 1));
        }

        public void ActionTimerFadeOut()
        {
            ActionTimer.RemoveAction("fade in");
            ActionTimer.RemoveAction("fade out");
            ActionTimer.Alpha = 1;
            ActionTimer.RunAction(NodeAction.FadeOut(0.2f, StepModifier.EaseIn, 1));
        }

        public void SetInvulnerable(bool invulnerable)
        {
            Rectangle[] spriteRects = _spriteCoords;
            if (invulnerable)
                spriteRects = _spriteCoordsBlue;

            HealthBar.SetCoords(spriteRects[0], spriteRects[1], spriteRects[2], spriteRects[3], spriteRects[4]);
            Invulnerable = invulnerable;

            RemoveAction("grow");
            // Naming the pulse "grow" lets each call remove a running pulse before starting a new
            // one, so rapid calls don't stack scales.
            RunAction(NodeAction.Sequence(NodeAction.ScaleTo(1.05f, StepModifier.EaseOut, 0.1f), NodeAction.ScaleTo(1, StepModifier.EaseIn, 0.1f)), "grow");
        }

        public override void LateUpdate(ClientTime time)
        {
            
            if (_totalActionDuration > 0)
            {
                _currentActionDuration += time.ElapsedSec;
                // StatBar takes ints, so seconds go in as milliseconds: 2.5 s total and 0.8 s
                // elapsed become SetValue(2500, 800).
                ActionTimer.SetValue((int)(_totalActionDuration *1000), (int)(_currentActionDuration *1000));
                if(_currentActionDuration >= _totalActionDuration)
                {
                    // Cancel zeroes the total, so the timer stops advancing after this frame and
                    // fades out.
                    CancelActionTimer();
                }
            }

            // If the boss object now carries other Data, the icon sync, glow colours and
            // base.LateUpdate are all skipped for this frame.
            if (Boss.Data != _bossData)
                return;

            _bossIcon.AnimationIndex = Boss.AnimationIndex;
            _bossIcon.CurrentAnimation.SetState(Boss.CurrentAnimation.State, false);
            // The boss's animation state is copied, but the icon always faces right.
            _bossIcon.CurrentAnimation.SetDirection(Direction.Right);

            if (Invulnerable)
            {
                IconBox.GlowColor = GlowColorBlue;
                Name.GlowColor = GlowColorBlue;
                HealthBar.SetGlowColor(GlowColorBlue);
            }
            else
            {
                IconBox.GlowColor = GlowColor;
                Name.GlowColor = GlowColor;
                HealthBar.SetGlowColor(GlowColor);
            }

            ActionTimer.SetGlowColor(GlowColorOrange);

            base.LateUpdate(time);
        }

        public void SetValue(double maxValue,double value)
        {
            // Health as a percentage, truncated and clamped to 0..255. For example, 4500 of 6000
            // gives 75, twice the max gives 200, and a zero max with positive health gives 255.
            int percentage = (int)Math.Max(Math.Min(255, (value / maxValue) * 100), 0);
            HealthBar.SetValue(100, percentage);
            _maxHealth = ToKMB(maxValue);
            _health = ToKMB(value);
            HealthBar.AddText(_health + "/" + _maxHealth, 0.8f, false);

            RemoveAction("grow");
            RunAction(NodeAction.Sequence(NodeAction.ScaleTo(1.05f, StepModifier.EaseOut, 0.1f), NodeAction.ScaleTo(1, StepModifier.EaseIn, 0.1f)), "grow");
        }

        /// <summary>
        /// Shortens a number with custom format strings in which each comma before the point
        /// divides by 1000: 12,345 gives "12.3K", 1,234,567 gives "1.23M" and 2,500,000,000 gives
        /// "2.5B". Values from -9,999 to 9,999 are printed in full, and the invariant culture keeps
        /// '.' as the decimal mark.
        /// </summary>
        public static string ToKMB(double num)
        {
            if (num > 999999999 || num < -999999999)
            {
                return num.ToString("0,,,.###B", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
               if (num > 999999 || num < -999999)
            {
                return num.ToString("0,,.##M", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
                if (num > 9999 || num < -9999)
            {
                return num.ToString("0,.#K", System.Globalization.CultureInfo.InvariantCulture);
            }
            return num.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

    }
}
