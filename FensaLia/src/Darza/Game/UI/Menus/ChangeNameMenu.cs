/*
 * Shows a panel that asks for a new name. Its text field is capped at Max_Char characters, and its
 * button checks the text and sends it to the server in a GmActivateObject packet for the object id
 * given at construction. When the check fails, the error is posted to the game chat and nothing is
 * sent. A currency label is added only when the shared world has a player whose name is not
 * "Guest".
 */
using System;
using System.Linq;
using JalbeVia.Structures;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus
{
    public class ChangeNameMenu : Sprite9SliceNode
    {
        /// <summary>
        /// This value caps the text field's length, appears in the hint text and the length check,
        /// and is also the CurrencyLabel's second argument.
        /// </summary>
        private const int Max_Char = 10;

        private readonly TextFieldNode _nameField;
        private readonly int _objId;
        /// <summary>
        /// Only the 26 lowercase ASCII letters are allowed; because the check lowercases its input
        /// first, uppercase letters pass too, while digits and spaces do not.
        /// </summary>
        private readonly char[] _allowedChars = "abcdefghijklmnopqrstuvwxyz".ToCharArray();

        public ChangeNameMenu(Vector2 screenSize, int objId)
                : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background, new Rectangle(16, 16, 5, 5))
        {
            _objId = objId;
            float height = screenSize.Y * .28f;
            // The panel's height is 28% of the screen height and its width is 3.2 times that
            // height.
            Size = new Vector2(height * 3.2f, height);
            Color = new Color(.75f, .75f, .75f);

            var title = new LabelNode();
            title.Font = GameFont.Jaunt;
            title.ScaleTo(height * 0.16f);
            title.Origin = new Vector2(.5f, 1);
            title.ParentAnchor = new Vector2(.5f, .95f);
            title.Text = "What name would you like?";
            title.SampleState = SampleStates.Point;
            AddChild(title);

            var subText = new LabelNode();
            subText.Font = GameFont.Jaunt;
            subText.Outlined = true;
            subText.Color = new Color(.85f, .85f, .85f);
            subText.ScaleTo(height * 0.12f);
            subText.Origin = new Vector2(.5f, 1);
            subText.ParentAnchor = new Vector2(.5f, .73f);
            subText.Text = $"A-Z, {Max_Char} Characters Max";
            subText.SampleState = SampleStates.Point;
            AddChild(subText);

            var changeButton = new LabelNode();
            changeButton.Font = GameFont.Jaunt;
            changeButton.ScaleTo(height * 0.16f);
            changeButton.Origin = new Vector2(.5f, 0);
            changeButton.ParentAnchor = new Vector2(.5f, .05f);
            changeButton.Touchable = true;
            changeButton.TouchColorShift = true;
            changeButton.SampleState = SampleStates.Point;
            changeButton.OnTouchEnd = (n, t, c) =>
            {
                if (!c)
                    return;

                OnChangePress();
            };
            changeButton.Text = "Change";
            AddChild(changeButton);

            if (World.Shared != null && World.Shared.Player != null && !World.Shared.Player.Name.Equals("Guest"))
            {
                var currency = new CurrencyLabel(height * 0.16f, Max_Char, Currency.Goosfraba);
                currency.Origin = new Vector2(0, 0);
                currency.ParentAnchor = changeButton.ParentAnchor;
                currency.Position.X = changeButton.Size.X * changeButton.Scale.X * .7f;
                AddChild(currency);
            }

            float fieldHeight = height * .32f;
            // The text inside the field is 40 units shorter than the field's height.
            _nameField = TextureManager.LocalSprites.CreateTextField(new Vector2(height * 2.35f, fieldHeight), fieldHeight - 40, false);
            _nameField.SetFont(GameFont.Jaunt);
            _nameField.SetOutlined(true);
            _nameField.SetBold(true);
            _nameField.MaxLength = Max_Char;
            _nameField.ParentAnchor.Y = .4f;
            _nameField.TextColor = Color.White;
            AddChild(_nameField);
        }

        private void OnChangePress()
        {
            string name = _nameField.Text;
            var error = CheckNameError(name);
            if (error != null)
            {
                // When World.Shared is null, the error is dropped silently, but the packet is
                // still not sent.
                World.Shared?.GameScene.AddChat("", error, GameFormats.ConvertColor(GameColor.ErrorRed), false, 0, false);
                return;
            }

            // The name is sent as the packet's Value, together with the object id, the player's
            // position and the client time.
            Client.SendPacket(new GmActivateObject
            {
                ObjectId = _objId,
                Value = name,
                Position = World.Shared.Player.GamePoint,
                Time = World.Shared.ClientTime
            }, null);
        }

        /// <summary>
        /// Returns null for a valid name and a message otherwise. For example, "Bob" passes, "Bob1"
        /// fails the character check, and an empty string passes. Characters are checked before
        /// length, so a long name containing a bad character reports the character error.
        /// </summary>
        private string CheckNameError(string name)
        {
            var text = name.ToLower();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!_allowedChars.Contains(c))
                    return "Invalid character used in name!";
            }

            if (name.Length > Max_Char)
                return $"Name is longer than {Max_Char} characters!";

            return null;
        }
    }
}
