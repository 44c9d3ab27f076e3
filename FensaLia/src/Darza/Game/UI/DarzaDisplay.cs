/*
 * Full-screen animated backdrop that shows the Apex Darza object flanked by its two hands over a
 * pulsing dark shadow. The constructor builds the nodes, sets size-independent properties, and
 * installs OnSceneResized handlers that rescale each object. OnAddToScene needs the scene's size,
 * so it fades the whole display in, sizes it, and starts the bobbing loops there. Objects are
 * scaled by scene height divided by 800, so they draw at scale 1 at 800 pixels high and at 1.5 at
 * 1200.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class DarzaDisplay : Node
    {
        private Node backgroundContainer;
        private SpriteNode background;
        private GameObjectLayer gol;
        private GameObject darza, left, right;
        
        public DarzaDisplay()
        {
            // The shadow sprite runs its own scale pulse, so the scene-height fit is applied to
            // this wrapper instead, keeping the two scales on separate nodes.
            backgroundContainer = new Node();
            AddChild(backgroundContainer);

            background = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Ground_Shadow);
            background.Color = ColorUtils.GetColor("#241327") * 0.85f;
            // Endless pulse: the shadow eases to half size over 3 seconds, then back to full size
            // over 3 seconds.
            background.RunAction(NodeAction.RepeatForever
            (
                NodeAction.Sequence
                (
                    NodeAction.ScaleTo(0.5f, StepModifier.Ease, 3f),
                    NodeAction.ScaleTo(1f, StepModifier.Ease, 3f)
                )
            ));

            backgroundContainer.Size = background.Size;
            backgroundContainer.AddChild(background);
            
            gol = new GameObjectLayer();
            AddChild(gol);
            
            darza = new GameObject(GameData.Shared.ObjectsId["Apex Darza"]);
            darza.Size = new Vector2(300, 300);
            darza.AlphaOutline = true;
            darza.ParentAnchor = new Vector2(0.5f, 0.45f);
            darza.UseParentAnchor = true;
            darza.CurrentAnimation.Fps = new[] { 1f };
            darza.OnSceneResized = (width, height) =>
            {
                darza.Scale = new Vector3(height / 800f);
            };
            gol.AddChild(darza);
            
            left = new GameObject(GameData.Shared.ObjectsId["Left Hand of Apex Darza"]);
            left.Size = new Vector2(200, 200);
            left.AlphaOutline = true;
            left.ParentAnchor = new Vector2(0.5f, 0.45f);
            left.UseParentAnchor = true;
            left.CurrentAnimation.Fps = new[] { 1.5f };
            left.OnSceneResized = (width, height) =>
            {
                left.Scale = new Vector3(height / 800f);
                // The left hand sits 1.45 scaled widths left of the anchor and half a scaled
                // height above it; at scale 1 with a width of 200, that is (-290, -100). The right
                // hand mirrors this on X.
                left.Position = new Vector3(-left.ScaledSize.X * 1.45f, -left.ScaledSize.Y * 0.5f, 0);
            };
            gol.AddChild(left);
            
            right = new GameObject(GameData.Shared.ObjectsId["Right Hand of Apex Darza"]);
            right.Size = new Vector2(200, 200);
            right.AlphaOutline = true;
            right.ParentAnchor = new Vector2(0.5f, 0.45f);
            right.UseParentAnchor = true;
            // Only the right hand is given Direction.Left; the left hand keeps whatever direction
            // its animation starts with.
            right.CurrentAnimation.Direction = Direction.Left;
            right.CurrentAnimation.Fps = new[] { 1.5f };
            right.OnSceneResized = (width, height) =>
            {
                right.Scale = new Vector3(height / 800f);
                right.Position = new Vector3(right.ScaledSize.X * 1.45f, -right.ScaledSize.Y * 0.5f, 0);
            };
            gol.AddChild(right);
        }
        
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            
            RunAction(NodeAction.FadeIn(0.4f, StepModifier.EaseOut, 1));
            
            Size = scene.Size;
            gol.Size = scene.Size;
            backgroundContainer.ScaleAspectHeight(scene.Size.Y * 1.5f);
            
            darza.Scale = new Vector3(scene.Size.Y / 800f);
            darza.Position = new Vector3(0, -20, 0);
            darza.RunAction(NodeAction.RepeatForever
            (
                NodeAction.Sequence
                (
                    NodeAction.MoveYTo(0, StepModifier.EaseIn, 1.5f),
                    NodeAction.MoveYTo(-20, StepModifier.EaseOut, 1.5f)
                )
            ));
            
            left.Scale = new Vector3(scene.Size.Y / 800f);
            left.Position = new Vector3(-left.ScaledSize.X * 1.45f, -left.ScaledSize.Y * 0.5f, 0);
            // The bob targets are read from the hand's current position, so at scale 1 the left
            // hand moves between -120 and -100. These targets stay fixed after later resizes, even
            // though the constructor's handler moves the hand.
            left.RunAction(NodeAction.RepeatForever
            (
                NodeAction.Sequence
                (
                    NodeAction.MoveYTo(left.Position.Y - 20, StepModifier.EaseIn, 1.5f),
                    NodeAction.MoveYTo(left.Position.Y, StepModifier.EaseOut, 1.5f)
                )
            ));
            
            right.Scale = new Vector3(scene.Size.Y / 800f);
            right.Position = new Vector3(right.ScaledSize.X * 1.45f, -right.ScaledSize.Y * 0.5f, 0);
            right.RunAction(NodeAction.RepeatForever
            (
                NodeAction.Sequence
                (
                    NodeAction.MoveYTo(right.Position.Y - 20, StepModifier.EaseIn, 1.5f),
                    NodeAction.MoveYTo(right.Position.Y, StepModifier.EaseOut, 1.5f)
                )
            ));
            
            // On resize, only the object layer and the shadow are refitted here; the three objects
            // rescale through the handlers set in the constructor.
            OnSceneResized = (width, height) =>
            {
                gol.Size = new Vector2(width, height);
                backgroundContainer.ScaleAspectHeight(height * 1.5f);
            };
        }
    }
}
