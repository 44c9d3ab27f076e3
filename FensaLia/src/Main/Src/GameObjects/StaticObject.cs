/*
 * Sets up non-moving map objects from their static description: path blocking, an optional name
 * label, a frame animation when more than one texture index is given, and an optional particle
 * effect. The effect is added to the parent at the object's position when the object is added. It
 * is disposed after its emit action finishes or when the object is removed. StaticObjectFlat
 * follows the same rules but draws centred, without a shadow, on a fixed layer of -99999.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Src.GameScenes;

namespace FensaLia.Main.Src.GameObjects {
    public class StaticObject : GameObject {
        public bool blocksPath;
        public bool showsName;
        public ParticleSystem system;
        private LabelNode name;

        public override void proccessDesc(ObjStruct desc) {
            base.proccessDesc(desc);

            StaticObjectStruct s = desc as StaticObjectStruct;

            this.blocksPath = s.BlocksPath;
            this.showsName = s.ShowsName;

            this.anchorPoint = new Vector2(0.5f, 1 - 4 / (float)this.src.Height);
            this.system = GameObject.systemForName(s.Effect);

            // Description height is scaled by 40 into node units, e.g. 1.5 gives 60.
            this.height = (float)s.Height * 40;

            if(s.Texture.Indexes.Length > 1) {
                this.animation = new Animation(desc.File, false, s.Texture.Indexes);
                this.frameSpeed = s.Texture.FPS;
            }
        }

        public override void onAdd() {
            base.onAdd();

            if(this.system != null) {
                this.system.position = this.position;
                this.parent.addChild(this.system);
                // The sequence runs on the parent, which holds the effect, and removes the effect
                // once emit finishes.
                this.parent.run(GAction.sequence(GAction.emit(this.system), GAction.run(removeEffect)));
            }
        }

        void removeEffect() {
            if(this.system != null) {
                this.system.dispose();
                this.system = null;
            }
        }

        public override void onRemove() {
            base.onRemove();

            this.removeEffect();
        }

        public override void processStat(Stat stat, bool first) {
            base.processStat(stat, first);

            switch(stat.type) {
                case StatsType.Name:
                    if(this.showsName) {
                        // The label is created once, and only for objects that show names; later
                        // Name stats just replace its text.
                        if(this.name == null) {
                            this.name = new LabelNode();
                            this.name.bold = true;
                            this.name.textSize = 20;
                            this.name.vAlign = VerticalAlignment.Top;
                            this.name.position.Y = 5;
                            this.addChild(this.name);
                        }

                        this.name.text = stat.strValue;
                    }
                break;
            }
        }
    }

    public class StaticObjectFlat : StaticObject {

        public override void setLayer(float y) {
            // Ignores y, so flat objects keep the same layer wherever they stand.
            this.layer = -99999;
        }

        public override void proccessDesc(ObjStruct desc) {
            base.proccessDesc(desc);

            this.anchorPoint = new Vector2(0.5f, 0.5f);
            this.dropsShadow = false;
        }
    }
}
