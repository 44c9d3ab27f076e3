/*
 * Shows a single banner image, chosen by name, that fades in, holds, and is then removed, while
 * the layer is pinned to a fixed point in the window and scaled to the window height. GetSprite
 * and GetOutline map the same two names to an image and its outline glow color. SetPosition
 * replaces the inherited placement with that window-based anchor and passes no rotation to the
 * children.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using FensaLia;

namespace FensaLia.Darza.Game.UI
{
    public class WorldPopup : GameObjectLayer
    {
        private ItemObject _worldPopup;

        private string _name;

        public WorldPopup(Scene scene, string name)
        {
            _worldPopup = new ItemObject(GetSprite(name));

            _worldPopup.Origin = new Microsoft.Xna.Framework.Vector2(0, 0);
            // With the origin at the top-left corner, shifting by half the size centers the image
            // on the layer's position.
            _worldPopup.Position = new Microsoft.Xna.Framework.Vector3(-(_worldPopup.Size.X * .5f), -(_worldPopup.Size.Y * .5f), 0);
            _worldPopup.Alpha = 0;

            _worldPopup.AlphaOutline = true;
            _worldPopup.GlowColor = ColorUtils.GetColor(GetOutline(name));
            

            AddChild(_worldPopup);

            // The sequence waits 0.4 seconds, fades in over 0.4, holds for 7.5 and fades out over
            // 0.4, so the image is removed from this layer at 8.7 seconds.
            _worldPopup.RunAction(NodeAction.Sequence(
                    NodeAction.Wait(0.4f),
                    NodeAction.FadeIn(0.4f, StepModifier.EaseOut),
                    NodeAction.Wait(7.5f),
                    NodeAction.FadeOut(0.4f, StepModifier.EaseIn),
                    NodeAction.RemoveFromParent()));

            _worldPopup.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.4f),
                NodeAction.MoveYTo(_worldPopup.Position.Y, StepModifier.EaseOut)));

        }

        private Sprite GetSprite(string name)
	    {
            switch(name)
            {
                case "dungeonCleared":
                    return new Sprite(TextureManager.LocalSprites.Dungeon_Cleared, TextureManager.LocalTextures.UI);
            
                case "run":
                    return new Sprite(TextureManager.LocalSprites.Run, TextureManager.LocalTextures.UI);
                    
                // Any other name gives null; GetOutline recognizes the same two names.
                default:
                    return null;
            }
        }

        private string GetOutline(string name)
	    {
            switch(name)
            {
                case "dungeonCleared":
                    // This hex string is passed to ColorUtils.GetColor and becomes the glow color.
                    return "BF8437";
            
                case "run":
                    return "7C252B";
                    
                default:
                    return null;
            }
        }

        public override void SetPosition(Microsoft.Xna.Framework.Vector3 position, float rotation, float rotateSin, float rotateCos, Microsoft.Xna.Framework.Vector3 scale)
        {
            

            // Scale follows the window height: a window 720 tall gives 0.72, and one 1000 tall
            // gives 1.
            Scale = new Microsoft.Xna.Framework.Vector3(DarzaWindow.Height / (1000f));
		    
            // The anchor is horizontally centered at 87% of the window height.
            Vector3 origin = new Vector3(DarzaWindow.Width * 0.5f, DarzaWindow.Height * 0.87f, 0f);

            ExactPosition = position + RotateXYOrigin(origin, rotateSin, rotateCos) * scale;

            _exactScale = scale * Scale;

            for (int index = 0, length = _children.Count; index < length; ++index)
            {
                Node child = _children[index];
                // Children receive sin 0 and cos 1, so none of them inherit rotation.
                child.SetPosition(ExactPosition, 0f, 0f, 1f, _exactScale);
            }
        }
    }
}
