/*
 * Shows the player's current title as an item icon in a slot and lets a tap clear it. The
 * constructor creates a hidden icon and fills it through SetTitle if the player already has a
 * title. SetTitle switches between two states: for -1, the empty-slot background with the icon
 * hidden, and otherwise the plain slot showing the title's item sprite. Touch handling, hover,
 * Highlight and UnSelect all share _selected and the icon's GrowScale, growing the icon to 120%
 * and easing it back.
 */
using System;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Data;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia;

namespace FensaLia.Darza.Game.UI
{
    public class TitleSlot : SpriteNode
    {
        private static readonly Color Gray = ColorUtils.GetColor("#31353f");
        private static readonly Color Yellow = ColorUtils.GetColor("#f6ca00");
        private static readonly Color White = ColorUtils.GetColor("#ffffff");
        
        private ItemObject _icon;
        public Action<short> OnTitleSelected;
        public bool _selected;
        private int _index;

        public TitleSlot(GameObjectLayer gol) : base(new Sprite(TextureManager.LocalSprites.SlotWithNone, TextureManager.LocalTextures.UI))
        {
            Touchable = true;

            // This is a placeholder sprite that stays hidden until SetTitle shows a real title.
            var itemData = GameData.Shared.Emotes[4096];
            Sprite sprite = TextureManager.GetSprite(itemData.File, itemData.Index);
            _icon = new ItemObject(sprite);
            
            _icon.ScaleAspectHeight(Size.Y * 0.8f);
            _icon.Hidden = true;
            // The base scale is stored so hover animations always grow from, and return to, the
            // same size.
            _icon.GrowScale = _icon.Scale.X;

            AddChild(_icon);
            // The icon is also registered with the layer as draw-only.
            gol.AddDrawOnly(_icon);

            if (World.Shared.Player.Title != -1)
            {
                SetTitle(World.Shared.Player.Title);
            }
        }

        public void SetTitle(short type)
        {
            // Selection and icon scale are reset before the slot changes, so a grown icon does not
            // carry over to the new title.
            UnSelect();

            if (type == -1) 
            { 
                SetBackground(true);
                SetSprite(new Sprite(TextureManager.LocalSprites.SlotWithNone, TextureManager.LocalTextures.UI));
                _icon.Hidden = true;
                return;
            }

            SetBackground(false);

            // Each title maps to an item index, and that item's Type picks the sprite.
            var itemIndex = GameData.Shared.TitleToItem[type];
            Sprite sprite = TextureManager.GetSprite(GameData.Shared.Items[itemIndex].Type);
            _icon.SetSprite(sprite);

            _icon.Hidden = false;
        }

        public void SetBackground(bool hasNone)
        {
            var rect = hasNone ? TextureManager.LocalSprites.SlotWithNone : TextureManager.LocalSprites.Slot;
            SetSprite(new Sprite(rect, TextureManager.LocalTextures.UI), false);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            if ( !contains)
            {
                return;
            }

            // If a title is set, a tap removes it: the server is sent -1, the slot is emptied and
            // listeners receive -1.
            if (World.Shared.Player.Title != -1)
            {
                Networking.Client.SendPacket(new GmSetTitle { TitleType = -1 }, null);
                _selected = false;
                SetTitle((short)-1);
                OnTitleSelected?.Invoke((short)-1);
                return;
            }

            // This point is reached only when the player has no title, so listeners receive the
            // current value, which is -1.
            Highlight();
            _selected = true;

            OnTitleSelected?.Invoke(World.Shared.Player.Title);
        }

        public override void MouseEntered()
        {
            // A selected slot keeps its state while the pointer moves in and out.
            if (_selected) return;
            Highlight();
        }

        public override void MouseExited()
        {
            if (_selected) return;
            ReturnToNormal();
        }

        public void Highlight()
        {
            if (World.Shared.Player.Title == -1) return;
            // Running scale actions are cleared so the new animation does not compete with one
            // still in progress. With GrowScale 0.5, the icon eases to 0.6 over 0.2 seconds.
            _icon.RemoveAllActions();
            _icon.RunAction(NodeAction.ScaleTo(_icon.GrowScale * 1.2f, StepModifier.EaseOut, 0.2f));
        }

        private void ReturnToNormal()
        {
            // Without a title the icon is hidden, so no animation runs.
            if (World.Shared.Player.Title == -1) return;
            _icon.RemoveAllActions();
            _icon.RunAction(NodeAction.ScaleTo(_icon.GrowScale, StepModifier.EaseIn, 0.2f));
        }

        public void UnSelect()
        {
            _selected = false;
            ReturnToNormal();
        }
    }
}
