/*
 * Builds touch controls for the mobile HUD: a button holding a slot, chat bubbles sized to their
 * content, a button that fans recent player chats out as tappable bubbles, and a volume meter that
 * hides itself. TPButton creates its bubbles when a touch begins and keeps them in _bubbles while
 * the finger moves. When the touch ends, it acts on the bubble under the finger, fades all bubbles
 * out and drops the array. If the touch ends while _bubbles is null, it only releases the button.
 * VolumeDisplay stays visible for a countdown that each Show call restarts and that Update runs
 * down.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using WelleMex.Packets.Game.Client;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes.Actions;
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile
{
    public class PlaceholderButton : SpriteNode
    {
        /// <summary>
        /// Slot child whose height is held at 40% of the button's by Resize and the setters, and
        /// whose Hidden flag follows the button's on each LateUpdate.
        /// </summary>
        private readonly Slot _slot;

        public PlaceholderButton(float size, SlotTypeSprites placeholder, Slot slot) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Button)
        {
            Size = new Vector2(size);
            _slot = slot;
            slot.SetPlaceholder(TextureManager.GetSlotType(placeholder));
            AddChild(slot);
            Touchable = true;
            TouchColorShift = true;
            Color = ColorUtils.DarkenColor(UIColors.BetaDarkText, 0.66f);
        }

        protected override void UpdateInteractiveColor()
        {
            base.UpdateInteractiveColor();
        }

        public void Resize(float size)
        {
            Size = new Vector2(size);
            // Keeps aspect, so for example size 60 gives a slot 24 high.
            _slot.ScaleAspectHeight(Size.Y * 0.4f);
        }

        public void SetPlaceholder(SlotType placeholder)
        {
            _slot.SetPlaceholder(TextureManager.GetSlotTypeSprite(placeholder));
            // New slot content can change its natural size, so each setter applies the 40% height
            // rule again afterwards.
            _slot.ScaleAspectHeight(Size.Y * 0.4f);
        }

        public void SetPlaceholder(SlotTypeSprites placeholder)
        {
            _slot.SetPlaceholder(TextureManager.GetSlotType(placeholder));
            _slot.ScaleAspectHeight(Size.Y * 0.4f);
        }

        public void SetItem(JalbeVia.Structures.Item item)
        {
            _slot.SetItem(item);
            _slot.ScaleAspectHeight(Size.Y * 0.4f);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Copied after every update, so hiding the button also hides its slot.
            _slot.Hidden = Hidden;
        }
    }

    /// <summary>
    /// Rounded bubble holding either an emote sprite chosen by type or a text label; Message stays
    /// null in the emote form.
    /// </summary>
    public class QuickChatBubble : Sprite9SliceNode
    {
        public string Message;
        public short Type;
        private LabelNode _label;
        private ItemObject _emote;

        public QuickChatBubble(short type, float height, GameObjectLayer gol) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Mobile_Quick_Chat, TextureManager.LocalSprites.Mobile_Quick_Chat_Insets)
        {
            Type = type;
            // Padding on each side is 20% of the height, and width is content width plus both
            // paddings, never under 44. Example: height 50 gives padding 10, so an 80-wide label
            // yields width 100, while a 10-wide one yields 30, raised to 44.
            float padding = height * 0.2f;

            _emote = new ItemObject(TextureManager.GetSprite(type));
            _emote.ScaleAspectHeight(height * 0.75f);

            AddChild(_emote);
            // The emote is a child of this node and is also registered with the given layer for
            // drawing only.
            gol.AddDrawOnly(_emote);

            var size = new Vector2(_emote.ScaledSize.X + padding * 2, height);
            size.X = System.Math.Max(size.X, 44f);

            Size = size;
        }

        public QuickChatBubble(float height, string message, GameObjectLayer gol) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Mobile_Quick_Chat, TextureManager.LocalSprites.Mobile_Quick_Chat_Insets)
        {
            Message = message;
            float padding = height * 0.2f;

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt32;
            _label.Text = message;
            _label.Color = ColorUtils.GetColor("#333333");
            _label.Origin = new Vector2(0.5f, 0.5f);
            _label.ParentAnchor = new Vector2(0.5f, 0.5f);
            // Label is half the bubble height and centred, since origin and parent anchor are both
            // 0.5.
            _label.ScaleAspectHeight(height * 0.5f);
            _label.ForceGameObjectDraw = true;
            _label.GlowColor = Color.Transparent;
            AddChild(_label);
            gol.AddDrawOnly(_label);
            var size = new Vector2(_label.ScaledSize.X + padding * 2, height);
            size.X = System.Math.Max(size.X, 44f);

            Size = size;
            // Offset is applied after sizing, so it does not change the width computed above.
            _label.Position = new Vector3(2f, -3f, 0);
        }
    }

    public class TPButton : SpriteNode
    {
        /// <summary>
        /// Bubbles for the current press, or null when none are showing; TouchMoved and TouchEnded
        /// check this.
        /// </summary>
        private QuickChatBubble[] _bubbles;
        private GameObjectLayer _gol;

        public TPButton() : base(TextureManager.GetUI(FensaLia.Data.UI.TP))
        {
            Touchable = true;
            TouchColorShift = true;
            _gol = new GameObjectLayer();
            // Bubble content is registered for drawing with this layer, and this node's children
            // are ordered by Layer.
            _gol.Layer = 9999;
            AddChild(_gol);
            SortFunction = SortFunction.Layer;
        }

        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);

            // Snapshot taken at touch start; no recent chats gives an empty array, not null.
            string[] chats = World.Shared.RecentPlayerChats.ToArray();
            var bubbles = new QuickChatBubble[chats.Length];
            for (int i = 0; i < chats.Length; i++)
            {
                // Bubbles run left to right. The first starts past the button's width plus a
                // 4-unit scaled margin, each later one at the previous bubble's X plus its width,
                // and each gets a further 10 gap. Example: width 40 at scale 1 puts the first at
                // 54; if it is 100 wide, the second lands at 164.
                float X = ScaledSize.X + Scale.X * 4;
                if (i != 0)
                {
                    var prev = bubbles[i-1];
                    X = prev.Position.X + (prev.ScaledSize.X);
                }

                var chat = chats[i];
                // Bubble height is the button height, but at least 50.
                var bubble = new QuickChatBubble(System.Math.Max(Size.Y, 50), chat, _gol);
                bubble.Origin = new Vector2(0, 0.5f);
                bubble.ParentAnchor = new Vector2(0, 0.5f);
                bubble.Position = new Vector3(X + 10f, 0, 0);
                // Bubbles start invisible at Y 0, and ShowBubbles fades them in and lifts them to
                // twice the button height.
                bubble.Alpha = 0;
                AddChild(bubble);

                bubbles[i] = bubble;
            }

            _bubbles = bubbles;
            ShowBubbles();
        }

        private void ShowBubbles()
        {
            foreach (var bubble in _bubbles)
            {
                // Named actions are removed first, so a new show or hide replaces any fade or move
                // still running on the same bubble rather than running alongside it.
                bubble.RemoveAction("bubble1");
                bubble.RemoveAction("bubble2");

                bubble.RunAction(NodeAction.FadeIn(0.2f, JalbeVia.Structures.StepModifier.InOut, 1), "bubble1");
                bubble.RunAction(NodeAction.MoveYTo(Size.Y * 2, JalbeVia.Structures.StepModifier.InOut, 0.2f), "bubble2");
            }
        }

        private void HideBubbles()
        {
            foreach (var bubble in _bubbles)
            {
                bubble.RemoveAction("bubble1");
                bubble.RemoveAction("bubble2");

                // Removal follows the 0.2 s fade, so hidden bubbles leave the tree while the move
                // back to Y 0 runs in parallel.
                bubble.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.2f, JalbeVia.Structures.StepModifier.InOut, 1), NodeAction.RemoveFromParent()), "bubble1");
                bubble.RunAction(NodeAction.MoveYTo(0, JalbeVia.Structures.StepModifier.InOut, 0.2f), "bubble2");
            }
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            if (_bubbles == null) return;
            // Highlighting applies only while the finger is outside the button: the bubble under
            // it turns grey and the others white.
            if (!Contains(FromSceneParent(XNAUtils.Vector3(touch.Position))))
            {
                for (int i = 0; i < _bubbles.Length; i++)
                {
                    var bubble = _bubbles[i];
                    if (bubble.Contains(bubble.FromSceneParent(XNAUtils.Vector3(touch.Position))))
                    {
                        bubble.Color = ColorUtils.GetColor("#aaaaaa");
                    }
                    else
                    {
                        bubble.Color = Color.White;
                    }
                }
            }
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            var ownClick = false;

            if (!Contains(FromSceneParent(XNAUtils.Vector3(touch.Position))))
            {
                // This loop is skipped when another touch has already cleared the bubbles.
                for (int i = 0; _bubbles != null && i < _bubbles.Length; i++)
                {
                    var bubble = _bubbles[i];
                    if (bubble.Contains(bubble.FromSceneParent(XNAUtils.Vector3(touch.Position))))
                    {
                        // A message containing a slash is copied into the mobile chat box and the
                        // press ends through the base with contains true. Any other message is
                        // sent as a /tp command targeting that message.
                        if (bubble.Message.Contains("/"))
                        {
                            if (Scene is GameScene gs)
                            {
                                if (gs.GameUI is MobileUI mg)
                                {
                                    mg.ChatBox.Text = bubble.Message;
                                }
                            }
                            base.TouchEnded(touch, true);
                            ownClick = true;
                        }
                        else
                        {
                            Client.SendPacket(new GmChat() { Text = "/tp " + bubble.Message });
                        }
                    }
                }
            }
            else
            {
                base.TouchEnded(touch, contains);
                ownClick = true;
            }

            // When the base handler was not called, the touch bookkeeping is done here directly:
            // the count drops, OnTouchEnd fires with the original contains flag, and the pressed
            // state and colour are refreshed.
            if (!ownClick)
            {
                _touchCount--;
                OnTouchEnd?.Invoke(this, touch, contains);
                _pressed = _touchCount > 0;
                UpdateInteractiveColor();
            }
            // Bubbles are hidden and the array cleared on every release, whatever was tapped.
            if (_bubbles != null)
                HideBubbles();
            _bubbles = null;
        }
    }

    public class VolumeDisplay : Node
    {
        /// <summary>
        /// Icon to the left (right-edge origin), the full-pip bar to its right, and a half-alpha
        /// square marking an odd half step at the bar's end.
        /// </summary>
        private readonly SpriteNode _sprite, _bar, _partialBar;
        /// <summary>
        /// Seconds left before Update hides the display; 0 or less means no countdown is running.
        /// </summary>
        private float _displayTime;


        public VolumeDisplay(float height)
        {
            _sprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Audio));
            _sprite.Size = new Vector2(height * 4f);
            _sprite.Origin = new Vector2(1, 0.5f);
            AddChild(_sprite);
            _bar = TextureManager.LocalSprites.CreateSquare();
            // Full width is 8 heights, one square pip per height, so Scale.X 1 means maximum
            // volume.
            _bar.Size = new Vector2(height * 8f, height);
            _bar.Origin = new Vector2(0, 0.5f);
            _bar.SampleState = SampleStates.Point;
            AddChild(_bar);
            // partial bar
            _partialBar = TextureManager.LocalSprites.CreateSquare();
            _partialBar.Size = new Vector2(height, height);
            _partialBar.Origin = new Vector2(0, 0.5f);
            _partialBar.SampleState = SampleStates.Point;
            _partialBar.Alpha = 0.5f;
            AddChild(_partialBar);

            Hidden = true;
        }

        public void Show(float volume)
        {
            Hidden = false;
            _sprite.SetSprite(TextureManager.GetUI(volume == 0 ? FensaLia.Data.UI.AudioMute : FensaLia.Data.UI.Audio));
            // round half up
            var vol = (int)(volume * 16 + 0.5f);
            // each pip is 0.5 wide
            var bars = vol / 2;
            // add a partial bar for an odd half step
            var partialBar = vol % 2 == 1;

            // Example: volume 0.7 gives 11.7, truncated to 11, so 5 pips (scale 0.625) plus a
            // partial pip. Volume 1 gives 16, so 8 pips and no partial.
            _bar.Scale.X = bars / 8f;
            _partialBar.Hidden = !partialBar;
            // The partial pip starts where the scaled bar ends, 5 heights in for the 0.7 example.
            _partialBar.Position.X = _bar.Scale.X * _bar.Size.X;
            // Each call restarts the three-second countdown.
            _displayTime = 3;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            if (_displayTime > 0)
            {
                // Once the countdown crosses zero, the outer check stops further decrements.
                _displayTime -= time.ElapsedSec;
                if (_displayTime <= 0)
                {
                    Hidden = true; // auto hide
                }
            }
        }
    }
}
