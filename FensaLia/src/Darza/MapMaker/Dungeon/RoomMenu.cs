/*
 * Edits the shape of one RoomInfo at a time in a 280-wide panel holding a room-shape option and a
 * Close label that hides it. The overridden AddChild grows the panel's height to fit each child.
 * Update lets the mouse wheel slide the panel within limits while the pointer is over it.
 * ProcessInfo switches the edited room, first writing the form back into the previous one.
 */
using System;
using JalbeVia.Maps.Dungeon;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Newtonsoft.Json;

namespace FensaLia.Darza.MapMaker.Dungeon
{
    public class RoomMenu : MapMakerMenu
    {
        public RoomInfo RoomInfo;

        private readonly EnumOption<RoomShape> _roomShape;
        private readonly LabelNode _closeButton;

        public RoomMenu() : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background, new Rectangle(16, 16, 5, 5))
        {
            Size = new Vector2(280, 0);

            _closeButton = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Touchable = true,
                TouchColorShift = true
            };
            _closeButton.ScaleTo(24);
            _closeButton.ParentAnchor = new Vector2(0.5f, 0);
            _closeButton.Origin = new Vector2(0.5f, 0);
            _closeButton.Position.Y = 14;
            _closeButton.Text = "Close";
            // Hides the panel only when the touch ends over the label.
            _closeButton.OnTouchEnd = (n, t, c) =>
            {
                if (!c)
                    return;
                Hidden = true;
            };
            // base.AddChild skips the height growth; _closeButton must be assigned before
            // CreateEnumOption, whose AddChild call runs the override that reads
            // _closeButton.ScaledSize.
            base.AddChild(_closeButton);

            // A label 20 high placed 14 right of and 14 down from the top-left, showing Rectangle
            // until ProcessInfo supplies a room.
            _roomShape = CreateEnumOption("Room Shape:", typeof(RoomShape), RoomShape.Rectangle, 20, 14, -14);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            if (Scene == null)
                return;

            var mouse = Scene.GetMousePosition();

            if (Contains(FromSceneParent(new Vector3(mouse, 0))))
                Position.Y -= Scene.ScrollDelta * time.ElapsedSec * 50;
            // Keeps Y between 80 - Size.Y + 150 and 80; for Size.Y 300 that range is -70 to 80.
            Position.Y = Math.Max(80 - Size.Y + 150, Math.Min(80, Position.Y));
        }

        public override void AddChild(Node child)
        {
            base.AddChild(child);
            // The needed height is the child's depth below the top plus its own height, two
            // 14-unit margins and the close button. A child at Y -14 that is 32 high, with a
            // 24-high button, needs 14 + 32 + 14 + 14 + 24 = 98.
            Size.Y = Math.Max(Size.Y, -child.Position.Y + child.ScaledSize.Y + 14 + 14 + _closeButton.ScaledSize.Y);
        }

        public void ProcessInfo(RoomInfo info)
        {
            // The first call has no earlier room, so nothing is written back.
            if (RoomInfo != null)
            {
                SaveInfo();
            }

            // RoomInfo is held by reference, so SaveInfo writes into the caller's object, and the
            // current room's edits reach it only on the next ProcessInfo.
            RoomInfo = info;

            _roomShape.Value = info.Shape;
        }

        private void SaveInfo()
        {
            RoomInfo.Shape = _roomShape.Value;
        }

        private class EnemyCell : Sprite9SliceNode
        {
            private RoomMenu _menu;
            private TextFieldNode _name;
            private Node _edit;

            public EnemyCell(Vector2 size, RoomMenu menu) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background, new Rectangle(11, 11, 2, 2))
            {
                Size = size;
                _menu = menu;

                _name = TextureManager.LocalSprites.CreateTextField(new Vector2(size.X - 24, Size.Y * 0.35f), Size.Y * 0.27f);
                _name.ParentAnchor = new Vector2(0, 1);
                _name.Origin = new Vector2(0, 1);
                _name.Position = new Vector3(12, -12, 0);
                AddChild(_name);

                _edit = CreateBoolOption("Edit", size.Y * 0.3f);
                _edit.ParentAnchor = _edit.Origin = new Vector2(0.5f, 0);
                _edit.Position = new Vector3(0, 12, 0);
            }

            private void ButtonTouched(Node n, TouchLocation t, bool c)
            {

            }

            private Node CreateBoolOption(string text, float height)
            {
                var size = TextureManager.LocalSprites.CreateSquare();
                size.Color = new Color(200, 202, 204);
                size.SampleState = SampleStates.Point;
                size.ParentAnchor = new Vector2(0, 0);
                size.Origin = new Vector2(0, 0);
                size.Touchable = true;
                size.TouchColorShift = true;
                size.OnTouchEnd = ButtonTouched;
                AddChild(size);

                var inner = new LabelNode { Font = GameFont.Jaunt32, Outlined = true };
                inner.ScaleTo(height * 0.6f);
                inner.Text = text;
                size.AddChild(inner);

                // The square's width fits the label plus 0.4 × height of padding.
                size.Size = new Vector2(inner.ScaledSize.X + height * 0.4f, height);
                return size;
            }
        }
    }
}
