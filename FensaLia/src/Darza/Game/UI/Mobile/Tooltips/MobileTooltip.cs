/*
 * Provides the shared base for mobile tooltips. CreateTooltip chooses the concrete tooltip from
 * the value's runtime type. The constructor builds a full-height faded background that starts
 * off-screen to the left. Subclasses register nodes with AddElement or ProcessSize, which record
 * the resting X and track _lastElement for placing the next node. Open slides the background and
 * the elements in from the left in staggered order, and Close slides them out and calls the
 * callback once the background has left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile.Tooltips
{
    /// <summary>
    /// Base type for tooltip classes that display information about an object to the player.
    /// </summary>
    public abstract class MobileTooltip<T> : Tooltip<T>
    {
        #region Static
        /// <summary>
        /// These Type objects are cached for the runtime checks in CreateTooltip.
        /// </summary>
        private static readonly Type _itemType = typeof(Item);
        private static readonly Type _charType = typeof(Character);
        private static readonly Type _npcType = typeof(Enemy);

        /// <summary>
        /// Seconds for the background slide. Element moves use 65% of this and their staggered
        /// start delays are spread across 24% of it.
        /// </summary>
        private const float Animation_Time = 0.6f;
        #endregion

        /// <summary>
        /// Creates a new tooltip of the correct type based on the value passed in.
        /// </summary>
        /// <param name="screenSize">The size of the screen.</param>
        /// <param name="value">An object to display information about.</param>
        public static Tooltip CreateTooltip(Vector2 screenSize, object value)
        {
            // A null value throws here. The checks run in order Item, Character, Enemy, and the
            // first match wins. An Enemy that is not an NPC, or any other type, gets null.
            Type valueType = value.GetType();

            if (_itemType.IsAssignableFrom(valueType))
                return new MobileItemTooltip(screenSize, (Item)value, true);

            if (_charType.IsAssignableFrom(valueType))
                return new MobileCharacterTooltip(screenSize, (Character)value);

            if (_npcType.IsAssignableFrom(valueType) && ((Enemy)value).Npc)
                return new MobileNpcTooltip(screenSize, (Enemy)value);
            return null;
        }

        /// <summary>
        /// Last node passed to AddElement or ProcessSize. Subclasses position the next node
        /// relative to it.
        /// </summary>
        protected Node _lastElement;
        private readonly SpriteNode _background;
        private readonly List<Node> _elements = new List<Node>();
        private readonly Dictionary<Node, float> _positions = new Dictionary<Node, float>();
        /// <summary>
        /// Bounding size grown by ProcessSize to cover every child it is given.
        /// </summary>
        private Vector2 _contentSize = Vector2.Zero;

        public MobileTooltip(Vector2 screensize, T value) : base(value)
        {
            // Width is 55% of the screen height plus WidthOffset, and height is the screen height
            // plus 2. For example, a 720-high screen gives 396 plus the offset by 722.
            Size = new Vector2(screensize.Y * 0.55f + DarzaWindow.WidthOffset, screensize.Y + 2);
            ParentAnchor = new Vector2(0, 0.5f);
            Origin = new Vector2(0, 0.5f);

            _background = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Fade_Linear);
            _background.Origin = new Vector2(1, 0.5f);
            _background.Rotation = (float)Math.PI;
            _background.ParentAnchor = new Vector2(0, 0.5f);
            _background.Size = Size;

            // The background starts one full width to the left, off-screen. Open moves it to 0 and
            // Close returns it here.
            _background.Position.X = -Size.X;

            AddChild(_background);
        }

        /// <summary>
        /// Unlike the tabs' AddElement, this leaves the node where it is. Open moves it off-screen
        /// itself before sliding it in.
        /// </summary>
        protected void AddElement(Node element)
        {
            _elements.Add(element);
            _positions.Add(element, element.Position.X);
            _lastElement = element;
        }

        public override void Open()
        {
            float time = Animation_Time;
            _background.RunAction(NodeAction.MoveXTo(0, StepModifier.SlowFinish, time));

            float optionTime = time * 0.65f;

            float pause = (time * 0.24f);

            int count = _elements.Count;
            float contentWidth = _background.Size.X;
            for (int i = 0; i < count; i++)
            {
                Node element = _elements[i];
                float pos = _positions[element];

                // Each element starts 1.2 times the larger of the background width and its own
                // width to the left of its resting X. It ends at the resting X plus
                // Prefs.ui_offset_left.
                element.Position.X = pos - Math.Max(contentWidth, element.Size.X) * 1.2f;
                element.RemoveAllActions();
                element.RunAction(
                    NodeAction.Sequence(
                        NodeAction.Wait(pause * (i / (float)count)),
                        NodeAction.MoveXTo(pos + Prefs.ui_offset_left, StepModifier.SlowFinish, optionTime)
                    )
                );
            }
        }

        /// <summary>
        /// The elements leave from wherever they currently are, heading 1.4 widths left. The
        /// callback runs after the background's 0.6 s slide. The last element waits under 0.144 s
        /// and moves for 0.39 s, so every element stops before the callback runs.
        /// </summary>
        public override void Close(Action callback)
        {
            float time = Animation_Time;
            _background.RemoveAllActions();
            _background.RunAction(
                NodeAction.Sequence(
                    NodeAction.MoveXTo(-_background.Size.X, StepModifier.SlowStart, time),
                    NodeAction.RunAction(callback)
                )
            );

            float optionTime = time * 0.65f;
            float pause = (time * 0.24f);

            int count = _elements.Count;
            float contentWidth = _background.Size.X;
            for (int i = 0; i < count; i++)
            {
                Node element = _elements[i];
                float pos = _positions[element];

                element.RemoveAllActions();
                element.RunAction(
                    NodeAction.Sequence(
                        NodeAction.Wait(pause * (i / (float)count)),
                        NodeAction.MoveXTo(pos - Math.Max(contentWidth, element.Size.X) * 1.4f, StepModifier.SlowStart, optionTime)
                    )
                );
            }
        }

        /// <summary>
        /// Grows _contentSize to cover the child's right edge and its extent in negative Y. For
        /// example, a child at (10, -50) scaled to 100 by 20 needs 110 by 70. The child also
        /// becomes _lastElement.
        /// </summary>
        protected void ProcessSize(Node child, bool noSize = false)
        {
            Vector2 size = child.ScaledSize;
            float newX = child.Position.X + size.X;
            float newY = -child.Position.Y + size.Y;
            _contentSize = new Vector2(Math.Max(_contentSize.X, newX), Math.Max(_contentSize.Y, newY));
            _lastElement = child;
        }

        /// <summary>
        /// The tooltip keeps its anchored place on the left edge instead of following the pointer.
        /// </summary>
        public override void MoveToMouse(Scene scene, Vector2 position)
        {

        }
    }
}
