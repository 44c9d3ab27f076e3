/*
 * Shows a guild invitation naming the inviting player and the guild, with Accept and Reject
 * buttons that run the caller's onAccept or onReject callbacks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;

namespace FensaLia.Main.Src.Menus
{
    public class GuildRequestMenu : Node
    {
        public GuildRequestMenu(Vector2 size, string player, string guild, Callback onAccept, Callback onReject)
        {
            var text = new ParagraphNode();
            text.bold = true;
            text.outlined = true;
            text.textSize = size.Y * 0.12f;
            text.paragraphWidth = size.X * 0.8f;
            text.position = new Vector2(size.X / 2, size.Y * 0.18f);
            text.vAlign = VerticalAlignment.Top;
            text.text = string.Format("{0} invited you to {1}", player, guild);
            addChild(text);

            var accept = new RoundedButton(size.Y * 0.15f);
            accept.touchable = true;
            // Each button runs its callback only when the touch-end flag c is true; this node
            // never removes itself.
            accept.onTouchEnd = (n, t, c) =>
            {
                if (c)
                {
                    onAccept();
                }
            };
            accept.title = "Accept";
            // The buttons sit at a quarter and three quarters of the width, 60% of the way down,
            // below the top-aligned invitation text.
            accept.position = new Vector2(size.X * 0.25f, size.Y * 0.6f);
            addChild(accept);

            var reject = new RoundedButton(size.Y * 0.15f);
            reject.touchable = true;
            reject.onTouchEnd = (n, t, c) =>
            {
                if (c)
                {
                    onReject();
                }
            };
            reject.title = "Reject";
            reject.position = new Vector2(size.X * 0.75f, size.Y * 0.6f);
            addChild(reject);
        }
    }
}
