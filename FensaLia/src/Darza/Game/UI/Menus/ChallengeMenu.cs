/*
 * Builds a full-screen dimmed overlay that lists one row per challenge inside a scroll view, and
 * keeps those rows in step with server updates. The constructor creates a row for each challenge
 * id from 1 up to the number of challenge definitions. Each row is seeded from the player's stored
 * progress, or from a tier-0 default when the player has none, and the constructor also registers
 * a packet handler. The handler only queues updates in _newInfos, and LateUpdate later hands each
 * one to the row with the matching id, so rows change only inside LateUpdate. Removal from the
 * scene unregisters the handler, and scrolling shrinks and fades rows that have moved above the
 * top of the view.
 */
using System;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.GameServer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus
{
    public class ChallengeMenu : SpriteNode
    {
        /// <summary>
        /// Slot i holds the row for challenge id i + 1, in the same order the rows are stacked in
        /// the scroll view.
        /// </summary>
        private readonly ChallengeDisplay[] _displays;
        private readonly ScrollNode _scroll;
        /// <summary>
        /// HandleChallengeUpdated adds to this list and LateUpdate takes from it, so packet
        /// handling never touches the row nodes directly.
        /// </summary>
        private readonly LockingList<ChallengeInfo> _newInfos = new LockingList<ChallengeInfo>();

        public ChallengeMenu(Vector2 screenSize)
                : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = screenSize + new Vector2(2, 2);
            SampleState = SampleStates.Point;
            Color = Color.Black * .68f;
            Touchable = true;

            var title = new LabelNode();
            title.Font = GameFont.Jaunt;
            title.ScaleTo(screenSize.Y * 0.1f);
            title.Origin = new Vector2(0f, 1);
            title.ParentAnchor = new Vector2(0, 1);
            // Negative Y moves down from the top anchor, so the title sits 6% of the height in
            // from the top-left corner, shifted right by WidthOffset.
            title.Position = new Vector3(Size.Y * 0.06f + DarzaWindow.WidthOffset, -Size.Y * 0.06f, 0);
            title.Text = "Challenges";
            title.SampleState = SampleStates.Point;
            AddChild(title);

            var closeButton = new LabelNode();
            closeButton.Font = GameFont.Jaunt;
            closeButton.ScaleTo(screenSize.Y * 0.08f);
            closeButton.Origin = new Vector2(1, 1f);
            closeButton.ParentAnchor = new Vector2(1, 1);
            closeButton.Position = new Vector3(-Size.Y * 0.096f - DarzaWindow.WidthOffset, -Size.Y * 0.076f, 0);
            closeButton.Touchable = true;
            closeButton.TouchColorShift = true;
            closeButton.Text = "Close";
            closeButton.SampleState = SampleStates.Point;
            closeButton.OnTouchEnd = (n, t, c) =>
            {
                // The menu closes only when the third touch argument is true; any other touch end
                // leaves it open.
                if (!c)
                    return;

                RemoveFromParent();
            };
            AddChild(closeButton);

            _scroll = new ScrollNode(new Vector2(screenSize.X, screenSize.Y * 0.8f));
            _scroll.ParentAnchor = new Vector2(0f, 1);
            _scroll.Origin = new Vector2(0, 1f);
            // The scroll view's top edge is placed 5% of the screen height below the title's
            // bottom edge, which is the title Y minus its scaled height.
            _scroll.Position = new Vector3(0, title.Position.Y - title.Size.Y * title.Scale.Y - screenSize.Y * 0.05f, 0);
            AddChild(_scroll);

            _displays = new ChallengeDisplay[DataManager.Data.Challenges.Count];
            float pos = 0f;
            for (int i = 0; i < _displays.Length; i++)
            {
                // The index is cast through byte to the Challenge enum, so index 0 becomes id 1
                // and the last index becomes id Count.
                Challenge challenge = (Challenge)(byte)(i + 1);
                // A challenge with no entry for the player is shown as tier 0 with value 0.
                if (!Player.Challenges.TryGetValue(challenge, out var info))
                {
                    info = new ChallengeInfo
                    {
                        Id = challenge,
                        Tier = 0,
                        Value = 0
                    };
                }

                var display = new ChallengeDisplay(new Vector2(screenSize.X - DarzaWindow.WidthOffset * 2, screenSize.Y * 0.2f), DataManager.Data.Challenges[challenge], info);
                display.Origin = new Vector2(0.2f, 1);
                display.ParentAnchor = new Vector2(0, 1);
                // With the origin at 0.2 of the row's width, adding 0.2 of the width puts the
                // row's left edge exactly at WidthOffset.
                display.Position = new Vector3(display.Size.X * 0.2f + DarzaWindow.WidthOffset, pos, 0);
                _scroll.AddChild(display);
                _displays[i] = display;
                // Size.Y already includes any growth from the ProcessInfo call in the row's
                // constructor, so a tall row pushes the following rows further down.
                pos -= display.Size.Y;
            }
            // pos ends at minus the total row height, so for three rows of 100 the content height
            // is 300 plus 7% of the screen height.
            _scroll.ContentHeight = -pos + screenSize.Y * 0.07f;
            _scroll.OnScrollChanged = OnScroll;

            // This registration is undone in OnRemoveFromScene; without that, the handler would
            // keep queueing updates for a menu that is gone.
            Client.AddHandler(GmPacketType.GmChallengeUpdated, HandleChallengeUpdated);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Each queued update is matched to a row by a linear search on its id, and an update
            // whose id matches no row is ignored.
            if (_newInfos.TryTakeAll(out var infos))
            {
                foreach (var info in infos)
                {
                    foreach (var display in _displays)
                    {
                        if (display.Data.Id == info.Id)
                        {
                            display.ProcessInfo(info);
                            break;
                        }
                    }
                }
            }
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);

            Client.RemoveHandler(GmPacketType.GmChallengeUpdated, HandleChallengeUpdated);
        }

        private bool HandleChallengeUpdated(GmPacket packet)
        {
            // The cast assumes the handler is only registered for GmChallengeUpdated, as the
            // constructor does.
            var update = (GmChallengeUpdated)packet;
            _newInfos.Add(new ChallengeInfo
            {
                Id = update.Challenge,
                Tier = update.Tier,
                Value = update.Value
            });
            // The update is only queued here; LateUpdate applies it to the matching row.
            return false;
        }

        private void OnScroll()
        {
            for (int i = 0; i < _displays.Length; i++)
            {
                var display = _displays[i];
                // The row's Y plus its parent's Y; a positive value means the row has been
                // scrolled above the top of the view.
                float offsetPos = display.Position.Y + display.Parent.Position.Y;
                if (offsetPos > 0)
                {
                    // The scale factor runs from 1 down to 0 across a band of 16% of the menu
                    // height. For a height of 1000 the band is 160, so an offset of 40 gives 0.75
                    // and any offset of 160 or more gives 0.
                    float mult = Math.Max(0, Math.Min(1, 1 - offsetPos / (Size.Y * .16f)));
                    // The row's anchor is lowered in proportion to how far it has passed the top;
                    // an offset of 40 with a content height of 800 gives 0.95.
                    display.ParentAnchor.Y = 1 - offsetPos / _scroll.ContentHeight;
                    display.Scale = new Vector3(mult, mult, mult);
                    display.Alpha = mult;
                }
                else
                {
                    // Rows at or below the top are fully reset, so a row scrolled back into view
                    // regains its normal anchor, scale and alpha.
                    display.ParentAnchor.Y = 1;
                    display.Scale = new Vector3(1, 1, 1);
                    display.Alpha = 1;
                }
            }
        }

        /// <summary>
        /// A single challenge row showing a title, the current tier's description, a shield per
        /// tier, a gold reward and progress text. The layout is built once, and ProcessInfo
        /// rewrites the texts, shield sprites and height each time a ChallengeInfo arrives.
        /// </summary>
        private class ChallengeDisplay : Node
        {
            public readonly ChallengeData Data;
            /// <summary>
            /// This is the row's minimum height; ProcessInfo can make Size.Y larger than it but
            /// never smaller.
            /// </summary>
            private readonly float _defaultHeight;
            private readonly LabelNode _title;
            private readonly LabelNode _description;
            private readonly SpriteNode[] _tiers;

            private readonly SpriteNode _goldSprite;
            private readonly LabelNode _goldLabel;

            private readonly LabelNode _progressLabel;

            public ChallengeDisplay(Vector2 viewSize, ChallengeData data, ChallengeInfo info)
            {
                _defaultHeight = viewSize.Y;
                Size = viewSize;
                Data = data;

                _title = new LabelNode();
                _title.Font = GameFont.Jaunt;
                _title.Outlined = true;
                _title.Bold = true;
                _title.ScaleTo(viewSize.Y * 0.31f);
                _title.Origin = new Vector2(0, 0);
                _title.ParentAnchor = new Vector2(0.2f, 1);
                // The title's bottom edge sits on the row's midline, while the description (origin
                // Y 1) hangs below the same line.
                _title.Position = new Vector3(0, -viewSize.Y / 2, 0);
                _title.Text = data.Name;
                _title.SampleState = SampleStates.Point;
                AddChild(_title);

                _description = new LabelNode();
                _description.Font = GameFont.Jaunt;
                _description.Outlined = true;
                _description.Color = new Color(192, 192, 192);
                _description.ScaleTo(viewSize.Y * 0.26f);
                _description.Origin = new Vector2(0, 1);
                _description.ParentAnchor = new Vector2(0.2f, 1);
                _description.Position = new Vector3(0, -viewSize.Y / 2, 0);
                // The width is divided by the scale so that wrapped text spans 60% of the row
                // width on screen.
                _description.ParagraphWidth = viewSize.X * 0.6f / _description.Scale.X;
                _description.SampleState = SampleStates.Point;
                AddChild(_description);

                _goldLabel = new LabelNode();
                _goldLabel.Font = GameFont.Jaunt32;
                _goldLabel.ScaleTo(viewSize.Y * 0.33f);
                _goldLabel.ParentAnchor = new Vector2(.94f, .5f);
                _goldLabel.Origin = new Vector2(1, 0.5f);
                // ProcessInfo replaces this text with the current tier's gold amount unless the
                // challenge is complete.
                _goldLabel.Text = "100";
                _goldLabel.SampleState = SampleStates.Point;
                _goldLabel.Position.Y = -14;
                AddChild(_goldLabel);

                _goldSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Gold));
                // The sprite shares the label's anchor point; ProcessInfo then sets its X so that
                // it sits just left of the number.
                _goldSprite.ParentAnchor = _goldLabel.ParentAnchor;
                _goldSprite.Origin = new Vector2(1, 0.5f);
                _goldSprite.ScaleAspectHeight(viewSize.Y * 0.30f);
                _goldSprite.SampleState = SampleStates.Point;
                AddChild(_goldSprite);

                _progressLabel = new LabelNode();
                _progressLabel.Font = GameFont.Jaunt32;
                _progressLabel.Outlined = true;
                _progressLabel.ParentAnchor = new Vector2(0.22f, 1);
                _progressLabel.Origin = new Vector2(0, 1);
                _progressLabel.Color = new Color(.8f, .8f, .8f);
                _progressLabel.ScaleTo(viewSize.Y * 0.24f);
                _progressLabel.SampleState = SampleStates.Point;
                AddChild(_progressLabel);

                _tiers = new SpriteNode[(int)data.Tiers];
                // Each shield is the smaller of 3.3% of the row width and 75% of its height, and
                // shields are spaced 1.2 shield-widths apart.
                float tierSize = Math.Min(Size.X * 0.033f, Size.Y * .75f);
                for (int i = 0; i < _tiers.Length; i++)
                {
                    var tier = new SpriteNode(TextureManager.GetShieldTier(0));
                    tier.ParentAnchor = new Vector2(0, 0.5f);
                    tier.Origin = new Vector2(0, 0.5f);
                    tier.Position = new Vector3(Size.X * 0.03f + i * tierSize * 1.2f, 0, 0);
                    tier.ScaleAspectHeight(tierSize);
                    AddChild(tier);
                    _tiers[i] = tier;
                }

                ProcessInfo(info);
            }

            public void ProcessInfo(ChallengeInfo info)
            {
                // Tier counts completed tiers, so with 3 tiers a value of 3 means complete, while
                // a value of 2 shows Descriptions[2] and gold Golds[2].
                bool complete = info.Tier >= Data.Tiers;

                _description.Text = complete ? "Completed!" : Data.Descriptions[info.Tier];
                // The height runs from the row top to the bottom of the description, which starts
                // half the default height down, plus 22% of the default height as padding.
                float height = -_description.Position.Y + _description.Size.Y * _description.Scale.Y + _defaultHeight * 0.22f;
                Size.Y = Math.Max(height, _defaultHeight);

                for (int i = 0; i < _tiers.Length; i++)
                {
                    var tier = _tiers[i];
                    tier.SampleState = SampleStates.Point;
                    // Shields with an index below Tier use shield sprite 3 and the rest use sprite
                    // 0; for example, tier 2 changes shields 0 and 1.
                    tier.SetSprite(TextureManager.GetShieldTier(info.Tier > i ? 3 : 0), false);
                }

                _goldLabel.Hidden = complete;
                _goldSprite.Hidden = complete;
                _progressLabel.Hidden = complete;
                if (!complete)
                {
                    _goldLabel.Text = Data.Golds[info.Tier].ToString();
                    // Both nodes use a right-edge origin at the same anchor, so shifting the
                    // sprite left by the label's scaled width plus 1% of the row width places it
                    // just before the number.
                    _goldSprite.Position.X = -_goldLabel.Size.X * _goldLabel.Scale.X - Size.X * .01f;

                    // A tier with a checklist shows only the lines whose byte in Value is still
                    // zero; a tier without one uses a progression template instead. If neither
                    // exists, the previous progress text is kept.
                    if (Data.Lists.TryGetValue(info.Tier, out var checkLines))
                    {
                        string text = "";
                        for (int i = 0; i < checkLines.Length; i++)
                        {
                            if (!CheckValueForCompleted(info.Value, i))
                                text += checkLines[i] + '\n';
                        }
                        _progressLabel.Text = text.TrimEnd('\n');
                    }
                    else if (Data.Progression.TryGetValue(info.Tier, out string progression))
                    {
                        // Each "@x" in the template is replaced by the raw progress value.
                        _progressLabel.Text = progression.Replace("@x", info.Value.ToString());
                    }

                    // The progress text goes below the description with a gap of 0.3 line heights,
                    // and the row height is then recomputed so that it includes this text.
                    _progressLabel.Position.Y = _description.Position.Y - (_description.Size.Y + _description.Font.LineHeight * 0.3f) * _description.Scale.Y;
                    height = -_progressLabel.Position.Y + _progressLabel.Size.Y * _progressLabel.Scale.Y + _defaultHeight * 0.22f;
                    Size.Y = Math.Max(height, _defaultHeight);
                }
            }

            /// <summary>
            /// Reads byte index of the value as BitConverter lays it out, which follows the
            /// machine's byte order. On little-endian hardware, 0x0100 gives byte 0 as 0 (not done)
            /// and byte 1 as 1 (done). An index of 4 or more throws IndexOutOfRangeException.
            /// </summary>
            private bool CheckValueForCompleted(int value, int index)
            {
                byte[] bytes = BitConverter.GetBytes(value);
                return bytes[index] > 0;
            }
        }
    }
}
