/*
 * Defines a menu node that only stores the size passed to its constructor; it adds no children and
 * overrides nothing.
 */
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus {
    public class ArtCanvasMenu : Node {

        Vector2 size;

        public ArtCanvasMenu(Vector2 size) {
            this.size = size;
            
        }

    }
}
