/*
 * Shows the shared MiniMap zoomed in on the player and draws a coloured square over it for the
 * player, for other characters and for enemies. During update, moveBlock takes the next square
 * from a pool through getBlock, which counts the squares in use with blockCount. removeExtraBlocks
 * then disposes squares left over from a frame that had more objects. blockCount is reset to 0 so
 * the next frame reuses the pool from the start. blockPairs records which object each square
 * stands for, so blockTouched can open a PlayerToolTip for another player.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Tooltips;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Textures;

namespace FensaLia.Main.Src.Menus.Tabs {
    public class MapTab : Tab {
        public override Texture2D button {
            get {
                return TextureLibrary.tab_Map;
            }
        }

        /// <summary>
        /// Number of pooled squares handed out in the current update; it is back to 0 at the end of
        /// every update.
        /// </summary>
        private int blockCount;

        /// <summary>
        /// Squares in the order they are handed out, so the first blockCount entries are the ones
        /// in use this frame.
        /// </summary>
        private ConcurrentList<SquareNode> blocks = new ConcurrentList<SquareNode>();
        private ConcurrentDictionary<SquareNode, IMapSelectable> blockPairs = new ConcurrentDictionary<SquareNode, IMapSelectable>();

        private Color c_player = Color.Yellow;
        private Color c_otherGuild = new Color(0, 255, 0);
        private Color c_otherLocked = Color.Cyan;
        private Color c_other = Color.Yellow;
        private Color c_enemy = Color.Red;

        public MapTab(Vector2 size) : base(size) {
            Node f = new Node();
            f.position = new Vector2(-size.X / 2, 0);
            addChild(f);
            addElement(f);
            f.addChild(MiniMap.shared);
            blocksTouch = true;
        }

        /// <summary>
        /// Map coordinates are world coordinates divided by 40, with y shifted by the texture
        /// height. Placing the minimap at -pos * zoom puts the player's point on the holder node's
        /// origin. For example, a player at (400, -800) with texture height 100 gives pos (10, 80),
        /// and the minimap moves to (-160, -1280).
        /// </summary>
        public override void onEnter(Callback call) {
            MiniMap.shared.updateTexture();
            base.onEnter(call);
            Player player = (scene as GameScene).map.player;
            if (player != null) {
                MiniMap.shared.zoom = 16;
                Vector2 pos = new Vector2(player.position.X / 40f, MiniMap.shared.texture.Height + player.position.Y / 40f);
                MiniMap.shared.position = -pos * MiniMap.shared.zoom;
                // Alpha goes to 0 so the fade starts from invisible; with no player, position and
                // alpha are left unchanged.
                MiniMap.shared.alpha = 0;
            }
            MiniMap.shared.run(GAction.fadeIn(0.3f, StepType.linear));
        }

        public override void onExit(Callback call) {
            base.onExit(call);
            MiniMap.shared.run(GAction.fadeOut(0.3f, StepType.linear));
        }

        public override void update() {
            base.update();
            MiniMap.shared.updateTexture();
            Player player = (scene as GameScene).map.player;
            // Returning here skips the reset, but blockCount is still 0 from the last full update,
            // and the squares stay where they were.
            if (player == null) return;
            updatePlayers(player);
            updateEnemies();
            removeExtraBlocks();
            blockCount = 0;
        }

        /// <summary>
        /// Trims the pool from the end down to the number used this frame. For example, 12 squares
        /// last frame and 9 this frame disposes the last three and drops their blockPairs entries.
        /// </summary>
        private void removeExtraBlocks() {
            while (blocks.Count > blockCount) {
                int lastId = blocks.Count - 1;
                SquareNode last = blocks.Get(lastId);
                last.dispose();
                blockPairs.TryRemove(last, out IMapSelectable pair);
                blocks.RemoveAt(lastId);
            }
        }

        /// <summary>
        /// Opens a tooltip only for a player other than the local one; enemy squares and the
        /// player's own square do nothing.
        /// </summary>
        private void blockTouched(Node node, Microsoft.Xna.Framework.Input.Touch.TouchLocation touch, bool contains) {
            SquareNode block = (SquareNode)node;
            IMapSelectable pair = blockPairs[block];
            if (pair != null && scene != null && pair.GetIsPlayer() && 
                    pair.GetId() != (scene as GameScene).map.player.gameId) {
                (scene as GameScene).showTooltip(new PlayerToolTip(pair, scene), 20);
            }
        }

        /// <summary>
        /// Reuses the square at index blockCount, or creates one when every pooled square is taken,
        /// then binds it to pair. New squares go on the MiniMap's parent so they share its
        /// coordinate space, and they are 1.6 percent of screen height.
        /// </summary>
        private SquareNode getBlock(IMapSelectable pair) {

            if (blockCount >= blocks.Count) {
                SquareNode newBlock = new SquareNode(new Vector2(MainGame.ScreenSize.Y * 0.016f));
                newBlock.touchScalar = new Vector2(5);
                newBlock.anchorPoint = new Vector2(0.5f);
                MiniMap.shared.parent.addChild(newBlock);
                blocks.Add(newBlock);
                newBlock.onTouchEnd = blockTouched;
                newBlock.touchable = pair.CanSelect();
            }
            blockCount++;
            SquareNode block = blocks.Get(blockCount - 1);
            blockPairs[block] = pair;
            return block;
        }

        private void updatePlayers(Player player) {
            moveBlock(player, c_player);
            Map map = (scene as GameScene).map;
            Character[] near = map.lastChars;
            Character[] far = map.farCharacters.Values.ToArray();
            foreach (Character chara in near) {
                // The same-guild colour needs a non-empty guild name on the player, so characters
                // without a guild are not treated as one guild. Otherwise locked characters are
                // cyan.
                moveBlock(chara, (chara.guildName == player.guildName && player.guildName != "") ? c_otherGuild :
                                 (chara.locked ? c_otherLocked : c_other));
            }
            // Far characters always get the plain colour.
            foreach (Character chara in far) {
                moveBlock(chara, c_other);
            }
        }

        private void updateEnemies() {
            foreach (Enemy enemy in (scene as GameScene).map.lastEnemies) {
                moveBlock(enemy, c_enemy, enemy: true);
            }
        }

        private void moveBlock(IMapSelectable pair, Color color, bool enemy=false) {
            SquareNode block = getBlock(pair);
            block.color = color;
            Vector2 pos = pair.GetPosition();
            // Same world-to-minimap mapping as onEnter, scaled by the current zoom and offset by
            // the minimap's position, so the local player lands on the holder origin.
            Vector2 relative = new Vector2(pos.X / 40f, MiniMap.shared.texture.Height + pos.Y / 40f) * MiniMap.shared.zoom;
            block.position = MiniMap.shared.position + relative;
        }

        public override void dispose() {
            // Detaches the shared MiniMap before base.dispose runs, so it is no longer one of this
            // tab's children; the pool list is cleared afterwards.
            MiniMap.shared.removeFromParent();
            base.dispose();
            blocks.Clear();
        }

    }
}
