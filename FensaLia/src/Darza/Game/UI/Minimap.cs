/*
 * Draws the minimap: a per-pixel colour buffer uploaded as a texture, with portals, the quest
 * target, characters, enemies and the player arrow drawn over it each frame. Other code writes
 * pixels through UpdatePoint and ClearPoint, which only mark the buffer as changed. LateUpdate
 * then uploads the whole buffer once, so many writes in one frame cost a single upload. Draw
 * switches renderer batches several times and places each marker at ExactPosition plus the world
 * position times _exactScale. OnTouch inverts that mapping to pick a character for the tooltip.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using JalbeVia.Data.Entities;

using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Cyvatro.Game.Objects.Map.Activatable;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Tools;
using JalbeVia.Data;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using System;
using System.Linq;

namespace FensaLia.Darza.Game.UI {
    public class Minimap : SpriteNode {
        public static Color SelfColor = Color.Blue;
        public static Color PlayerColor = Color.Yellow;
        public static Color LockedColor = new Color(116, 208, 205);
        public static Color LockedColor2 = new Color(0, 255, 255);
        public static Color GuildColor = new Color(0, 255, 0);
        public static Color NpcColor = new Color(255, 159, 231);
        public static Color EnemyColor = Color.Red;

        public int Width;
        public int Height;
        public bool MaxZoom;

        readonly Color[] _colors;

        private bool _changed;
        Vector2 pos = DarzaWindow.MinimapShaderOrigin.GetValueVector2();
        float dist = DarzaWindow.MinimapShaderDistance.GetValueSingle();

        public Minimap(int width, int height) : base(null, new Rectangle(0, 0, width, height)) {
            Width = width;
            Height = height;
            // One Color per pixel in row-major order, width times height entries; it backs the
            // texture and starts fully transparent.
            _colors = new Color[width * height];
            Color color = Color.Transparent;
            for (int i = 0; i < _colors.Length; i++) {
                _colors[i] = color;
            }

            SpriteData.Texture = new GameTexture("Minimap", -100, width, height, _colors, DarzaWindow.Graphics.GraphicsDevice);
            SampleState = SampleStates.Point;
        }

        /// <summary>
        /// Inverts the draw mapping screen = position + world * scale. Example: a touch at (120,
        /// 80), with the minimap at (100, 60) and scale 4, gives world (5, 5).
        /// </summary>
        Vector3 GetWorldPosition(Vector3 mouse, Vector3 minimapPos, Vector3 minimapScale) {
            return (mouse - minimapPos) / minimapScale;
        }

        public void OnTouch(Node node, TouchLocation t) {
            Vector2 position = t.Position;
            Vector3 mouse = new Vector3(position.X, position.Y, 0);
            // Touches outside the minimap's bounds are ignored.
            if (!Contains(FromSceneParent(mouse))) {
                return;
            }

            Vector3 v = GetWorldPosition(mouse, GetExactPosition(), GetScale());
            // Ordinary NPCs can be picked only if whitelisted or able to teleport; players always
            // qualify. The list is sorted nearest first, so the first element is the closest.
            Entity closestNPC = World.Shared.CreateSortedCharacters(new Vector2(v.X, v.Y), Scale.X).Where(
                npc => !npc.Npc || World.WhiteListed_NPCs.Contains(npc.Name) || npc.CanTeleport).FirstOrDefault();
            if (closestNPC == null) {
                World.Shared.CloseTooltip();
            } else {
                World.Shared.ShowTooltip(closestNPC, false);
            }
        }

        public void UpdatePoint(int x, int y, Color color) {
            // While DebugStuff is set, pixel writes are dropped and the texture keeps its current
            // content.
            if (DarzaWindow.DebugStuff) {
                return;
            }

            // Rows are flipped, so y = 0 writes the bottom texture row. ClearPoint below flips the
            // same way, so the same (x, y) in each method reaches the same pixel.
            if (_colors[(Height - y - 1) * Width + x] == color) {
                return;
            }
            _colors[(Height - y - 1) * Width + x] = color;
            _changed = true;
        }

        public void ClearPoint(int x, int y) {
            // Unlike UpdatePoint, this always marks the buffer as changed and ignores DebugStuff.
            _colors[(Height - y - 1) * Width + x] = Color.Transparent; 
            _changed = true;
        }

        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);
            // Uploads happen here, after the frame's updates, and only when some write since the
            // last upload has set _changed.
            if (!_changed)
                return;

            _changed = false;
            SpriteData.Texture.SetData(_colors);
        }

        public override void Draw(GameRenderer renderer, float alpha) {
            // With isMobile true, the base sprite is drawn in the current batch and the portal,
            // quest and dot sizes below are doubled.
            bool isMobile = true;
            if (isMobile)
                base.Draw(renderer, alpha);
            else {
                renderer.End();
                renderer.Begin(DarzaWindow.MinimapShader);
                base.Draw(renderer, alpha);
                renderer.End();
                renderer.Begin(null);
            }

            float alpha2 = Alpha * alpha;

            // Without a world or a player there is nothing to overlay, so only the base texture is
            // drawn.
            if (World.Shared == null || World.Shared.Player == null) {
                return;
            }


            renderer.End();
            renderer.BeginGameObjects();

            // The MiniMapScale option scales every marker. Example: a value of 1.5 makes portal
            // icons 35 * 1.5 * 2 = 105 units on mobile.
            float num = Prefs.LoadOption(Options.MiniMapScale).GetValue<float>();
            float size = 35f * num;
            if (isMobile)
                size *= 2;

            foreach (ActivatableObject activatable in World.Shared.Activatables) {
                Portal portal = activatable as Portal;
                if (portal != null) {
                    Sprite sprite = TextureManager.GetSprite(portal.Data.File, (int)portal.Data.Index);
                    Vector3 vector = ExactPosition + portal.Position * _exactScale;
                    if (InArea(vector, -size * 0.1f)) {
                        // An offset of minus half the size centres the icon on the portal's mapped
                        // position.
                        renderer.DrawGameObject(sprite.Texture, sprite.Coords, vector, new Vector2(size * 0.5f * -1f), new Vector2(size),
                            0f, 1f, Color.White * alpha2, Color.Black, false, 0.4f, -1, -1, SampleStates.Point);
                    }
                }
            }

            {
                Vector2 vector2 = new Vector2(40f * num);
                if (isMobile) {
                    vector2 *= 2;
                }
                if (World.Shared.Quest != null) {
                    GameObject quest = World.Shared.Quest;
                    Sprite sprite2 = TextureManager.GetSprite(quest.Data.File, (int)quest.Data.Index);
                    Vector2 vector3 = new Vector2(0.5f, 0.5f);
                    // For large sprites the width doubles and the X anchor halves, so the
                    // horizontal offset stays at half the normal width.
                    if (sprite2.Large) {
                        vector3 = new Vector2(0.25f, 0.5f);
                        vector2.X *= 2f;
                    }
                    Vector3 vector4 = ExactPosition + quest.Position * _exactScale;
                    if (InArea(vector4, -vector2.X * vector3.X * 0.25f)) {
                        Color darkRed;
                        // The outline pulses over a 2000-unit ClientTime cycle: 0 to 1000 blends
                        // from black to dark red, and 1000 to 2000 blends back. Example: 1500
                        // gives num2 = 500, a half blend from dark red to black.
                        int num2 = World.Shared.ClientTime % 2000;
                        if (num2 > 1000) {
                            num2 -= 1000;
                            darkRed = LerpColor(Color.DarkRed, Color.Black, (float)num2 / 1000f);
                        } else {
                            darkRed = LerpColor(Color.Black, Color.DarkRed, (float)num2 / 1000f);
                        }


                        renderer.DrawGameObject(sprite2.Texture, sprite2.Coords, vector4, vector3 * vector2 * -1f, vector2,
                            0f, 1f, quest.Color * alpha2, darkRed, false, 0.4f, -1, -1, SampleStates.Point);
                    }
                }

                renderer.EndGameObjects(GetParentsHierarchy());
                renderer.BeginMapElements();

                pos = DarzaWindow.MinimapShaderOrigin.GetValueVector2();
                dist = DarzaWindow.MinimapShaderDistance.GetValueSingle();

                // On mobile the dot size follows the parent's height, then is multiplied by the
                // MiniMapScale option. Example: a parent 500 tall gives 8 units at scale 1.
                float num3 = isMobile ? Parent.Size.Y * 0.016f : 8f;

                num3 *= num;
                Entity[] characters = World.Shared.GetCharacters();
                for (int j = 0; j < characters.Length; j++) {
                    Entity entity = characters[j];
                    Color elementColor = PlayerColor;
                    EnemyData enemyData = entity.Data as EnemyData;
                    // Non-NPC entities are always drawn; NPCs are drawn only when their EnemyData
                    // does not set NoMinimap.
                    if (!entity.Npc || !enemyData.NoMinimap) {
                        // Colour priority: NPCs are pink; for players, locked is cyan, then a
                        // shared non-empty guild name is green, otherwise yellow.
                        if (entity.Npc) {
                            elementColor = NpcColor;
                        } else {
                            Character character = entity as Character;
                            if (character != null) {
                                if (character.Locked) {
                                    elementColor = LockedColor2;
                                } else if (character.GuildName == World.Shared.Player.GuildName && !string.IsNullOrEmpty(World.Shared.Player.GuildName)) {
                                    elementColor = GuildColor;
                                }
                            }
                        }
                        // Subtracting half the dot size centres the square on the entity.
                        DrawMapElement(renderer, ExactPosition + characters[j].Position * _exactScale - new Vector3(num3 / 2f, num3 / 2f, 0f), new Vector2(num3, num3), elementColor * alpha2);

                    }
                }

                Enemy[] enemies = World.Shared.GetEnemies();
                for (int j = 0; j < enemies.Length; j++) {
                    Enemy enemy = enemies[j];
                    EnemyData enemy_data = enemy.Data as EnemyData;
                    // The quest enemy is skipped here because it was already drawn as its own icon
                    // above.
                    if (enemy != World.Shared.Quest && !enemy_data.NoMinimap) {
                        DrawMapElement(renderer, ExactPosition + enemies[j].Position * _exactScale - new Vector3(num3 / 2f, num3 / 2f, 0f), new Vector2(num3, num3), EnemyColor * alpha2);
                    }
                }

                renderer.EndMapElements();
                renderer.Begin(null);

                {
                    Vector2 vector5 = new Vector2(TextureManager.LocalSprites.Player_Arrow.Width, TextureManager.LocalSprites.Player_Arrow.Height);
                    // Dividing by 1.4 / num equals multiplying by num / 1.4, so at scale 1 the
                    // arrow is about 71% of its sprite size.
                    vector5 /= 1.4f / num;

                    Vector3 vector6 = ExactPosition + World.Shared.Player.Position * _exactScale;

                    // The arrow is anchored at 50% of its width and 20% of its height, and rotated
                    // with the world's negated sine and its cosine.
                    renderer.Draw(
                            TextureManager.LocalTextures.UI,
                            TextureManager.LocalSprites.Player_Arrow, 
                            vector6,
                            new Vector2(0.5f * vector5.X * -1f, 0.2f * vector5.Y * -1f), 
                            vector5,
                            -World.Shared.WorldSin,
                            World.Shared.WorldCos,
                            Color.White * alpha2,
                            false,
                            0.4f,
                            SampleStates.Point,
                            false);
                }
            }
        }

        bool InArea(Vector3 position, float offset = 0f) {
            return true;
        }

        void DrawMapElement(GameRenderer renderer, Vector3 position, Vector2 size, Color color) {
            renderer.DrawMapElement(position, size, color);
        }

        public Vector3 GetScale() {
            return _exactScale;
        }

        public Vector3 GetExactPosition() {
            return ExactPosition;
        }

        /// <summary>
        /// Removes the node and frees its texture, so this instance must not be drawn afterwards.
        /// </summary>
        public void Dispose() {
            RemoveFromParent();
            SpriteData.Texture.Dispose();
        }
    }

}
