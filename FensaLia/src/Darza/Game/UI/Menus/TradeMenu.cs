/*
 * Shows a trade window between the local player and another player or an NPC, and keeps both
 * sides' selections and accept/confirm states in step with the server. The constructor builds the
 * labels, buttons and select squares, then one item object for each of the eight offered slots per
 * side, then the item animations. Local taps toggle select squares, and PersonalTradeChanged turns
 * them into a bitmask packet. Packets from the other side arrive through TradeChanged,
 * TradeItemsChanged and TradeFinished. After each change, UpdateInvalid runs and then
 * UpdateAccepted, which sets colours and the info text and opens the confirm dialog once both
 * sides have accepted.
 */
using JalbeVia;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus.RatOptions;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using JalbeVia.Data;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Game.Universal;
using WelleMex.Structures;
using Color = Microsoft.Xna.Framework.Color;

namespace FensaLia.Darza.Game.UI.Menus {
    /// <summary>
    /// A touchable sprite node holding every child of the window. The arrays indexed by slot share
    /// the same 0–7 numbering: the first four slots form the top row and the next four the bottom
    /// row.
    /// </summary>
    public class TradeMenu : SpriteNode {
        /// <summary>
        /// One flag per own slot, set true for items that can be traded. Selection, bitmask and
        /// colour code skip any slot whose flag is false.
        /// </summary>
        private readonly bool[] _canSelect = new bool[8];

        /// <summary>
        /// The select square colours: blue once accepted, red for bound items or an invalid
        /// selection, yellow otherwise.
        /// </summary>
        private readonly Color _selectAcceptColor = ColorUtils.GetColor("#4BBAF2");
        private readonly Color _selectInvalidColor = ColorUtils.GetColor("#D83E60");
        private readonly Color _selectNormColor = ColorUtils.GetColor("#F2C960");
        private readonly LabelNode _infoText;
        private readonly SpriteNode _leftArrowAccept, _leftArrowConfirm;
        private readonly String _otherName;

        private readonly SpriteNode[] _otherSelects;
        /// <summary>
        /// Taken from the start packet. When trading with an NPC, soulbound and character-bound
        /// items stay selectable.
        /// </summary>
        private readonly bool _tradingNpc;

        private readonly bool[] _otherCanSelect = new bool[8];
        private readonly GameObjectLayer _personalDrawLayer;
        /// <summary>
        /// The number of blank slots among the player's eight items. It is fixed for the life of
        /// the menu and counts free room for incoming items.
        /// </summary>
        private readonly int _personalOpenSlots;
        private readonly ItemObject[] _playerItemObjects;
        private readonly SpriteNode[] _playerSelects;

        private readonly SpriteNode _rightArrowAccept, _rightArrowConfirm;
        private bool _accepted;
        private bool _confirmed;
        private bool _invalid;

        /// <summary>
        /// The other side's selection bitmask as last received. It is sent back unchanged in the
        /// Accept and Confirm packets.
        /// </summary>
        private byte _lastOtherSelected;
        private bool _otherAccepted;
        private bool _otherConfirmed;
        /// <summary>
        /// The number of blank slots on the other side. It is recomputed whenever the other side's
        /// items are replaced.
        /// </summary>
        private int _otherOpenSlots;
        private ItemObject[] _otherItemObjects;
        /// <summary>
        /// The confirm dialog, if one is open. It is closed and cleared on any selection change so
        /// that a stale trade can't be confirmed.
        /// </summary>
        private Alert _currentAlert;
        private RatOptionsButton _ratAccept;
        private RatOptionsButton _ratConfirm;
        /// <summary>
        /// One entry per slot. An entry stays null for a blank slot or for item data without
        /// textures, and LateUpdate skips nulls.
        /// </summary>
        private Animation[] _playerItemAnimations;
        private Animation[] _otherItemAnimations;
        private Item[] _playerItems;
        private Item[] _otherItems;
        private bool _closing;

        public TradeMenu(GmTradeStart start, Player player) : base(TextureManager.LocalTextures.UI,
            TextureManager.LocalSprites.Trade_Window) {
            // The largest layer value, so the window draws above other nodes.
            Layer = Int32.MaxValue;

            _otherName = start.OtherName;
            _tradingNpc = start.OtherIsNpc;

            // On desktop the window is anchored further up its parent than the default.
            if (DarzaWindow.Desktop)
                ParentAnchor.Y = 0.68f;

            Touchable = true;
            Origin = new Vector2(0.5f, 0f);
            SampleState = SampleStates.Point;

            var textLayer = new GameObjectLayer();
            var you = new LabelNode {
                Font = GameFont.Jaunt32,
                Origin = new Vector2(1, 0),
                Position = new Vector3(-70, 45, 0),
                Text = "You",
                SampleState = SampleStates.Point
            };
            you.ScaleTo(22f);
            textLayer.AddChild(you);

            var other = new LabelNode {
                Font = GameFont.Jaunt32,
                Origin = new Vector2(0, 0),
                Position = new Vector3(75, 45, 0),
                Text = start.OtherName,
                SampleState = SampleStates.Point
            };
            other.ScaleTo(22f);
            textLayer.AddChild(other);
            AddChild(textLayer);

            _infoText = new LabelNode {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Origin = new Vector2(0.5f, 1),
                Position = { Y = -120 },
                Hidden = true,
                SampleState = SampleStates.Point
            };
            _infoText.ScaleTo(18f);
            textLayer.AddChild(_infoText);

            // Accept calls Accept. Confirm starts hidden and pre-selected, and UpdateAccepted
            // shows it once both sides have accepted. Cancel closes the window and ends the trade.
            _ratAccept = new RatOptionsButton("Accept", RatOptionColor.Yellow) {
                Position = new Vector3(276, -94, 0),
                ParentAnchor = new Vector2(0f, 1f),
                Origin = new Vector2(0, 1),
                OnButtonClicked = Accept
            };
            AddChild(_ratAccept);
            _ratConfirm = new RatOptionsButton("Confirm", RatOptionColor.Blue) {
                Position = new Vector3(276, -94, 0),
                ParentAnchor = new Vector2(0f, 1f),
                Origin = new Vector2(0, 1),
                Selected = true,
                Hidden = true
            };
            _ratConfirm.UpdateSprite();
            AddChild(_ratConfirm);
            var cancel = new RatOptionsButton("Cancel", RatOptionColor.Red) {
                Position = new Vector3(276, -138, 0),
                ParentAnchor = new Vector2(0f, 1f),
                Origin = new Vector2(0, 1),
                OnButtonClicked = Cancel
            };
            AddChild(cancel);

            // The select squares must exist before CreateItems runs, because CreateItems shows a
            // red square on each bound slot.
            _playerSelects = CreateSelects(this, false);
            _otherSelects = CreateSelects(this, true);

            _personalDrawLayer = new GameObjectLayer {
                ParentAnchor = new Vector2(0f, 1f)
            };
            AddChild(_personalDrawLayer);

            _playerItems = new Item[8];
            // Takes eight items from the player's inventory, starting at index 4, so inventory
            // indices 4–11 map to trade slots 0–7.
            Array.Copy(player.Items, 4, _playerItems, 0, 8);
            
            _playerItemObjects = CreateItems(_personalDrawLayer, _playerItems, _playerSelects, _canSelect, false, out _personalOpenSlots);
            _otherItems = start.OtherItems;
            _otherItemObjects = CreateItems(_personalDrawLayer, start.OtherItems, _otherSelects, _otherCanSelect, true, out _otherOpenSlots);

            // The left arrows show the local player's state and the right arrows the other side's.
            // LateUpdate sets their visibility every frame from the four flags.
            _leftArrowAccept = new SpriteNode(TextureManager.LocalTextures.UI,
                TextureManager.LocalSprites.Trade_Left_Accept) {
                    Origin = new Vector2(0f, 1f),
                    ParentAnchor = new Vector2(0f, 1f),
                    SampleState = SampleStates.Point,
                    Position = new Vector3(276 + 18, -28 + 4, 0),
                    Hidden = true
                }
                ;
            AddChild(_leftArrowAccept);

            _leftArrowConfirm = new SpriteNode(TextureManager.LocalTextures.UI,
                TextureManager.LocalSprites.Trade_Left_Confirm) {
                    Origin = new Vector2(0f, 1f),
                    ParentAnchor = new Vector2(0f, 1f),
                    SampleState = SampleStates.Point,
                    Position = new Vector3(276 + 18, -28 + 4, 0),
                    Hidden = true
                }
                ;
            AddChild(_leftArrowConfirm);

            _rightArrowAccept = new SpriteNode(TextureManager.LocalTextures.UI,
                TextureManager.LocalSprites.Trade_Right_Accept) {
                    Origin = new Vector2(0f, 1f),
                    ParentAnchor = new Vector2(0f, 1f),
                    SampleState = SampleStates.Point,
                    Position = new Vector3(276 + 18, -49 + 4, 0),
                    Hidden = true
                }
                ;
            AddChild(_rightArrowAccept);

            _rightArrowConfirm = new SpriteNode(TextureManager.LocalTextures.UI,
                TextureManager.LocalSprites.Trade_Right_Confirm) {
                    Origin = new Vector2(0f, 1f),
                    ParentAnchor = new Vector2(0f, 1f),
                    SampleState = SampleStates.Point,
                    Position = new Vector3(276 + 18, -49 + 4, 0),
                    Hidden = true
                }
                ;
            AddChild(_rightArrowConfirm);

            Size = this.Size;

            // This runs after both CreateItems calls, because it assigns first frames to the item
            // objects they return.
            SetupAnimations();
            OpenEffect();
        }

        /// <summary>
        /// Moves the window 50 units down and makes it transparent, then fades it in and slides it
        /// back to Y 0, both over 0.4 seconds.
        /// </summary>
        public void OpenEffect() {
            Position.Y -= 50;
            Alpha = 0f;
            RunAction(NodeAction.FadeIn(0.4f, StepModifier.Linear));
            RunAction(NodeAction.MoveYTo(0f, StepModifier.Linear, 0.4f));
        }

        public void CloseEffect() {
            // The _closing flag makes later calls return early. A local cancel followed by the
            // server's finish packet therefore queues only one fade and one removal.
            if (_closing)
                return;
            _closing = true;
            // The fade-out and removal run in sequence, while the 0.2 second slide down to -50
            // runs alongside them.
            RunAction(NodeAction.Sequence(
                NodeAction.FadeOut(0.2f, StepModifier.Linear),
                NodeAction.RemoveFromParent()
                ));
            RunAction(NodeAction.MoveYTo(-50, StepModifier.Linear, 0.2f));
        }

        /// <summary>
        /// Builds an animation for each non-blank item on both sides, using texture set 1 for shiny
        /// items and set 0 otherwise. It is called again after the other side's items change, which
        /// rebuilds both arrays.
        /// </summary>
        private void SetupAnimations() {
            _playerItemAnimations = new Animation[8];
            for (int i = 0; i < 8; i++) {
                Item item = _playerItems[i];
                if (item.IsBlank)
                    continue;
                ItemData data = item.Data;
                if (data.Textures.Length == 0)
                    continue;
                int colorId = 0;
                if (item.Shiny)
                    colorId = 1;

                Animation animation = new Animation(data.File, data.Textures[colorId], data, false);
                // The slot index is stored as the animation Id. FrameIncremented passes it back,
                // so each callback updates the item object in the matching slot.
                animation.Id = i;
                animation.SetState(AnimationState.Attack, false);

                animation.FrameIncremented = (id, sprite) => {
                    // The lambda reads the field when it runs rather than capturing the array, so
                    // it always addresses the current item objects.
                    _playerItemObjects[id].SetSprite(sprite, true);
                };
                _playerItemAnimations[i] = animation;
                
                // Shows the first frame at once instead of waiting for the first frame tick.
                _playerItemObjects[i].SetSprite(animation.Current, true);
            }

            _otherItemAnimations = new Animation[8];
            for (int i = 0; i < 8; i++) {
                Item item = _otherItems[i];
                if (item.IsBlank)
                    continue;
                ItemData data = item.Data;
                if (data.Textures.Length == 0)
                    continue;
                int colorId = 0;
                if (item.Shiny)
                    colorId = 1;

                Animation animation = new Animation(data.File, data.Textures[colorId], data, false);
                animation.Id = i;
                animation.SetState(AnimationState.Attack, false);

                animation.FrameIncremented = (id, sprite) => {
                    // This reads _otherItemObjects when it runs, so after TradeItemsChanged
                    // replaces that array, the rebuilt animations draw onto the new objects.
                    _otherItemObjects[id].SetSprite(sprite, true);
                };
                _otherItemAnimations[i] = animation;
                
                _otherItemObjects[i].SetSprite(animation.Current, true);
            }
        }

        /// <summary>
        /// Creates eight 42-unit item objects in a 4×2 grid, on the left or right side, and counts
        /// blank slots into openSlots. It also sets canSelect and the red select squares for bound
        /// items. itemValues must hold at least eight entries.
        /// </summary>
        private ItemObject[] CreateItems(GameObjectLayer drawParent, Item[] itemValues, SpriteNode[] selects, bool[] canSelect,
            bool otherPlayer, out int openSlots) {
            openSlots = 0;
            int size = 42;
            int hspacing = 42 + 17;
            int vspacing = 59;
            var playerBase = new Vector3(30f, -65, 0f);
            var otherBase = new Vector3(385f, -65, 0f);
            ItemObject[] items = new ItemObject[8];
            for (int i = 0; i < items.Length; i++) {
                Item itemValue = itemValues[i];

                // Columns are 59 units apart and rows 59 units down. For example, own slot 5 has
                // i%4 = 1 and i/4 = 1, giving (30 + 59, -65 - 59) = (89, -124).
                var item = new ItemObject {
                    Position = (otherPlayer ? otherBase : playerBase) +
                               new Vector3(hspacing * (i % 4), -vspacing * (i / 4), 0)
                };
                // A blank slot stays hidden but still gets handlers. It adds one free slot for
                // incoming items.
                if (itemValue.IsBlank) {
                    item.Hidden = true;
                    openSlots++;
                } else {
                    ItemData data = itemValue.Data;
                    // Skin items take their sprite from the character sheet, and every other item
                    // from the regular sheet.
                    Sprite sprite = data is SkinData skin ? TextureManager.GetCharacterSprite(data.File, data.Index) : TextureManager.GetSprite(data.File, data.Index);

                    item.SetSprite(sprite, false);
                    if (data is TextileData t)
                        item.Mask1 = t.Textile;
                    // A soulbound or character-bound item in a player trade shows a permanent red
                    // square and can't be selected.
                    if ((itemValue.Soulbound || itemValue.CharacterBound) && !_tradingNpc) {
                        SpriteNode select = selects[i];
                        select.Hidden = false;
                        select.Color = _selectInvalidColor * 1.0f;
                        canSelect[i] = false;
                    } else {
                        item.OnTouchEnd = PersonalItemTouched;
                        canSelect[i] = true;
                    }

                    // A count label such as "x3" appears only for stacks of more than one. Its
                    // size is 42 × 0.32 = 13.44.
                    if (itemValue.Count > 1) {
                        var countLabel = new LabelNode {
                            Font = GameFont.Jaunt32,
                            Origin = new Vector2(1, 0),
                            ParentAnchor = new Vector2(1, 0),
                            Text = "x" + itemValue.Count,
                            ForceGameObjectDraw = true
                        };
                        countLabel.ScaleTo(size * 0.32f);
                        item.AddChild(countLabel);
                    }
                }

                item.Size = new Vector2(size);
                item.SampleState = SampleStates.Point;
                item.Origin = new Vector2(0, 1);
                item.ParentAnchor = new Vector2(0f, 1f);
                item.Touchable = true;

                // Each handler captures this iteration's itemValue, so the tooltip shows the item
                // in its own slot.
                item.OnMouseEntered = n => { World.Shared.ShowTooltip(itemValue); };
                // This handler replaces the one set above. It ignores touches where c is false,
                // then tries a selection toggle and shows the tooltip. For items on the other
                // side, PersonalItemTouched finds no match, so only the tooltip appears.
                item.OnTouchEnd = (n, t, c) => {
                    if (!c)
                        return;
                    PersonalItemTouched(n, t, c);
                    World.Shared.ShowTooltip(itemValue);
                };
                item.OnMouseExited = n => { World.Shared.CloseTooltip(); };
                drawParent.AddChild(item);
                items[i] = item;
            }

            return items;
        }

        /// <summary>
        /// Creates eight hidden 50-unit squares in the same grid as the items. Each base is offset
        /// 5 units on each axis from the item base (25 versus 30, -60 versus -65), so the square
        /// frames its 42-unit item.
        /// </summary>
        private SpriteNode[] CreateSelects(SpriteNode parent, bool otherPlayer) {
            int size = 50;
            int hspacing = 42 + 17;
            int vspacing = 59;
            var playerBase = new Vector3(25, -60, 0f);
            var otherBase = new Vector3(381, -60, 0f);
            SpriteNode[] selects = new SpriteNode[8];
            for (int i = 0; i < selects.Length; i++) {
                var select = TextureManager.LocalSprites.CreateSquare();
                select.Size = new Vector2(size);
                select.SampleState = SampleStates.Point;
                select.Origin = new Vector2(0, 1);
                select.Color = _selectNormColor;
                select.Hidden = true;
                select.ParentAnchor = new Vector2(0f, 1f);
                select.Position = (otherPlayer ? otherBase : playerBase) +
                                  new Vector3(hspacing * (i % 4), -vspacing * (i / 4), 0);
                parent.AddChild(select);
                selects[i] = select;
            }

            return selects;
        }

        /// <summary>
        /// Taking damage cancels the trade before the base handling runs.
        /// </summary>
        public override void OnDamage() {
            Cancel();
            base.OnDamage();
        }

        /// <summary>
        /// Starts closing the window locally and tells the server that the trade is finished.
        /// </summary>
        private void Cancel() {
            CloseEffect();
            TradeFinished();
        }

        public void TradeFinished() {
            Client.SendPacket(new GmTradeFinished {
                Status = TradeStatus.Finished
            });
        }

        /// <summary>
        /// Does nothing when already accepted or when the selection is invalid. Otherwise it sends
        /// Accepted along with the other side's last mask and refreshes the colours.
        /// </summary>
        private void Accept() {
            if (_accepted || _invalid)
                return;
            _accepted = true;
            Client.SendPacket(new GmTradeChanged {
                Selected = _lastOtherSelected,
                Status = TradeStatus.Accepted
            });
            UpdateAccepted();
        }

        /// <summary>
        /// Any open dialog is closed first, even when the call then returns early because the trade
        /// is already confirmed or invalid.
        /// </summary>
        private void Confirm() {
            _currentAlert?.Close();
            _currentAlert = null;
            if (_confirmed || _invalid)
                return;
            _confirmed = true;
            Client.SendPacket(new GmTradeChanged {
                Selected = _lastOtherSelected,
                Status = TradeStatus.Confirmed
            });
        }

        /// <summary>
        /// The arrows follow the flags each frame. The item animations advance by the elapsed
        /// seconds, with null entries skipped.
        /// </summary>
        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);
            _leftArrowAccept.Hidden = !_accepted;
            _rightArrowAccept.Hidden = !_otherAccepted;
            _leftArrowConfirm.Hidden = !_confirmed;
            _rightArrowConfirm.Hidden = !_otherConfirmed;
            
            for (int i = 0; i < 8; i++) {
                _playerItemAnimations[i]?.Update(time.ElapsedSec);
                _otherItemAnimations[i]?.Update(time.ElapsedSec);
            }
        }

        /// <summary>
        /// The visibility of the select square is the selection state itself. Touching a slot flips
        /// it, and the change is then reported.
        /// </summary>
        private void PersonalItemTouched(Node n, TouchLocation t, bool c) {
            if (!c)
                return;
            for (int i = 0; i < _playerItemObjects.Length; i++) {
                if (_playerItemObjects[i] != n)
                    continue;
                // An unselectable slot ends the search without toggling anything.
                if (!_canSelect[i])
                    break;
                _playerSelects[i].Hidden = !_playerSelects[i].Hidden;
                PersonalTradeChanged();
                break;
            }
        }

        /// <summary>
        /// Any change to the local selection clears accepted and confirmed on both sides, because
        /// the offered items have changed. Both sides must accept again.
        /// </summary>
        private void PersonalTradeChanged() {
            _currentAlert?.Close();
            _currentAlert = null;
            _accepted = false;
            _confirmed = false;
            _otherAccepted = false;
            _otherConfirmed = false;
            _ratAccept.Selected = false;
            _ratAccept.UpdateSprite();

            // Each visible, selectable own slot sets bit i. For example, with slots 0 and 2
            // selected, b = 1 | 4 = 5.
            byte b = 0;
            for (int i = 0; i < 8; i++) {
                if (_playerSelects[i].Hidden == false && _canSelect[i]) {
                    b |= (byte) (1 << i);
                }
            }

            // This order matters: UpdateAccepted reads _invalid to pick the colours and the
            // message.
            UpdateInvalid();
            UpdateAccepted();
            Client.SendPacket(new GmTradeChanged {
                Status = TradeStatus.Selected,
                Selected = b
            });
        }

        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);
            SetScale(scene.Size.Y);
        }

        public override void SceneResized(int width, int height) {
            base.SceneResized(width, height);
            SetScale(height);
        }

        /// <summary>
        /// Scales the window to a quarter of the scene height, keeping its aspect ratio. This runs
        /// when the window is added to a scene and when the scene is resized.
        /// </summary>
        private void SetScale(float height) {
            ScaleAspectHeight(height / 4f);
        }

        /// <summary>
        /// Handles the other side's status. Confirmed counts as accepted as well, so the Confirmed
        /// status sets both flags.
        /// </summary>
        public void TradeChanged(GmTradeChanged changed) {
            _otherAccepted = changed.Status == TradeStatus.Accepted || changed.Status == TradeStatus.Confirmed;
            _otherConfirmed = changed.Status == TradeStatus.Confirmed;
            // If the other side is no longer accepted, the local accept is dropped too, along with
            // the Accept button highlight. The same happens below for confirm.
            if (!_otherAccepted) {
                _accepted = false;
                _ratAccept.Selected = false;
                _ratAccept.UpdateSprite();
            }
            if (!_otherConfirmed) {
                _confirmed = false;
                _ratAccept.Selected = false;
                _ratAccept.UpdateSprite();
            }

            _lastOtherSelected = changed.Selected;
            // The dialog closes only when the other side has neither accepted nor confirmed.
            if (!_otherAccepted && !_otherConfirmed) {
                _currentAlert?.Close();
                _currentAlert = null;
            }
            // Bit i of the received mask shows or hides the other side's square. Bound slots are
            // skipped, so their red squares stay visible.
            for (int i = 0; i < 8; i++) {
                var select = _otherSelects[i];
                if (_otherCanSelect[i])
                    select.Hidden = ((changed.Selected >> i) & 0x1) != 1;
            }
            UpdateInvalid();
            UpdateAccepted();
        }

        /// <summary>
        /// Replaces the other side's items with the packet's items. Old objects are removed and the
        /// squares reset, because the new items may have different bound slots.
        /// </summary>
        public void TradeItemsChanged(GmTradeItems items) {
            // remove prev items and their selects
            foreach (ItemObject prev in _otherItemObjects)
                prev.RemoveFromParent();
            foreach (SpriteNode select in _otherSelects) {
                select.Color = _selectNormColor;
                select.Hidden = true;
            }

            // open new stuff
            _otherItemObjects = CreateItems(_personalDrawLayer, items.Items, _otherSelects, _otherCanSelect, true, out _otherOpenSlots);
            _otherItems = items.Items;
            // Both animation arrays are rebuilt, including the local player's, which are rebuilt
            // from the same items.
            SetupAnimations();
        }

        /// <summary>
        /// An invalid trade is one where either side lacks room for what it receives. Each side's
        /// room is its blank slots plus the slots it gives away. For example, with 1 own blank
        /// slot, 0 own selected and 2 other selected, 1 + 0 &lt; 2, so the trade is invalid.
        /// </summary>
        private void UpdateInvalid() {
            int selectedEmpty = 0;
            int otherSelectedNum = 0;

            for (int i = 0; i < 8; i++) {
                if (_playerSelects[i].Hidden == false && _canSelect[i])
                    selectedEmpty++;
                if (_otherSelects[i].Hidden == false && _otherCanSelect[i])
                    otherSelectedNum++;
            }

            _invalid = _personalOpenSlots + selectedEmpty < otherSelectedNum ||
                       _otherOpenSlots + otherSelectedNum < selectedEmpty;
        }

        /// <summary>
        /// The info text goes by priority: invalid, then other confirmed, other accepted, own
        /// confirmed, own accepted, otherwise hidden. An invalid trade also turns every selectable
        /// square on both sides red.
        /// </summary>
        private void UpdateAccepted() {
            Color color = _accepted ? _selectAcceptColor : _selectNormColor;
            Color otherColor = _otherAccepted ? _selectAcceptColor : _selectNormColor;
            if (_invalid) {
                _infoText.Hidden = false;
                _infoText.Text = $"Too many items selected!";
                _infoText.Color = _selectInvalidColor;
                color = _selectInvalidColor;
                otherColor = _selectInvalidColor;
            } else if (_otherConfirmed) {
                _infoText.Hidden = false;
                _infoText.Text = $"{_otherName} has confirmed";
                _infoText.Color = _selectAcceptColor;
            } else if (_otherAccepted) {
                _infoText.Hidden = false;
                _infoText.Text = $"{_otherName} has accepted";
                _infoText.Color = _selectAcceptColor;
            } else if (_confirmed) {
                _infoText.Hidden = false;
                _infoText.Text = "You have confirmed";
                _infoText.Color = _selectAcceptColor;
            } else if (_accepted) {
                _infoText.Hidden = false;
                _infoText.Text = "You have accepted";
                _infoText.Color = _selectAcceptColor;
            } else {
                _infoText.Hidden = true;
            }

            // Only selectable slots are recoloured, so bound items keep their red squares.
            for (int i = 0; i < 8; i++) {
                if (_canSelect[i])
                    _playerSelects[i].Color = color;
                if (_otherCanSelect[i])
                    _otherSelects[i].Color = otherColor;
            }


            // Once both sides have accepted, the Confirm button is shown and a single dialog
            // opens. While a dialog exists, no second one is created.
            if (_accepted && _otherAccepted) {
                _ratConfirm.Hidden = false;
                // open confirm dialog
                if (_currentAlert == null) {
                    _currentAlert = Alert.Present(Scene, $"Confirm Trade", $"Are you sure you want to trade these items?",
                        (int i) => {
                            // The button index follows the order of the label array: 0 is Confirm
                            // and 1 is Cancel. Cancel resends the current selection, which resets
                            // all accept flags.
                            if (i == 0) {
                                // confirm
                                Confirm();
                            } else if (i == 1) {
                                // cancel
                                _ratConfirm.Hidden = true;
                                PersonalTradeChanged();
                            }
                        }, new string[] {"Confirm", "Cancel"});
                }
            } else {
                _ratConfirm.Hidden = true;
            }
        }

        /// <summary>
        /// The server has ended the trade, so only the local close animation runs and no packet is
        /// sent back.
        /// </summary>
        public void TradeFinished(GmTradeFinished finished) {
            CloseEffect();
        }

        /// <summary>
        /// A dialog that is still open is removed along with the window, so it can't outlive the
        /// trade.
        /// </summary>
        protected override void OnRemoveFromScene(Scene scene) {
            base.OnRemoveFromScene(scene);
            _currentAlert?.RemoveFromParent();
            _currentAlert = null;
        }
    }
}
