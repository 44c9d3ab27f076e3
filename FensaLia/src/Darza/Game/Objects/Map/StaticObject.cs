/*
 * Provides shared behaviour for static map objects. It handles an optional name label, the
 * path-blocking flag, pop-in and shrink-out animations, pooling on reset, and per-frame updates of
 * the shadow, the label and the tile sink. Object3d and StaticObjectFlat skip the per-frame work
 * and return themselves to their own pools.
 */
namespace FensaLia.Darza.Game.Objects.Map
{
    using JalbeVia.Data;
    using JalbeVia.Data.Map;
    using JalbeVia.Structures;
    using WelleMex.Packets;
    using WelleMex.Packets.Stats;
    using FensaLia.Data;
    using FensaLia.Graphics;
    using FensaLia.Nodes;
    using FensaLia.Nodes.Actions;
    using Microsoft.Xna.Framework;
    using PoolSharp;
    public class StaticObject : GameObject
    {
        public bool BlocksPath;

        private bool _showsName;

        /// <summary>
        /// lastX and lastY hold the integer coordinates of the last tile check; the tile is looked
        /// up again only when they change.
        /// </summary>
        private int lastX;

        private int lastY;

        public StaticObject() {}

        public StaticObject(JalbeVia.Data.GameObjectData data) : base(data) {}

        public override void AddedToWorld(World world)
        {
            base.AddedToWorld(world);

            // With pop-in enabled the object starts at zero scale and grows to full size.
            if (Prefs.popin)
            {
                this.Scale = Vector3.Zero;
                this.RunAction(NodeAction.ScaleTo(1f, StepModifier.EaseIn, 0.3f));
            }
        }                                

        public override void Set(JalbeVia.Data.GameObjectData data)
        {
            base.Set(data);

            // The data must be StaticObjectData. When ShowsName is set, a label with the data's Id
            // is added, and its vertical origin, scale and paragraph width come from the data.
            StaticObjectData objectData = data as StaticObjectData;
            this.BlocksPath = objectData.BlocksPath;
            this._showsName = objectData.ShowsName;
            if (this._showsName)
            {
                this.AddLabel(data.Id);

                StaticObjectData staticObjectData = this.Data as StaticObjectData;
                if (staticObjectData != null)
                {
                    this.Label.Origin.Y = staticObjectData.ShowsNameOrigin;

                    LabelNode label = this.Label as LabelNode;
                    if (label != null)
                    {
                        label.ScaleTo(staticObjectData.ShowsNameScale);
                        label.ParagraphWidth = staticObjectData.ShowsNameWidth;
                    }
                }
            }
        }

        public override void Reset()
        {
            var wasInitialized = this.Initialized;
            base.Reset();

            if ( !wasInitialized )
                return;

            // Only plain StaticObject instances go to this pool. Object3d and StaticObjectFlat run
            // this first and then add themselves to their own pools, so neither ends up here.
            if (this.GetType() != typeof(StaticObject))
                return;

            // The last tile coordinates are cleared so the next user starts fresh.
            this.lastX = 0;
            this.lastY = 0;

            Allocations.StaticObjects.Add(this);
            amount++;
        }

        public override void LoadSprites(GameObjectData data) { base.LoadSprites(data);}
        
        public void RemoveMe()
        {
            // Shrinks the object to 0.3 scale and then runs RemovedFromWorld with the current
            // World.
            this.RunAction(NodeAction.Sequence(
                NodeAction.ScaleTo(0.3f, StepModifier.EaseOut, 0.15f),
                NodeAction.RunAction(() => RemovedFromWorld(World))));
        }

        public override void RemovedFromWorld(World world)
        {
            base.RemovedFromWorld(world);

            // With pop-in enabled, the object is also taken off the world's RemoveMe list.
            if (Prefs.popin)
                World?.RemoveFromRemoveMe(this);

            this.RemoveAllActions();
            this.RemoveFromParent();
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Object3d and StaticObjectFlat have no shadow and draw themselves, so they skip the
            // rest.
            if ((this is Object3d) || (this is StaticObjectFlat))
                return;

            // The shadow follows the pop-in scale, and the label is kept at 0.4 times the X scale.
            if (this.Shadow != null)
                this.Shadow.Scale = this.Scale;

            if (this.Label != null)
            {
                var label = this.Label as LabelNode;
                if (label != null)
                    label.ScaleTo(0.4f * Scale.X);
            }

            // The tile lookup runs only when the integer position changes. For example, moving
            // from x 4.2 to 4.8 stays on 4 and skips it.
            if ((lastX == (int)Position.X) && (lastY == (int)Position.Y))
                return;

            lastX = (int)Position.X;
            lastY = (int)Position.Y;

            // A tile's sink crops the bottom of the sprite, and a sink above 0.3 hides the shadow.
            // With no tile found, the crop is cleared and the shadow is shown.
            TileData tile = World.Tilemap?.GetTile((int)Position.X, (int)Position.Y);
            if (tile != null)
            {
                this.BottomCrop = tile.Sink;
                if ((this.BottomCrop > 0.3f) && (this.Shadow != null))
                {
                    this.Shadow.Hidden = true;
                    return;
                }
            }
            else
            {
                this.BottomCrop = 0f;
                if (this.Shadow != null)
                    this.Shadow.Hidden = false;
            }
        }

        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);

            // A SpriteOverride stat replaces the label text, but only for objects that show their
            // name.
            if (stat.Type != StatsType.SpriteOverride)
                return;

            if (!this._showsName)
                return;

            this.AddLabel((string) stat.Value);
        }
    }
}
