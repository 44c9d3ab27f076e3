/*
 * Shows a row of animated mark icons above a followed object, one sprite per MarkColor. SetData
 * compares the previous MarkedPacketData with the new one, pops in sprites for added colours and
 * shrinks out removed ones. Order spaces the sprites evenly around the centre. LateUpdate steps
 * every sprite through a shared ping-pong frame animation. Reset drops all sprites and restores
 * the default data, so the next SetData treats every mark as new.
 */
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;

using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;
using System.Linq;

using WelleMex.Structures;

using static FensaLia.Graphics.DarzaWindow;

namespace FensaLia.Darza.Game.Objects.Components
{
    public class Marks : Node
    {
        private GameObject _follow;

        /// <summary>
        /// The live sprite for each colour. A sprite that is shrinking out stays here until its
        /// removal callback runs.
        /// </summary>
        private Dictionary<MarkColor, ItemObject> _sprites = new Dictionary<MarkColor, ItemObject>();

        public Marks(GameObject follow)
        {
            _follow = follow;
        }

        /// <summary>
        /// Animation frame shared by all sprites. It moves 0, 1, 2, 1, 0 and steps every 0.15 s.
        /// </summary>
        private int _currentFrame = 0;
        private static float MaxFrameTime => 0.15f;
        private MarkedPacketData _currentData = MarkedPacketData.Default;
        private float _frameTime = MaxFrameTime;
        private bool _increasing = true;

        /// <summary>
        /// Returns the colour of every mark in newData that currentData does not contain, using the
        /// list's Contains. The result can repeat a colour.
        /// </summary>
        public List<MarkColor> GetAddedMarks(MarkedPacketData currentData, MarkedPacketData newData)
        {
            var ret = new List<MarkColor>();
            foreach (var mark in newData.Marks)
            {
                if (currentData.Marks.Contains(mark) == false)
                {
                    ret.Add(mark.MarkColor);
                }
            }
            return ret;
        }

        /// <summary>
        /// The mirror of GetAddedMarks: the colours of marks that are in currentData but not in
        /// newData.
        /// </summary>
        public List<MarkColor> GetRemoveMarks(MarkedPacketData currentData, MarkedPacketData newData)
        {
            var ret = new List<MarkColor>();
            foreach (var mark in currentData.Marks)
            {
                if (newData.Marks.Contains(mark) == false)
                {
                    ret.Add(mark.MarkColor);
                }
            }
            return ret;
        }

        public void SetData(MarkedPacketData data)
        {
            // Equal data means nothing changed, so no sprite work is done.
            if (_currentData == data)
                return;
            var addedMarks = GetAddedMarks(_currentData, data);
            var removeMarks = GetRemoveMarks(_currentData, data);

            // A colour added back while its old sprite is still shrinking (sprite present, but no
            // current mark has that colour) is dropped from the map, so the loop below makes a
            // fresh sprite. The old sprite's callback then sees it is no longer the stored one and
            // leaves the new entry alone.
            var reAdded = addedMarks.Where(c => _sprites.ContainsKey(c) && _currentData.Marks.Any(m => m.MarkColor == c) == false).ToList();
            foreach (var color in reAdded)
                _sprites.Remove(color);

            foreach (var mark in data.Marks)
            {
                // Only one sprite per colour; a colour that reappears while its removal is still
                // running gets a new sprite while the old one finishes its removal.
                if (_sprites.ContainsKey(mark.MarkColor) == false && addedMarks.Contains(mark.MarkColor))
                {
                    // A new sprite starts on the shared frame so it animates in step with the
                    // others. It pops to scale 1.8, then settles at 1 over 0.4 s in all.
                    var addSprite = new ItemObject(TextureManager.GetMark(mark.MarkColor, _currentFrame))
                    {
                        Origin = new Vector2(0.5f, 0.5f),
                        Size = new Vector2(1, 1),
                        SampleState = SampleStates.Point,
                        AlphaOutline = true
                    };

                    addSprite.RunAction(NodeAction.Sequence(
                        NodeAction.ScaleTo(1.8f, StepModifier.EaseIn, 0.2f),
                        NodeAction.ScaleTo(1, StepModifier.EaseOut, 0.2f)
                    ));
                    if (_sprites.TryAdd(mark.MarkColor, addSprite))
                    {
                        AddChild(addSprite);
                        Order();
                    }
                }
            }

            foreach (var removedMark in removeMarks)
            {
                // Skips colours that have no sprite, and colours that another mark in the new data
                // still carries.
                if (!_sprites.ContainsKey(removedMark) || data.Marks.Any(m => m.MarkColor == removedMark))
                    continue;
                var sprite = _sprites[removedMark];
                // The sprite shrinks to zero over 0.1 s, then is detached and the row is
                // re-spaced. The map entry is dropped only if this sprite is still the one stored
                // for its colour.
                sprite.RunAction(NodeAction.Sequence(
                    NodeAction.ScaleTo(0, StepModifier.EaseOut, 0.1f),
                    NodeAction.RunAction(() => { if (_sprites.TryGetValue(removedMark, out var current) && current == sprite) _sprites.Remove(removedMark); sprite.RemoveFromParent(); Order(); })
                ));
            }

            // Re-spaces the row now. Sprites being removed keep their slots until their callbacks
            // run.
            Order();

            _currentData = data;
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            // Icons scale with the followed object's width but never go below 0.8; a width of 4
            // gives 0.8 × 4 / 2 = 1.6.
            Scale = new Vector3(Math.Max(0.8f, 0.8f * _follow.Size.X / 2));

            Vector3 charPosition = _follow.Position;
            // Lifts the row above the object by 3.5 times its height plus twice its data Z, less
            // twice any bottom crop.
            charPosition += new Vector3(0, 0, _follow.Size.Y * 3.5f + _follow.Data.Z * 2);
            if (_follow.BottomCrop > 0)
            {
                charPosition.Z -= _follow.BottomCrop * 2;
            }

            ExactPosition = position + RotateXYOrigin(charPosition, rotateSin, rotateCos) * scale;

            _exactScale = scale * Scale;

            var childCount = _children.Count;
            for (int i = 0; i < childCount; i++)
            {
                _children[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }
        }

        /// <summary>
        /// Places sprites 1.2 apart, sorted by colour value and centred on zero, so three sprites
        /// sit at −1.2, 0 and 1.2.
        /// </summary>
        private void Order()
        {
            var order = 0;
            float distance = (_sprites.Count - 1) * 1.2f;
            foreach (MarkColor color in _sprites.Keys.OrderBy(a => (byte)a))
            {
                _sprites[color].Position = new Vector3(order * 1.2f - distance * 0.5f, 0, 0);
                order++;
            }
        }

        public void Reset()
        {
            RemoveAll();
        }

        /// <summary>
        /// Clearing _currentData as well makes the next SetData treat every mark as added.
        /// </summary>
        protected virtual void RemoveAll()
        {
            RemoveAllChildren();
            _sprites.Clear();
            _currentData = MarkedPacketData.Default;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // When the 0.15 s timer runs out, the frame steps and every sprite swaps to its
            // colour's texture for the new frame.
            _frameTime -= time.ElapsedSec;
            if (_frameTime <= 0) //Update frame
            {
                _frameTime = MaxFrameTime;
                if (_increasing)
                {
                    _currentFrame++;
                    if (_currentFrame == 2)
                        _increasing = false;
                }
                else
                {
                    _currentFrame--;
                    if (_currentFrame == 0)
                        _increasing = true;
                }
                foreach (var kvp in _sprites)
                {
                    kvp.Value.SetSprite(TextureManager.GetMark(kvp.Key, _currentFrame), true);
                }
            }
        }
    }
}
