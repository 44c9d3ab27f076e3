/*
 * A scene that shows an EquipEmotes menu at three times its size in the UI layer, and rebuilds
 * itself on a key-up of Left Control.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FensaLia.Darza.Game.UI.Menus.Emotes;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Scenes
{
    public class TestScene : Scene
    {
        public TestScene(Vector2 size)
        {
            SortFunction = SortFunction.Layer;

            var equipMenu = new EquipEmotes();
            equipMenu.Scale = new Vector3(3);
            UI.AddChild(equipMenu);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            if (Scene.GetKeyUp(Keys.LeftControl))
            {
                // Rebuilding the whole scene recreates the menu from scratch, while Size carries
                // the current size over to the new scene.
                DarzaWindow.SetScene(new TestScene(Size));
            }
        }
    }
}
