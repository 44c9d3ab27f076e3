/*
 * A full-screen character picker that lays one model per character side by side in displayHolder,
 * lets the user drag that row by touching the dark fade sprite, and snaps it to the nearest entry
 * on release. resizeDisplays runs after every change in position. It works out currentSelected
 * from the row offset, scales and fades each model by its distance from centre, and refreshes the
 * name, description, difficulty, lock icon and Select visibility. Select registers the scene's
 * CHARINFO handler, sends a CreatePacket for the chosen type and removes the overlay; Cancel
 * removes and disposes it.
 */
using FensaLia.Main.Engine.Nodes;
using System;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Actions;
using FensaLia.Data;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Networking.Packets;

namespace FensaLia.Main.Src.GameScenes
{
    public class SelectCharacterDisplay : Node
    {
        public ParagraphNode description;
        public LabelNode name;

        public Node displayHolder;
        public GameObjectNode[] displays;

        public SpriteNode fade;

        public SpriteNode lockImg;

        public LabelNode select;
        public LabelNode cancel;

        public LabelNode difficultyText;
        public DifficultyNode difficulty;

        public int currentSelected;
        public float displaySpace;

        public Vector2 size;

        public static Texture2D fadeT;

        public SelectCharacterDisplay(Vector2 size)
        {
            this.size = size;

            this.layer = 9999f;
            displayHolder = new Node();
            displayHolder.position.Y += size.Y * 0.1f;
            addChild(displayHolder);

            // The cast applies to the Math.Max result before integer division, so an 800x480 size
            // gives 820 / 8 = 102 for D and 51 for R; the 8.01 scale below stretches this tile
            // over the padded overlay.
            int D = (int)Math.Max(size.X + 20, size.Y + 20) / 8;
            int R = D / 2;

            // The texture is built once and cached in a static field, so later instances reuse it
            // even if their size differs.
            if (fadeT == null)
            {
                fadeT = TextureLibrary.generate(D, D, (x, y) =>
                {
                    x = Math.Abs(x - R);
                    y = Math.Abs(y - R);

                    float mag = (float)Math.Sqrt(x * x + y * y);

                    // Each pixel is white scaled by the fourth root of its distance from centre
                    // over R, so a pixel at R/16 gets 0.5 and the centre gets 0. Tinted black
                    // below, this leaves the middle clear and darkens toward the edges.
                    return Color.White * (float)Math.Sqrt(Math.Sqrt(mag / R));
                });
            }
            fade = new SpriteNode(fadeT);
            fade.layer = -1;
            fade.alpha = 0;
            fade.run(GAction.fadeIn(0.4f, StepType.easeInSin));
            fade.scale = new Vector2(8.01f);
            fade.color = Color.Black;

            fade.touchable = true;
            // lastX is captured by the three touch handlers below, so each move is measured
            // against the previous touch position.
            float lastX = 0;
            fade.onTouchBegan = (n, t) =>
            {
                // Stops any snap animation still running, so it does not fight the drag.
                displayHolder.removeAllActions();

                lastX = t.Position.X;
            };
            fade.onTouchMoved = (n, t) =>
            {
                float dis = t.Position.X - lastX;
                // Drag distance is amplified, so a 20 pixel move shifts the row by 30.
                advanceDisplayPosition(dis * 1.5f);

                lastX = t.Position.X;
            };
            fade.onTouchEnd = (n, t, c) =>
            {
                snapDisplays();
            };


            addChild(fade);

            // Slot i holds character i in DataLibrary order, and currentSelected indexes both.
            displays = new GameObjectNode[DataLibrary.characters.Count];

            // Slot spacing is 35% of the width, for example 280 for an 800 wide overlay.
            displaySpace = size.X * 0.35f;

            for (int i = 0; i < displays.Length; i++)
            {
                CharacterStruct S = DataLibrary.characters.Get(i);

                GameObjectNode G = new GameObjectNode();
                G.setup(S.File, S.Index);

                // Base scale makes each model 35% of the overlay height; resizeDisplays recomputes
                // the same base before shrinking it.
                G.scale = new Vector2((size.Y * 0.35f) / G.src.Height);

                G.anchorPoint = new Vector2(0.5f, 1);
                G.position.X = i * displaySpace;

                displayHolder.addChild(G);
                displays[i] = G;
            }

            float textSize = size.Y * 0.09f;

            difficultyText = new LabelNode();
            difficultyText.text = "Difficulty";
            difficultyText.textSize = textSize / 2;

            difficultyText.bold = true;

            difficultyText.position.Y = size.Y * 0.32f;

            difficultyText.color = Color.Gray;

            addChild(difficultyText);

            difficulty = new DifficultyNode(textSize);
            difficulty.position.Y = difficultyText.position.Y + textSize * 0.9f;

            addChild(difficulty);

            select = new LabelNode();
            select.text = "Select";
            select.bold = true;
            select.textSize = textSize;

            select.touchable = true;
            select.position = new Vector2((size.X) / 2 - 10, (size.Y) / 2 - 5);

            select.vAlign = VerticalAlignment.Bottom;
            select.hAlign = HorizontalAlignment.Right;
            select.onTouchEnd = (n, t, c) =>
            {
                if (c)
                {
                    // Select is hidden while the centred character is locked, so a locked
                    // character cannot be created.
                    if (select.hidden)
                        return;

                    // The handler is registered before the request is sent, and scene must be a
                    // CharacterSelectionScene for the cast to yield a handler.
                    PacketHandler.AddHandler(PacketType.CHARINFO, (scene as CharacterSelectionScene).handleCharacterInfo);
                    Client.shared.Send(new CreatePacket()
                    {
                        type = DataLibrary.characters.Get(currentSelected).Type,
                    });

                    removeFromParent();
                }
            };

            addChild(select);

            cancel = new LabelNode();
            cancel.text = "Cancel";
            cancel.bold = true;
            cancel.textSize = textSize;

            cancel.position = new Vector2(((-size.X) / 2) + 10, (size.Y / 2) - 5);

            cancel.vAlign = VerticalAlignment.Bottom;
            cancel.hAlign = HorizontalAlignment.Left;
            cancel.touchable = true;
            cancel.onTouchEnd = (n, t, c) =>
            {
                if (c)
                {
                    removeFromParent();
                    dispose();
                }
            };

            addChild(cancel);

            name = new LabelNode();
            name.bold = true;
            name.textSize = textSize;
            name.position.Y -= size.Y * 0.37f;
            // currentSelected is still 0 here; resizeDisplays at the end of the constructor
            // overwrites these texts.
            name.text = DataLibrary.characters.Get(currentSelected).Id;

            addChild(name);

            description = new ParagraphNode();
            description.bold = true;
            description.paragraphWidth = size.X * 0.7f;
            description.text = DataLibrary.characters.Get(currentSelected).Description;

            description.vAlign = VerticalAlignment.Top;
            description.position.Y = size.Y * 0.12f;
            description.textSize = textSize * 0.7f;

            addChild(description);


            lockImg = new SpriteNode(TextureLibrary.lockImg);
            lockImg.scale = new Vector2(size.Y * 0.15f / lockImg.texture.Height);
            // Placed at the same point as Select, so the lock occupies that corner when Select is
            // hidden.
            lockImg.position = new Vector2((size.X) / 2 - 10, (size.Y) / 2 - 5);

            lockImg.anchorPoint = new Vector2(1, 1);
            lockImg.layer = 5;

            addChild(lockImg);

            // Brings scales, alphas and texts in line with the starting offset of 0.
            resizeDisplays();
        }

        private void advanceDisplayPosition(float amount)
        {
            displayHolder.position.X += amount;

            // Keeps the offset within [-(n-1)*displaySpace, 0]; with 4 characters and spacing 280
            // that is [-840, 0].
            if (displayHolder.position.X < -(displaySpace * (displays.Length - 1)))
            {
                displayHolder.position.X = -(displaySpace * (displays.Length - 1));
            }
            if (displayHolder.position.X > 0)
            {
                displayHolder.position.X = 0;
            }

            resizeDisplays();
        }

        private void resizeDisplays()
        {
            float ajustedPos = -displayHolder.position.X;
            // Rounds to the nearest slot: an offset of -400 gives (400+140)/280 = 1.93, so slot 1,
            // while -420 gives exactly 2. The clamp keeps the result within 0 to n-1.
            currentSelected = (int)((ajustedPos + displaySpace / 2) / displaySpace);

            for (int i = 0; i < displays.Length; i++)
            {
                GameObjectNode D = displays[i];

                float scale = (size.Y * 0.35f) / D.src.Height;
                float dis = Math.Abs(D.position.X - ajustedPos);

                // Size shrinks linearly with distance, down to 30% of the base; a model half a
                // slot away is drawn at half size.
                D.scale = new Vector2(Math.Max(scale * (1f - (dis / displaySpace)), scale * 0.3f));
                D.alpha = Math.Max(0.3f, 1f - (dis / displaySpace));
            }

            CharacterStruct S = DataLibrary.characters.Get(currentSelected);


            // Locked characters show their UnlockText instead of the description, and Select is
            // hidden for them.
            bool hasChar = Globals.characters.unlocked.Contains(S.Type);
            description.text = hasChar ? S.Description : S.UnlockText;
            name.text = S.Id;

            // sca is 1 when a slot is exactly centred (phase k+0.5 gives sine 1) and 0 halfway
            // between slots (phase k+1 gives sine -1). The texts therefore fade out and back in as
            // the selection changes.
            float sca = (float)(Math.Sin(((ajustedPos + displaySpace / 2) / displaySpace) * Math.PI * 2 - Math.PI / 2) / 2) + .5f;

            lockImg.alpha = hasChar ? 0f : sca;
            description.alpha = sca;
            name.alpha = sca;

            difficultyText.alpha = sca;
            difficulty.alpha = sca;

            difficulty.SetDifficulty(S.Difficulty);

            select.hidden = !hasChar;
        }

        private void snapDisplays()
        {
            // Target offset for the chosen slot, for example -560 for slot 2 with spacing 280.
            float dest = -currentSelected * displaySpace;
            float dur = .3f;

            float startX = displayHolder.position.X;
            float dis = dest - startX;

            displayHolder.run(new GAction(new RunAction((node, step) =>
            {
                // step over dur gives eased progress across 0.3 seconds. The callback returns true
                // once prog reaches 1 and false before that.
                float prog = GAction.processStep(step / dur, StepType.easeInSin);

                displayHolder.position.X = startX + dis * prog;

                // Refreshing during the snap keeps the scales and text fades in step with the
                // motion.
                resizeDisplays();

                if (prog >= 1)
                    return true;

                return false;
            }), null));
        }
    }
}
