/*
 * A pet object that trails its owner. Beyond 30 units it moves a fraction of the remaining
 * distance each frame and plays a walking animation that faces its direction of travel. When
 * close, it stops animating and goes back to the frame it was set up with.
 */
using System;
using FensaLia.Main.Engine;
using Microsoft.Xna.Framework;
using FensaLia.Data;

namespace FensaLia.Main.Src.GameObjects.Entities {
    public class Pet : GameObject {
        public override void dispose() {
            base.dispose();

            // Clearing owner also stops the follow logic in update.
            this.owner = null;
        }

        Animation animation_n;
        Animation animation_r;

        Character owner;
        Rectangle o_src;

        public Pet (short type, Character owner) {
            this.owner = owner;

            this.desc = DataLibrary.items[type] as PetStruct;

            this.scale = new Vector2((float)this.desc.Size);

            this.setup(this.desc.File, this.desc.Index);
            
            // The anchor sits 4 source pixels above the bottom edge of the frame.
            this.anchorPoint.Y = 1 - 4 / (float)this.src.Height;

            this.SetPosition(this.owner.position + new Vector2(0, 1), false);

            PetStruct pet = this.desc as PetStruct;

            this.o_src = this.src;

            this.animation_n = new Animation(pet.File, false, pet.Textures[0].Indexes){removeOnFinish = false};
            this.animation_r = new Animation(pet.File, true, pet.Textures[0].Indexes){removeOnFinish = false};
        }

        public override void update(GameTime time) {
            base.update(time);

            if(this.owner != null) {
                if(Vector2.Distance(this.owner.position, this.position) > 30) {
                    Vector2 old = this.position;
                    // The lerp factor is 1.5 times the frame's seconds, e.g. a 16 ms frame closes
                    // 2.4% of the gap, so steps shrink as the pet nears.
                    this.SetPosition(Vector2.Lerp(this.position, this.owner.position, (time.ElapsedGameTime.Milliseconds / 1000f) * 1.5f), false);

                    bool right = this.position.X - old.X > 0;

                    this.animation = right ? this.animation_n : this.animation_r;
                } else {
                    this.animation = null;
                    this.src = this.o_src;
                }
            }
        }
    }
}
