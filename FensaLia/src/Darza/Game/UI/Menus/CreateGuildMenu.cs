/*
 * Builds a panel where the player types a guild name and presses Create, with the gold cost shown
 * beside the button. Pressing Create validates the text and reports any problem as a red chat
 * line. Only a valid name is sent, as an activate request for the object id given to the
 * constructor, together with the player's position and the client time.
 */
using System;
using System.Linq;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza.Networking;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus
{
    public class CreateGuildMenu : Sprite9SliceNode
    {
        private const int MaxNameLength = 10;
        private const int GuildCost = 1000;

        private readonly TextFieldNode _nameField;
        /// <summary>
        /// Checked after lowercasing, so letters of either case pass, while digits, spaces and
        /// other symbols do not.
        /// </summary>
        private readonly char[] _allowedChars = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
        private readonly int _objId;

        public CreateGuildMenu(Vector2 screenSize, int objId) : base(TextureManager.LocalTextures.UI,
                                                                     TextureManager.LocalSprites.Chat_Background,
                                                                     new Rectangle(16, 16, 5, 5))
        {
            _objId = objId;
            var s = screenSize.Y * 0.28f;
            // The panel is 3.2 times as wide as it is tall, and its height is 28% of the screen
            // height.
            Size = new Vector2(s * 3.2f, s);
            Color = new Color(0.75f, 0.75f, 0.75f, 1);

            var title = new LabelNode {Font = GameFont.Jaunt};
            title.ScaleTo(s * 0.16f);
            title.Origin = new Vector2(0.5f, 1f);
            title.ParentAnchor = new Vector2(0.5f, 0.95f);
            title.Text = "Name your guild";
            AddChild(title);

            var limit = new LabelNode
                        {
                            Font = GameFont.Jaunt32,
                            Outlined = true,
                            Color = new Color(0.85f, 0.85f, 0.85f, 1)
                        };
            limit.ScaleTo(s * 0.12f);
            limit.Origin = new Vector2(0.5f, 1f);
            limit.ParentAnchor = new Vector2(0.5f, 0.73f);
            limit.Text = $"A-Z, {MaxNameLength} Characters Max";
            AddChild(limit);

            var change = new LabelNode {Font = GameFont.Jaunt};
            change.ScaleTo(s * 0.16f);
            change.Origin = new Vector2(0.5f, 0);
            change.ParentAnchor = new Vector2(0.5f, 0.05f);
            change.Touchable = true;
            change.TouchColorShift = true;
            change.OnTouchEnd = (n, t, c) =>
                                {
                                    if (!c) return;
                                    OnChangePress();
                                };
            change.Text = "Create";
            AddChild(change);

            var costLabel = new CurrencyLabel(s * 0.16f, GuildCost, Currency.Gold);
            costLabel.Origin = new Vector2(0f, 0f);
            costLabel.ParentAnchor = change.ParentAnchor;
            // Sits at 70% of the button label's scaled width from the anchor the two share.
            costLabel.Position.X = change.Size.X * change.Scale.X * 0.7f;
            AddChild(costLabel);

            var w2 = s * 0.32f;
            _nameField = TextureManager.LocalSprites.CreateTextField(new Vector2(s * 2.35f, w2), w2 - 40, false);
            _nameField.SetFont(GameFont.Jaunt);
            // Caps typing in the field; CheckNameError still repeats the length check on the text
            // it receives.
            _nameField.MaxLength = MaxNameLength;
            _nameField.ParentAnchor.Y = 0.4f;
            _nameField.TextColor = Color.White;
            AddChild(_nameField);
        }

        private void OnChangePress()
        {
            var name = _nameField.Text;
            var error = CheckNameError(name);
            if (error != null)
            {
                // World.Shared is null-checked here, so when no world exists the error is dropped.
                World.Shared?.GameScene.AddChat("", error, GameFormats.ConvertColor(GameColor.ErrorRed), false, 0,
                                                false);
                return;
            }

            // The name is sent with its original case; only the check lowercased it.
            Client.SendPacket(new GmActivateObject
            {
                ObjectId = _objId,
                Value = name,
                Position = World.Shared.Player.GamePoint,
                Time = World.Shared.ClientTime
            });
        }

        /// <summary>
        /// Returns an error message, or null when the name is acceptable. Checks run in order:
        /// blank, then characters, then length. For example, "my guild" fails on the space and
        /// "Dragon" passes.
        /// </summary>
        private string CheckNameError(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "Invalid name!";
            var lower = name.ToLower();
            for (var i = 0; i < lower.Length; i++)
            {
                var c = lower[i];
                if (!_allowedChars.Contains(c)) return "Invalid character used in name!";
            }

            if (name.Length > MaxNameLength)
                return $"Name is longer than {MaxNameLength} characters!";
            return null;
        }
    }
}
