/*
 * Draws map objects as textured 3D models. Set loads the model and one sprite per face, then
 * derives the wall flag and a facing rotation from the model name. SetPosition combines the parent
 * transform with this object's own values and caches the sine and cosine. Draw culls against the
 * tilemap's sight area and then draws each face through the renderer. Reset returns an initialized
 * instance to the Object3d pool.
 */
namespace FensaLia.Darza.Game.Objects.Map
{
    using JalbeVia.Data;
    using JalbeVia.Data.Map;
    using JalbeVia.Geometry;
    using JalbeVia.Tools;
    using FensaLia.Data;
    using FensaLia.Graphics;
    using FensaLia.Nodes;
    using Microsoft.Xna.Framework;
    using System;
    public class Object3d : StaticObject
    {
        /// <summary>
        /// Set by GetIsWall from the model name. Wall faces whose Index is above 0 pass a true flag
        /// to the renderer.
        /// </summary>
        public bool IsWall;

        public string Model;

        private GameModel _model;

        private Sprite[] _sprites;

        public Object3d() {}

        public Object3d(GameObjectData data) : base(data)
        {
            this.Set(data);
        }

        protected override bool HasShadow => false;

        public override void Set(GameObjectData data)
        {
            base.Set(data);

            // The data must be Object3dData, because this cast throws for any other type.
            Object3dData val = (Object3dData)data;
            this._model = TextureManager.GetModel(val.Model);
            this._sprites = TextureManager.GetObject3DSprites(val, this._model);
            this.SampleState = SampleStates.Point;
            // Model must be stored before GetIsWall, which switches on it. Rotation is zeroed
            // first so that models outside the wall list keep rotation 0.
            this.Model = val.Model;
            this.Rotation = 0f;
            this.IsWall = this.GetIsWall();
        }

        public override void Reset()
        {
            // Only an object that was initialized before the reset is marked uninitialized and
            // added back to the pool.
            var wasInitialized = this.Initialized;
            base.Reset();

            if ( !wasInitialized )
                return;

            this.Initialized = false;
            Allocations.Object3ds.Add(this);
        }

        /// <summary>
        /// Sprites come from the model in Set, so the base sprite loading is skipped.
        /// </summary>
        public override void LoadSprites(GameObjectData data) {}

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos,
            Vector3 scale)
        {
            // The world position is the parent position plus this object's local position, rotated
            // by the parent angle and then scaled.
            this.ExactPosition = position + Node.RotateXYOrigin(this.Position, rotateSin, rotateCos) * scale;
            this._exactScale = scale * this.Scale;

            float num = rotation + this.Rotation;
            // Sine and cosine are recomputed only when the combined angle changes.
            if ( !Utils.Equals(num, this._exactRotation) )
            {
                this._exactRotation = num;
                this._sin = (float) Math.Sin(num);
                this._cos = (float) Math.Cos(num);
            }

            // Children receive this object's world position, angle and scale as their parent
            // transform.
            int count = this._children.Count;
            for ( int i = 0; i < count; i++ )
                this._children[i].SetPosition(this.ExactPosition, num, this._sin, this._cos, this._exactScale);
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            if ( this.Hidden )
                return;

            // Culling happens only in a world, for objects flagged OnlyRenderInSight, and while a
            // sight set exists. The position is made relative to the tilemap focus before the
            // test, and InSight records the result.
            if ( (this.World != null) && this.OnlyRenderInSight && (Tilemap.Sight != null) )
            {
                IntPoint focus = this.World.Tilemap.GetFocus();
                IntPoint point = new IntPoint((int) this.Position.X - focus.X, (int) this.Position.Y - focus.Y);
                if ( !Tilemap.Sight.Contains(point) )
                {
                    this.InSight = false;
                    return;
                }

                this.InSight = true;
            }

            float alpha2 = alpha * this.Alpha;
            this.DrawMobile(renderer, alpha2);

            this.DrawChildren(renderer, alpha2);
        }

        private void DrawMobile(GameRenderer renderer, float alpha)
        {
            var renderPosition = new Vector3(this.ExactPosition.X, this.ExactPosition.Y, this.ExactPosition.Z);
            // Raises the model by the data's Z multiplied by twice the world scale.
            renderPosition.Z += this.Data.Z * Prefs.world_scale * 2;

            for ( var i = 0; i < this._model.Faces.Count; i++ )
            {
                // A model named "Cube" draws only faces 2 and 3; every other model draws all of
                // its faces.
                if ( (this.Model == "Cube") && (i != 3) && (i != 2))
                    continue;

                GameModel.FaceInfo faceInfo = this._model.Faces[i];
                Sprite sprite = this._sprites[i];
                // Faces are drawn at 1.01 times the object's scale. The last flag is true only for
                // faces with Index above 0 on walls.
                renderer.Draw3DFace(sprite.Texture, sprite.Coords, renderPosition,
                    this._exactScale * new Vector3(1.01f), faceInfo.Vertices, this._sin, this._cos,
                    this.Color * alpha, this.SampleState, (faceInfo.Index > 0) && this.IsWall);
            }                                        
        }

        /// <summary>
        /// Same as DrawMobile except that every face is drawn, with no filter for the Cube model.
        /// </summary>
        private void DrawDesktop(GameRenderer renderer, float alpha)
        {
            var renderPosition = new Vector3(this.ExactPosition.X, this.ExactPosition.Y, this.ExactPosition.Z);
            renderPosition.Z += this.Data.Z * Prefs.world_scale * 2;

            for (var i = 0; i < this._model.Faces.Count; i++)
            {
                var faceInfo = this._model.Faces[i];
                var sprite = this._sprites[i];
                renderer.Draw3DFace(sprite.Texture, sprite.Coords, renderPosition,
                    this._exactScale * new Vector3(1.01f), faceInfo.Vertices, this._sin, this._cos,
                    this.Color * alpha, this.SampleState, (faceInfo.Index > 0) && this.IsWall);
            }
        }

        /// <summary>
        /// Returns one of the per-face sprites, picked at random.
        /// </summary>
        public Sprite GetRandomSprite()
        {
            return this._sprites[dRandom.Next(this._sprites.Length)];
        }

        /// <summary>
        /// Reports whether the model counts as a wall and sets Rotation for directional models.
        /// Plain cubes and pillars get π/2, East models 2π, South models 3π/2 and West models π.
        /// Podiums are walls with their rotation left as it is, and any other model is not a wall.
        /// </summary>
        public bool GetIsWall()
        {
            switch ( this.Model )
            {
                case "Cube":
                case "HalfCube":
                case "TallCube":
                case "Pillar":
                case "Colosseum":
                case "OneFiveCube":
                case "TwoFiveCube":
                case "TwoCube":
                case "TallPillar":
                    this.Rotation = 1.5707964f;
                    return true;
                case "CubeEast":
                case "TwoCubeEast":
                    this.Rotation = 6.2831855f;
                    return true;
                case "CubeSouth":
                case "TwoCubeSouth":
                    this.Rotation = 4.712389f;
                    return true;
                case "CubeWest":
                case "TwoCubeWest":
                    this.Rotation = 3.1415927f;
                    return true;
                case "Podium1":
                case "Podium2":
                case "Podium3":
                    return true;
                default:
                    return false;
            }
        }
    }
}
