/*
 * Builds a transparent full-scene menu for one owned essence, with a drop action that asks for
 * confirmation and a close action. The caller's exchange callback is stored for use by the reward
 * items. Server responses are only recorded by the handlers, and Update then closes the menu and
 * raises OnCloseMenu once either a select or an exchange response has arrived. The select-response
 * handler is unregistered when the menu leaves the scene.
 */
using JalbeVia.Data;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI
{
    public partial class ExchangeEssenceMenu : SpriteNode
    {

        public delegate void CloseExchangeMenu();
        public delegate void DropEssence(int index);
        public delegate void ExchangeEssence(int index, short type);

        public CloseExchangeMenu OnCloseMenu;

        public DropEssence OnDropEssence;

        public ExchangeEssence OnExchangeEssence;

        private readonly Essence essence;

        private readonly int index;

        private GmSelectEssenceResp select_resp;

        private GmExchangeEssenceResp exchange_resp;

        public ExchangeEssenceMenu(GameScene scene, Essence essence, int index, ExchangeEssence exchangeEssence) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            OnExchangeEssence = exchangeEssence;
            this.essence = essence;
            this.index = index;
            SampleState = SampleStates.Point;
            // The multiplier is zero, so the backing square is fully transparent even though it
            // covers the whole scene.
            Color = Color.Black * 0f;
            Size = scene.Size;

            Initialize(scene);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            Client.RemoveHandler(GmPacketType.GmSelectEssenceResponse, HandleSelectResponse);
            base.OnRemoveFromScene(scene);
        }

        bool HandleSelectResponse(GmPacket packet)
        {
            // The packet is only stored here, and the menu closes on the next Update.
            select_resp = (GmSelectEssenceResp)packet;

            return false;
        }

        private bool HandleExchangeResponse(GmPacket packet)
        {
            exchange_resp = (GmExchangeEssenceResp)packet;

            return false;
        }

        public override void Update(ClientTime time)
        {

            // Either response ends the menu. EssenceCollected passes its Show method as
            // OnCloseMenu, so this restores the slot layer.
            if (select_resp != null || exchange_resp != null)
            {
                RemoveFromParent();
                OnCloseMenu?.Invoke();
            }

            base.Update(time);
        }

        /// <summary>
        /// This raises OnCloseMenu but does not remove the menu from its parent, unlike
        /// CloseTouched.
        /// </summary>
        public void Close()
        {
            OnCloseMenu?.Invoke();
        }


        private void DropTouched(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            Alert.Present(Scene, "Drop Essence",
                "Are you sure you want to drop this essence? Once dropped you will lose all progress of collecting this essence!",
                i =>
                {
                    // Button 0 is the red "Drop" label. "Cancel" and any other choice do nothing.
                    if (i != 0)
                        return;

                    // Passes the slot index given to the constructor, not the one on the touched
                    // node.
                    OnDropEssence?.Invoke(index);
                },
                "<c#FF0000>Drop<c/>", "Cancel");
        }

        private void CloseTouched(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            RemoveFromParent();
            OnCloseMenu?.Invoke();
        }

    }
}
