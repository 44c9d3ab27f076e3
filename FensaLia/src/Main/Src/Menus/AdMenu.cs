/*
 * Shows a server-sent PNG as an advertisement as tall as the scene, with a Close label that
 * disposes the menu when tapped.
 */
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO;

namespace FensaLia.Main.Src.Menus {
    public class AdMenu : Node {
        SpriteNode ad;

        public AdMenu(AdPacket packet, Vector2 sceneSize) {
            // The texture is decoded from the packet bytes and owned by this node; dispose
            // releases it.
            ad = new SpriteNode(Texture2D.FromStream(MainGame.graphicsDevice, new MemoryStream(packet.pngBytes)));
            // Scales to a 3:2 box as tall as the scene: a scene height of 600 gives 900 by 600.
            ad.scaleTo(new Vector2(sceneSize.Y * 1.5f, sceneSize.Y));

            addChild(ad);

            LabelNode close = new LabelNode();
            close.bold = true;
            close.outlined = true;
            // The label's offset and text size are fractions of the scaled ad height, so they
            // track the scene size.
            close.position.Y = ad.size.Y * 0.38f;
            close.textSize = ad.size.Y * 0.1f;
            close.vAlign = VerticalAlignment.Bottom;
            close.text = "Close";
            addChild(close);

            close.touchable = true;
            close.onTouchEnd = (n, t, c) => { if(c) dispose(); };
        }

        public override void dispose() {
            if(ad.texture != null)
                ad.texture.Dispose();
            base.dispose();
        }
    }
}
