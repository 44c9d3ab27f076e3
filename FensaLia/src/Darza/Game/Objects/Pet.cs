/*
 * Entity that trails a followed GameObject, easing toward it on each Update while it is more than
 * 0.75 units away. Its shadow lives in the followed object's world shadow layer rather than under
 * the pet. Removal therefore detaches the shadow and the other attached nodes from their own
 * parents.
 */
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.Objects {
    public class Pet : Entity {
        private readonly GameObject _follow;

        public Pet(GameObject follow, GameObjectData data) : base(data) {
            _follow = follow;
            var size = (float)data.GetSize();
            Size = new Vector2(size, size);
            if (!data.NoShadow) {
                Shadow = new Shadow(this);
                Shadow.Hidden = Hidden;
                Shadow.Color = Color.Black;
                Shadow.Size = new Vector2(ObjSize * 0.8f, ObjSize * 0.8f);
                Shadow.Alpha = Snow_Run_Cooldown;
                follow.World.ShadowLayer.AddChild(Shadow);
            }
            
            AlphaOutline = true;
            // Two data ids get a hat sprite with their own offsets and scale.
            if (data.Id == "Diamani") {
                _hatOffset = 0.275f;
                _hatOffsetX = 0.22f;
                SetHat(TextureManager.GetSprite("Items", 704), 0.6f, 0, 0, 0, false);
            }

            if (data.Id == "Welretix") {
                _hatOffset = 0.23f;
                _hatOffsetX = 0.33f;
                SetHat(TextureManager.GetSprite("Items", 704), 1f, 0, 0, 0, false);
            }
        }
        
        public override void AddedToWorld(World world) {
            base.AddedToWorld(world);
            // Starts at zero scale, and a ScaleTo action grows it toward 1, so the pet appears
            // gradually when added.
            Scale = Vector3.Zero;
            RunAction(Nodes.Actions.NodeAction.ScaleTo(1f, JalbeVia.Structures.StepModifier.Both, 0.3f));
        }

        protected override void OnRemoveFromScene(Nodes.Scene scene) {
            // Shadow is only created when the data allows shadows; otherwise it is null.
            Shadow?.RemoveFromParent();
            Effects?.RemoveFromParent();
            HealthBar?.RemoveFromParent();
            Marks?.RemoveFromParent();
        }
        
        public override void Update(ClientTime time) {
            var thisPos = new Vector2(Position.X, Position.Y);
            var followPos = new Vector2(_follow.Position.X, _follow.Position.Y);
            var dist = Vector2.Distance(thisPos, followPos);
            // Within 0.75 units the pet stays put. Beyond that it moves elapsed*3 of the gap per
            // update, which is 30 percent at 0.1 seconds. Above a third of a second the factor
            // passes 1, so Lerp carries the pet past the followed object, and Z is set to 0.
            if (dist > 0.75) {
                _lastPos = Position;

                //lerp position toward the followed object
                Position = new Vector3(Vector2.Lerp(thisPos, followPos, time.ElapsedSec * 3), 0);
            }
            base.Update(time);
        }

        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);
        }
    }
}
