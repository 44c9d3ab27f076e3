/*
 * Keeps a stack of slide-to-accept cards for incoming trade and guild requests. AddTrade and
 * AddGuild insert a new card at the top, off to the left, and mark older cards from the same
 * source for removal. Tick, which has to be called each frame, eases every card toward its slot,
 * ages it, and fades and disposes cards marked for removal. Each card handles its own touches:
 * dragging it left past a fifth of its width sends the accept packet, and a tap that never leaves
 * the dead zone dismisses it.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Main.Src.Menus
{
    public class TradeRequestManager : Node
    {
        /// <summary>
        /// Cards at index 4 or beyond are marked for removal in Tick, so at most four stay without
        /// fading.
        /// </summary>
        private const int Amount_To_Show = 4;
        /// <summary>
        /// A card is marked for removal once its time, summed from Tick's step, reaches this value.
        /// </summary>
        private const float Time_To_Remove = 10f;

        private float width;
        private List<Request> requests = new List<Request>();

        public TradeRequestManager(float width)
        {
            this.width = width;
        }

        public void RemoveAllRequests()
        {
            // The i--, i++ update leaves i at 0, so each pass disposes and removes the first card
            // until the list is empty.
            for (int i = 0; i < requests.Count; i--, i++)
            {
                requests[i].dispose();
                requests.RemoveAt(i);
            }
        }

        public void AddTrade(String from, int fromId)
        {
            // Earlier cards from the same player id are faded out rather than removed at once, so
            // Tick is the one that disposes them.
            for (int i = 0; i < requests.Count; i++)
            {
                Request req = requests[i];
                if (req.fromId == fromId)
                {
                    req.removing = true;
                }
            }

            Vector2 size = new Vector2(width, width * 0.4f);
            TradeRequest tr = new TradeRequest(size, from, fromId);
            // The card starts one width to the left and its targetX stays 0, so Tick slides it
            // into view. Inserting at index 0 gives it the top slot and pushes the others down.
            tr.position.X = -size.X;
            addChild(tr);
            requests.Insert(0, tr);
        }

        public void AddGuild(String from, string fromPlayer)
        {
            // Guild cards replace earlier cards whose from value matches.
            for (int i = 0; i < requests.Count; i++)
            {
                Request req = requests[i];
                if (req.from == from)
                {
                    req.removing = true;
                }
            }

            Vector2 size = new Vector2(width, width * 0.4f);
            GuildRequest gr = new GuildRequest(size, from, fromPlayer);
            gr.position.X = -size.X;
            addChild(gr);
            requests.Insert(0, gr);
        }

        public void Tick(float step)
        {
            float offY = 0;
            for (int i = 0; i < requests.Count; i++)
            {
                Request req = requests[i];
                // A card held by a finger follows the finger instead, so its X easing is skipped.
                if (!req.touching)
                {
                    float diffc = req.targetX - req.position.X;
                    // X moves by the remaining gap times 3 × step each tick; a gap of 100 at a
                    // step of 0.016 moves 4.8. Within 3 units, X is set to 0 rather than to
                    // targetX.
                    if (Math.Abs(diffc) > 3)
                    {
                        req.position.X += diffc * step * 3;
                    }
                    else
                    {
                        req.position.X = 0;
                    }
                }
                // Slots stack top-down by card height, so each card's targetY is the sum of the
                // heights above it, for example 0, 80 and 160 for 80-high cards.
                req.targetY = offY;
                offY += req.size.Y;

                float diff = req.targetY - req.position.Y;
                if (Math.Abs(diff) > 3)
                {
                    // Y eases the same way at twice the step, and snaps exactly to targetY within
                    // 3 units.
                    req.position.Y += diff * step * 2;
                }
                else
                {
                    req.position.Y = req.targetY;
                }

                req.time += step;
                // i + 1 > Amount_To_Show is true from index 4 on, so a fifth card marks the
                // oldest, bottom card for fading.
                if (req.time >= Time_To_Remove || i + 1 > Amount_To_Show)
                {
                    req.removing = true;
                }

                // Fading pauses while the card is touched; otherwise alpha falls by 3 × step per
                // tick.
                if (req.removing && !req.touching)
                {
                    req.alpha -= step * 3;
                    if (req.alpha <= 0)
                    {
                        req.dispose();
                        requests.RemoveAt(i);
                        // Stepping i back keeps the card that shifted into index i from being
                        // skipped.
                        i--;
                    }
                }
            }
        }

        #region Request

        /// <summary>
        /// Shared card state. targetX and targetY are the slot Tick eases toward, removing starts
        /// the fade, and time is the card's age. touchId holds the id of the finger on the card, or
        /// -1.
        /// </summary>
        private class Request : Node
        {
            public float targetX;
            public float targetY;

            public bool removing = false;
            public float time = 0;

            public int fromId;
            public String from;
            public Vector2 size;

            protected int touchId = -1;
            public bool touching
            {
                get
                {
                    return touchId != -1;
                }
            }
        }

        private class TradeRequest : Request
        {
            private Color green = new Color(0, 291, 0);
            private Color red = new Color(291, 0, 0);
            private SquareNode back;

            private float startX;
            private float touchTime;
            private bool canDecline = true;

            public TradeRequest(Vector2 size, String from, int fromId)
            {
                this.size = size;
                this.fromId = fromId;
                this.from = from;

                // The back square is the only touchable node and carries all three handlers. Its
                // zero anchor puts the card's origin at its top-left corner, which matches the
                // stacking in Tick.
                back = new SquareNode(size);
                back.color = Color.Black;
                back.alpha = 0.5f;
                back.touchable = true;
                back.onTouchBegan = OnTouchBegin;
                back.onTouchMoved = OnTouchMoved;
                back.onTouchEnd = OnTouchEnd;
                back.anchorPoint = Vector2.Zero;
                addChild(back);

                // The inner square is inset by 5% of the width on both axes and centred.
                SquareNode foreground = new SquareNode(size - new Vector2(size.X * 0.05f));
                foreground.color = Color.Black;
                foreground.alpha = 0.2f;
                foreground.position = size / 2f;
                addChild(foreground);


                //Line 1
                LabelNode line1 = new LabelNode();
                line1.textSize = size.Y * 0.24f;
                line1.hAlign = HorizontalAlignment.Left;
                line1.color = Color.LightGray;
                line1.text = "Trade with";
                line1.position.X = size.X * 0.08f;
                line1.position.Y = size.Y * 0.26f;
                addChild(line1);

                //Line 2
                LabelNode line2 = new LabelNode();
                line2.textSize = size.Y * 0.32f;
                line2.hAlign = HorizontalAlignment.Left;
                line2.color = Color.White;
                line2.bold = true;
                line2.text = from;
                line2.position.X = size.X * 0.08f;
                line2.position.Y = size.Y * 0.6f;
                addChild(line2);

                //Slide
                LabelNode slide = new LabelNode();
                slide.textSize = size.Y * 0.26f;
                slide.hAlign = HorizontalAlignment.Right;
                slide.color = green;
                slide.bold = true;
                slide.text = "<Slide";
                slide.position.X = size.X * 0.94f;
                slide.position.Y = size.Y * 0.5f;
                addChild(slide);
            }

            private void OnTouchBegin(Node n, TouchLocation t)
            {
                // Only the first finger is tracked, and a card that is already fading ignores new
                // touches. canDecline is reset so that each new touch starts as a possible
                // tap-to-dismiss.
                if (touchId == -1 && !removing)
                {
                    touchId = t.Id;
                    startX = t.Position.X;
                    touchTime = time;
                    canDecline = true;
                }
            }

            private void OnTouchMoved(Node n, TouchLocation t)
            {
                if (t.Id == touchId)
                {
                    float diff = t.Position.X - startX;
                    // Only leftward drags count: the offset is clamped between minus the card
                    // width and 0.
                    diff = Math.Max(Math.Min(0, diff), -size.X);
                    //We leave a little room before it snaps
                    if (diff > -size.X * 0.03f)
                    {
                        diff = 0;
                    }
                    else
                    {
                        // Once the drag leaves the 3% dead zone (9 units on a 300-wide card), this
                        // touch can no longer dismiss the card. touchTime tracks the last moment
                        // the finger was outside the zone.
                        touchTime = time;
                        canDecline = false;
                    }
                    position.X = diff;

                    // Holding still inside the dead zone for more than 0.15 of Tick time turns the
                    // back red, showing that releasing will dismiss. Otherwise the back shades
                    // toward green with the drag distance.
                    if (diff == 0 && time - touchTime > 0.15f && canDecline)
                    {
                        back.color = red;
                    }
                    else
                    {
                        ChangeColor(diff);
                    }
                }
            }

            private void OnTouchEnd(Node n, TouchLocation t, bool cancelled)
            {
                if (t.Id == touchId)
                {
                    touchId = -1;

                    float diff = t.Position.X - startX;
                    diff = Math.Max(Math.Min(0, diff), -size.X);

                    // The decision uses the release position. A release more than 20% of the width
                    // to the left (60 of 300) sends the trade packet with the sender's id, and the
                    // card is aimed two widths left while it fades.
                    if (diff < -size.X * 0.2)
                    {
                        Client.shared.Send(new TradeRequestPacket()
                        {
                            objId = fromId
                        });
                        removing = true;
                        targetX = -size.X*2;
                    }
                    else
                    {
                        // A shorter release dismisses the card only if it never left the dead
                        // zone; otherwise the card stays and Tick eases it back to X = 0.
                        if (canDecline)
                        {
                            removing = true;
                        }
                    }
                }
            }

            private void ChangeColor(float diff)
            {
                float percent;
                if (diff == 0)
                    percent = 0;
                else
                {
                    // Full green is reached at half the width: on a 300-wide card a drag of -75
                    // gives 0.5, and -150 or more gives 1. Each channel of green is scaled by this
                    // fraction, so no drag gives black.
                    percent = Math.Min(1, diff / (-size.X * 0.5f));
                }
                float rChange = (float)green.R / byte.MaxValue * percent;
                float gChange = (float)green.G / byte.MaxValue * percent;
                float bChange = (float)green.B / byte.MaxValue * percent;
                back.color = new Color(rChange, gChange, bChange);
            }
        }

        /// <summary>
        /// Same card layout and gesture rules as TradeRequest, but it is matched by from instead of
        /// a player id, and accepting sends a GuildInvitePacket whose counter is fromPlayer.
        /// </summary>
        private class GuildRequest : Request
        {
            private Color green = new Color(0, 291, 0);
            private Color red = new Color(291, 0, 0);
            private SquareNode back;
            private String fromPlayer;

            private float startX;
            private float touchTime;
            private bool canDecline = true;

            public GuildRequest(Vector2 size, String from, string fromPlayer)
            {
                this.size = size;
                this.from = from;
                this.fromPlayer = fromPlayer;

                back = new SquareNode(size);
                back.color = Color.Black;
                back.alpha = 0.5f;
                back.touchable = true;
                back.onTouchBegan = OnTouchBegin;
                back.onTouchMoved = OnTouchMoved;
                back.onTouchEnd = OnTouchEnd;
                back.anchorPoint = Vector2.Zero;
                addChild(back);

                SquareNode foreground = new SquareNode(size - new Vector2(size.X * 0.05f));
                foreground.color = Color.Black;
                foreground.alpha = 0.2f;
                foreground.position = size / 2f;
                addChild(foreground);


                //Line 1
                LabelNode line1 = new LabelNode();
                line1.textSize = size.Y * 0.24f;
                line1.hAlign = HorizontalAlignment.Left;
                line1.color = Color.LightGray;
                line1.text = "Join guild";
                line1.position.X = size.X * 0.08f;
                line1.position.Y = size.Y * 0.26f;
                addChild(line1);

                //Line 2
                LabelNode line2 = new LabelNode();
                line2.textSize = size.Y * 0.32f;
                line2.hAlign = HorizontalAlignment.Left;
                line2.color = Color.White;
                line2.bold = true;
                line2.text = from;
                line2.position.X = size.X * 0.08f;
                line2.position.Y = size.Y * 0.6f;
                addChild(line2);

                //Slide
                LabelNode slide = new LabelNode();
                slide.textSize = size.Y * 0.26f;
                slide.hAlign = HorizontalAlignment.Right;
                slide.color = green;
                slide.bold = true;
                slide.text = "<Slide";
                slide.position.X = size.X * 0.94f;
                slide.position.Y = size.Y * 0.5f;
                addChild(slide);
            }

            private void OnTouchBegin(Node n, TouchLocation t)
            {
                // As with trade cards, a card that is fading or already held ignores a new finger.
                if (touchId == -1 && !removing)
                {
                    touchId = t.Id;
                    startX = t.Position.X;
                    touchTime = time;
                    canDecline = true;
                }
            }

            private void OnTouchMoved(Node n, TouchLocation t)
            {
                if (t.Id == touchId)
                {
                    float diff = t.Position.X - startX;
                    // Uses the same leftward clamp, 3% dead zone and 0.15 hold before turning red
                    // as the trade card.
                    diff = Math.Max(Math.Min(0, diff), -size.X);
                    //We leave a little room before it snaps
                    if (diff > -size.X * 0.03f)
                    {
                        diff = 0;
                    }
                    else
                    {
                        touchTime = time;
                        canDecline = false;
                    }
                    position.X = diff;

                    if (diff == 0 && time - touchTime > 0.15f && canDecline)
                    {
                        back.color = red;
                    }
                    else
                    {
                        ChangeColor(diff);
                    }
                }
            }

            private void OnTouchEnd(Node n, TouchLocation t, bool cancelled)
            {
                if (t.Id == touchId)
                {
                    touchId = -1;

                    float diff = t.Position.X - startX;
                    diff = Math.Max(Math.Min(0, diff), -size.X);

                    // The same 20% threshold as the trade card decides between accepting and the
                    // dismiss-or-return path.
                    if (diff < -size.X * 0.2)
                    {
                        Client.shared.Send(new GuildInvitePacket()
                        {
                            counter = fromPlayer
                        });
                        removing = true;
                        targetX = -size.X * 2;
                    }
                    else
                    {
                        if (canDecline)
                        {
                            removing = true;
                        }
                    }
                }
            }

            private void ChangeColor(float diff)
            {
                float percent;
                if (diff == 0)
                    percent = 0;
                else
                {
                    // Same fraction as the trade card: full green at half the width.
                    percent = Math.Min(1, diff / (-size.X * 0.5f));
                }
                float rChange = (float)green.R / byte.MaxValue * percent;
                float gChange = (float)green.G / byte.MaxValue * percent;
                float bChange = (float)green.B / byte.MaxValue * percent;
                back.color = new Color(rChange, gChange, bChange);
            }
        }

        #endregion Request
    }
}
