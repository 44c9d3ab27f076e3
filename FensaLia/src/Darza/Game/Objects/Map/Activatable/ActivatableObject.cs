/*
 * Turns interactive map object data into a clickable object. The constructor builds one or two
 * buttons from the data's title and images, the UI reads them through GetButtons, and Activate
 * reports a press to the server. Subclasses override GetButtons, Activate, Enter and Exit to add
 * their own buttons, purchase flows or previews.
 */
namespace FensaLia.Darza.Game.Objects.Map.Activatable
{
    using JalbeVia.Data;
    using JalbeVia.Data.Map.Activatable;
    using WelleMex.Packets;
    using WelleMex.Packets.Game.Client;
    using FensaLia.Data;
    using static FensaLia.Darza.Game.UI.ObjectActivator;
    using FensaLia.Darza.Networking;
    using FensaLia.Graphics;

    public class ActivatableObject : StaticObject
    {
        public string Title;
        public string ButtonTitle;
        public string ImageTexture;
        public short ImageIndex;
        public string ImageTexture2;
        public short ImageIndex2;
        public bool ShowsName;
        protected Button[] _buttons;

        public ActivatableObject(GameObjectData data) : base(data)
        {
            // The data must be ActivatableObjectData, because this cast throws for any other type.
            var objectData = (ActivatableObjectData)data;

            // A null, empty or whitespace title falls back to the object's Id.
            this.Title = string.IsNullOrWhiteSpace(objectData.Title) ? objectData.Id : objectData.Title;
            this.ButtonTitle = objectData.Button;
            this.ImageTexture = objectData.ImageTexture;
            this.ImageIndex = objectData.ImageIndex;
            this.ImageTexture2 = objectData.ImageTexture2;
            this.ImageIndex2 = objectData.ImageIndex2;

            // A null or empty ImageTexture gives the first button no image. A second button with
            // the same caption is added only when ImageTexture2 is set, so _buttons holds one or
            // two entries, with indices 0 and 1.
            var button = new Button(this.ButtonTitle, string.IsNullOrEmpty(this.ImageTexture) ? null : TextureManager.GetSprite(this.ImageTexture, this.ImageIndex), 0);
            if (!string.IsNullOrEmpty(this.ImageTexture2))
            {
                var button2 = new Button(this.ButtonTitle,
                    string.IsNullOrEmpty(this.ImageTexture2)
                        ? null
                        : TextureManager.GetSprite(this.ImageTexture2, this.ImageIndex2), 1);

                _buttons = new[] { button, button2 };
            }
            else
            {
                _buttons = new[] { button };
            }
        }

        public virtual void Activate(int button)
        {
            DarzaWindow.Broker.PlayHapticFeedbackShort();

            // The pressed index is not sent. The server gets only the object id, the player's
            // position and the client time.
            Client.SendPacket(new GmActivateObject()
            {
                ObjectId = this.GameId,
                Position = this.World.Player.GamePoint,
                Time = this.World.ClientTime
            });
        }

        public virtual Button[] GetButtons()
        {
            return _buttons;
        }

        /// <summary>
        /// Enter and Exit do nothing here; subclasses use them for per-visit setup and cleanup.
        /// </summary>
        public virtual void Enter() {}

        public virtual void Exit() {}
    }
}
