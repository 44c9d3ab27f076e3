/*
 * Quick-chat button that, on a press, fans out two rows of bubbles beside it: the four saved text
 * messages and up to eight saved emotes. TouchBegan builds both rows from preferences and animates
 * them in. TouchMoved greys whichever bubble is under the finger. TouchEnded acts on the bubble
 * under the release point, then animates every bubble out. All bubbles are children of this node
 * and share one object layer, and _bubbles serves as the open-menu flag: it is set at the end of
 * TouchBegan and cleared at the end of TouchEnded.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile
{
    public class ChatButton : SpriteNode
    {
        /// <summary>
        /// Text bubbles of the current press, in message order; null while no press is open.
        /// </summary>
        private QuickChatBubble[] _bubbles;
        /// <summary>
        /// Eight emote slots, indexed by preference slot minus one; a slot with no valid emote
        /// stays null, so every loop over this array null-checks its entries.
        /// </summary>
        private QuickChatBubble[] _emoteBubbles;
        private GameObjectLayer _gol;

        public ChatButton() : base(TextureManager.GetUI(FensaLia.Data.UI.Chat))
        {
            Touchable = true;
            TouchColorShift = true;
            
            // Shared object layer handed to every bubble; with SortFunction.Layer, its layer of
            // 9999 orders it after children with a lower layer.
            _gol = new GameObjectLayer();
            _gol.Layer = 9999;
            AddChild(_gol);
            
            SortFunction = SortFunction.Layer;
        }

        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
        	// The four quick messages are read on each press, so a changed preference shows on the
        	// next touch.
        	var m1 = Prefs.LoadOption(Options.QuickMessage1).GetValue<string>();
        	var m2 = Prefs.LoadOption(Options.QuickMessage2).GetValue<string>();
        	var m3 = Prefs.LoadOption(Options.QuickMessage3).GetValue<string>();
        	var m4 = Prefs.LoadOption(Options.QuickMessage4).GetValue<string>();
            var strs = new [] { m1, m2, m3, m4 };

            QuickChatBubble[] bubbles = new QuickChatBubble[strs.Length];
            float bx = 0;
            for (int i = 0; i < strs.Length; i++)
            {
                // The first bubble starts past the button's right edge plus a 4-unit scaled gap;
                // later bubbles start at the previous bubble's right edge, and 10 more is added
                // below. For example, button width 60 at scale 1 puts the first bubble at 74, and
                // a 100-wide first bubble puts the second at 184.
                float x = ScaledSize.X + Scale.X * 4;

                if (i != 0)
                {
                    QuickChatBubble setter = bubbles[i - 1];
                    x = setter.Position.X + setter.ScaledSize.X;
                }
                string message = strs[i];
                // Bubble height follows the button's height but never drops below 50.
                QuickChatBubble b = new QuickChatBubble(Math.Max(Size.Y, 50), message, _gol);
                // Left-middle origin on the button's left-middle anchor, so x offsets are measured
                // from the button's left edge.
                b.Origin = new Vector2(0, 0.5f);
                b.ParentAnchor = new Vector2(0, .5f);
                b.Position = new Vector3(x + 10, 0, 0);
                // Starts invisible; ShowBubbles fades it in.
                b.Alpha = 0;
            
                AddChild(b);
                // Overwritten on each pass, so only the last text bubble's height plus a 3-unit
                // scaled gap survives; it becomes the emote row's starting Y.
                bx = b.ScaledSize.Y + b.Scale.Y * 3;
                bubbles[i] = b;
            }
            

            _emoteBubbles = new QuickChatBubble[8];
            // realI counts the emotes placed so far and lastI holds the slot of the last one. Each
            // emote chains off the previously placed emote, and the first placed one starts at the
            // base x even when earlier slots were empty.
            int realI = 0;
            int lastI = 0;
            for (int i = 0; i < 8; i++)
            {
                float x = ScaledSize.X + Scale.X * 4;

                if (i != 0 && realI != 0)
                {
                    QuickChatBubble setter = _emoteBubbles[lastI];
                    x = setter.Position.X + setter.ScaledSize.X;
                }
                // Preference slots are numbered 1 to 8; a value of -1, or an id missing from the
                // emote table, leaves the slot null.
                int type = Prefs.get_emote(i + 1);
                if (type != -1 && GameData.Shared.Emotes.ContainsKey((short)type))
                {
                    realI++;
                    QuickChatBubble b = new QuickChatBubble((short)type, Math.Max(Size.Y, 50), _gol);
                    b.Origin = new Vector2(0, 0.5f);
                    b.ParentAnchor = new Vector2(0, .5f);
                    b.Position = new Vector3(x + 10, bx, 0);
                    b.Alpha = 0;
            
                    AddChild(b);
                    _emoteBubbles[i] = b;
                    lastI = i;
                }
            }

            // Stored only after both rows exist; TouchMoved and TouchEnded treat a non-null array
            // as an open menu.
            _bubbles = bubbles;
            
            ShowBubbles();
        }

        private void ShowBubbles()
        {
            foreach (QuickChatBubble bubble in _bubbles)
            {
                // Removing the named actions first cancels any show or hide still running, since
                // both methods use the key bubble1 for opacity and bubble2 for movement.
                bubble.RemoveAction("bubble1");
                bubble.RemoveAction("bubble2");
                bubble.RunAction(NodeAction.FadeIn(0.2f), "bubble1");
                bubble.RunAction(NodeAction.MoveYTo(Size.Y * 2, StepModifier.Linear, 0.2f), "bubble2");
            }
            foreach (QuickChatBubble bubble in _emoteBubbles)
            {
                if (bubble != null)
                {
                    bubble.RemoveAction("bubble1");
                    bubble.RemoveAction("bubble2");
                    bubble.RunAction(NodeAction.FadeIn(0.2f), "bubble1");
                    // Emotes settle at four times the button height, twice as far out as the text
                    // row.
                    bubble.RunAction(NodeAction.MoveYTo(Size.Y * 4, StepModifier.Linear, 0.2f), "bubble2");
                }
            }
        }

        private void HideBubbles()
        {
            foreach (QuickChatBubble bubble in _bubbles)
            {
                bubble.RemoveAction("bubble1");
                bubble.RemoveAction("bubble2");
                // The bubble fades and then detaches from its parent while sliding back to Y 0 in
                // parallel; after 0.2 s it is gone from the tree.
                bubble.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.2f), NodeAction.RemoveFromParent()), "bubble1");
                bubble.RunAction(NodeAction.MoveYTo(0, StepModifier.Linear, 0.2f), "bubble2");
            }
            foreach (QuickChatBubble bubble in _emoteBubbles)
            {
                if (bubble != null)
                {
                    bubble.RemoveAction("bubble1");
                    bubble.RemoveAction("bubble2");
                    bubble.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.2f), NodeAction.RemoveFromParent()), "bubble1");
                    bubble.RunAction(NodeAction.MoveYTo(0, StepModifier.Linear, 0.2f), "bubble2");
                }
            }
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            // With no open menu there are no bubbles to highlight.
            if (_bubbles == null) return;
            // Highlighting runs only while the finger is off the button itself; moving back onto
            // the button leaves the last colours as they were.
            if (!Contains(FromSceneParent(XNAUtils.Vector3(touch.Position))))
            {
                for (int i = 0; i < _bubbles.Length; i++)
                {
                    QuickChatBubble bubble = _bubbles[i];
                    if (bubble.Contains(bubble.FromSceneParent(XNAUtils.Vector3(touch.Position))))
                    {
                        // Grey marks the bubble a release here would pick; every other bubble
                        // resets to white.
                        bubble.Color = ColorUtils.GetColor("#aaaaaa", 1);
                    }
                    else
                    {
                        bubble.Color = Color.White;
                    }
                }
                for (int i = 0; i < _emoteBubbles.Length; i++)
                {
                    QuickChatBubble bubble = _emoteBubbles[i];
                    if (bubble != null)
                    {
                        if (bubble.Contains(bubble.FromSceneParent(XNAUtils.Vector3(touch.Position))))
                        {
                            bubble.Color = ColorUtils.GetColor("#aaaaaa", 1);
                        }
                        else
                        {
                            bubble.Color = Color.White;
                        }
                    }
                }
            }
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            // Records whether base.TouchEnded already ran, so the touch bookkeeping below runs
            // once per release.
            bool used = false;
            // A release on the button itself just ends the press; a release elsewhere acts on
            // every bubble that contains the point.
            if (!Contains(FromSceneParent(XNAUtils.Vector3(touch.Position))))
            {
                // The loop condition tolerates _bubbles being null.
                for (int i = 0; _bubbles != null && i < _bubbles.Length; i++)
                {
                    QuickChatBubble bubble = _bubbles[i];
                    if (bubble.Contains(bubble.FromSceneParent(XNAUtils.Vector3(touch.Position))))
                    {
                        // A message containing a slash anywhere is treated as a command. It is
                        // copied into the mobile chat box for editing instead of being sent, and
                        // only when the scene is a GameScene whose GameUI is a MobileUI.
                        if (bubble.Message.Contains("/", StringComparison.Ordinal))
                        {
                            GameScene gs = Scene as GameScene;
                            if (gs != null)
                            {
                                MobileUI mui = gs.GameUI as MobileUI;
                                if (mui != null)
                                {
                                    mui.ChatBox.Text = bubble.Message;
                                }
                            }
                            // Ends the touch through the base class as if it had finished inside
                            // the button.
                            base.TouchEnded(touch, true);
                            used = true;
                        }
                        else
                        {
                            // A plain message is sent directly as a chat packet.
                            Client.SendPacket(new GmChat()
                            {
                                Text = bubble.Message
                            }, null);
                        }
                    }
                }
                for (int i = 0; i < _emoteBubbles.Length; i++)
                {
                    QuickChatBubble bubble = _emoteBubbles[i];
                    if (bubble != null && bubble.Contains(bubble.FromSceneParent(XNAUtils.Vector3(touch.Position))))
                    {
                        // The emote id is also used as an item id, and that item's emote command
                        // is sent as a slash command.
                        ItemData item = GameData.Shared.Items[bubble.Type];
                        Client.SendPacket(new GmChat()
                        {
                            Text = $"/{item.EmoteCommand}"
                        }, null);
                    }
                }
            }
            else
            {
                base.TouchEnded(touch, contains);
                used = true;
            }

            if (!used)
            {
                // The bookkeeping is done by hand because base.TouchEnded did not run on this
                // path: the touch count drops by one, OnTouchEnd is raised, and the pressed state
                // and colour are refreshed.
                _touchCount--;

                OnTouchEnd?.Invoke(this, touch, contains);

                _pressed = _touchCount > 0;

                UpdateInteractiveColor();
            }
            // Every release closes the menu, whichever branch ran.
            if (_bubbles != null)
                HideBubbles();
            _bubbles = null;
        }
    }
}
