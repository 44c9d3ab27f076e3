/*
 * Keeps one shared minimap per game scene: a texture with one pixel per map tile that starts fully
 * transparent and is painted tile by tile. Pixel writes go into an array and reach the GPU only
 * when updateTexture runs. One finger drags the map and two fingers pinch-zoom it, with each touch
 * position recorded by id; every touch closes the scene's tooltip.
 */
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Main.Src.Menus {
    public class MiniMap : SpriteNode {
        private static MiniMap _shared;
        public static MiniMap shared { get { return _shared; } }

        public static void CreateMap(GameScene scene) {
            if (_shared != null) { _shared.dispose(); }
            _shared = new MiniMap(scene);
        }

        private Color[] data;
        private bool changed;
        private int width;
        private int height;
        public float zoom {
            get { return scale.X; }
            set { scale = new Vector2(value); }
        }

        /// <summary>
        /// Starting scale; replaced by the current zoom whenever a second finger lands, so each
        /// pinch scales from the zoom in effect at that moment.
        /// </summary>
        private float startZoom = 16;
        private float startDistance;
        private Dictionary<int, Vector2> locations = new Dictionary<int, Vector2>();

        public MiniMap(GameScene scene): base(null) {
            this.width = scene.map.tiles.width;
            this.height = scene.map.tiles.height;
            texture = makeTexture(scene.map);

            scaleRect = new Rectangle(0, 0, texture.Width, texture.Height);

            anchorPoint = new Vector2(0);

            touchable = true;
        }

        /// <summary>
        /// Callers reach this only once touchCount exceeds one; it measures between the first two
        /// recorded positions.
        /// </summary>
        private float getTouchDistance() {
            var pos = locations.Values.ToArray();

            return Vector2.Distance(pos[0], pos[1]);
        }

        public override void touchBegan(TouchLocation touch) {
            base.touchBegan(touch);
            locations[touch.Id] = touch.Position;
            if (touchCount > 1) {
                startZoom = zoom;
                startDistance = getTouchDistance();
            }
            closeTooltip();
        }

        private void closeTooltip() {
            if (this.scene != null) { (this.scene as GameScene).closeTooltip(); }
        }

        public override void touchMoved(TouchLocation touch) {
            base.touchMoved(touch);
            if (touchCount < 2) {
                // One finger: shift by this touch's movement since its last recorded position,
                // then store the new position as the next baseline.
                position += touch.Position - locations[touch.Id];
                locations[touch.Id] = touch.Position;
            } else {
                locations[touch.Id] = touch.Position;
                
                var distance = getTouchDistance();

                // oAP is the fraction of the map lying left of and above the node's origin;
                // shifting by the size growth times that fraction keeps the same map point there.
                // Example: size 100 and position -50 give 0.5; doubling zoom makes size 200, so
                // position becomes -50 - 100*0.5 = -100, again 0.5 of 200.
                var oSize = size;
                var oAP = new Vector2(
                    (-position.X / oSize.X),
                    (-position.Y / oSize.Y)
                );

                zoom = startZoom * (distance / startDistance);

                position -= (size - oSize) * oAP;
            }
            closeTooltip();
        }

        public override void touchEnded(TouchLocation touch, bool contains) {
            base.touchEnded(touch, contains);
            locations.Remove(touch.Id);
        }

        private Texture2D makeTexture(Map map) {
            Texture2D ret = new Texture2D(MainGame.graphicsDevice, width, height);

            data = new Color[width * height];
            for (int i = 0; i < data.Length; i++) {
                data[i] = new Color(0, 0, 0) * 0f;
            }
            ret.SetData(data);
            return ret;
        }

        public void update(TileData tile, TileNode node) {
            // Tile y runs opposite to texture rows, so it is flipped: with height 100, tile y 0
            // lands in row 99.
            int y = height - tile.y - 1;
            data[(y * width) + tile.x] = node.tileColor;
            // Only marks the buffer dirty, so many tile updates share one upload.
            changed = true;
        }

        public void updateTexture() {
            if (changed) {
                texture.SetData(data);
                changed = false;
            }
        }

        public override bool contains(Vector2 point) {
            return true;
        }

        public override void dispose() {
            // The texture is created by this node, so it is freed here before base cleanup.
            texture.Dispose();
            base.dispose();
        }
    }
}
