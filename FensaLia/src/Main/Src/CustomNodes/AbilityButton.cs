/*
 * Builds a bottom-right ability button that tracks one touch at a time. A touch that starts while
 * the player can use the ability is claimed by storing its id. That touch shows a spinning aim
 * marker that follows the finger, and on release, if the ability is still usable, the release
 * position goes to the GameScene. The aimed flag tells the scene whether the finger was lifted off
 * the button, so a tap and a drag-out are reported differently. setSize and canUseAbility do
 * nothing useful until the node is in a scene.
 */
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Data;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.GameObjects.Entities;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Engine.Actions;

namespace FensaLia.Main.Src.CustomNodes {
    public class AbilityButton : Node {
        public SpriteNode ability;

        /// <summary>
        /// Id of the touch that owns the button, or -1 when it is free; only that id moves the aim
        /// or triggers the ability.
        /// </summary>
        public int currentTouch = -1;
       
        ItemNode abilityImg;
        SpriteNode aim;

        public AbilityButton (Scene scene) {
            this.ability = new SpriteNode(TextureLibrary.Button);
            // Anchoring at the bottom-right corner lets setSize place the button by subtracting a
            // margin from the scene size.
            this.ability.anchorPoint = Vector2.One;

            this.layer = 11;

            this.ability.alpha = .8f;
            this.ability.touchable = true;
            this.ability.onTouchBegan = onAbilityTouchBegan;
            this.ability.onTouchMoved = onAbilityTouchMoved;
            this.ability.onTouchEnd = onAbilityTouchEnded;
            this.addChild(this.ability);

            this.abilityImg = new ItemNode(Item.Blank, SlotType.generic);
            this.abilityImg.layer = 11;
            this.ability.addChild(this.abilityImg);

            this.aim = new SpriteNode(TextureLibrary.aimAssist);
            // The aim marker is sized to 30% of scene height whatever its texture, e.g. a 720 high
            // scene and a 64 px texture give a scale of 3.375.
            this.aim.scale = new Vector2(scene.size.Y * 0.3f / this.aim.texture.Height);
            this.aim.hidden = true;

            this.addChild(aim);
        }

        public void onAbilityTouchBegan (Node node, TouchLocation touch) {
            this.touchBegan(touch);

            // Touches that start while another is held, or while the ability can't be used, still
            // reach touchBegan but claim nothing.
            if(this.currentTouch == -1 && this.canUseAbility()) {
                this.currentTouch = touch.Id;

                this.ability.color = Color.Gray;

                this.aim.removeAllActions();
                this.aim.hidden = false;
                this.aim.alpha = 1;
                this.aim.run(GAction.repeatForever(GAction.rotateBy(Angle.PI, 1, true)));

                this.aim.position = this.fromScene(touch.Position);
            }
        }

        public void onAbilityTouchEnded (Node node, TouchLocation touch, bool contains) {
            this.touchEnded(touch, contains);

            if(touch.Id == this.currentTouch) {
                if(this.canUseAbility()) {
                    // aimed is true when the release point lies outside the button, meaning the
                    // finger was dragged out to aim.
                    this.useAbility(touch.Position, !this.ability.contains(this.fromScene(touch.Position)));
                    this.ability.color = Color.White;
                }

                this.aim.hidden = true;
                this.aim.removeAllActions();
                
                this.currentTouch = -1;
            }
        }

        public void onAbilityTouchMoved (Node node, TouchLocation touch) {
            this.touchMoved(touch);

            if(this.currentTouch == touch.Id) {
                this.aim.position = this.fromScene(touch.Position);
            }
        }

        public void useAbility(Vector2 scenePos, bool aimed) {
            if(this.scene != null) {
                (this.scene as GameScene).abilityButtonTouched(scenePos, aimed);
            }
        }

        public bool canUseAbility() {
            if(this.scene == null)
                return false;

            GameScene scene = (this.scene as GameScene);

            return scene.map.player != null && scene.map.player.canUseAbility;
        }

        public void setSize(float abilitySize) {
            if(this.scene != null) {
                this.ability.scale = new Vector2(abilitySize / this.ability.texture.Height);
                this.position = this.scene.size - new Vector2(20);

                // The icon is 60% of the button texture height. As a child of the
                // bottom-right-anchored button, it is centred by offsetting half the texture size
                // in the button's unscaled space.
                this.abilityImg.scale = new Vector2(this.ability.texture.Height * .6f / this.abilityImg.src.Height);
                this.abilityImg.position = new Vector2(-this.ability.texture.Width / 2, -this.ability.texture.Height / 2);
            }
        }

        public void updateItem(CharacterStruct desc) {
            // Takes effect once: after the type is taken from the character's second slot it is no
            // longer generic, so later calls change nothing.
            if(this.abilityImg.type == SlotType.generic) {
                this.abilityImg.type = desc.SlotTypes[1];

                this.abilityImg.setItem(Item.Blank);
            }
        }
    }
}
