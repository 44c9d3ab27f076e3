/*
 * Runs a draw benchmark as a small state machine. It fills the scene with 500 randomly placed
 * ItemNodes and averages drawTime over 600 counted frames. It then replaces them with 500 plain
 * sprites, averages again and logs both averages. drawTime and drawCount are the accumulators that
 * RunState reads and resets between phases. Each update also builds a List and a ConcurrentList of
 * 10000 zeros and sums the concurrent list's Array.
 */
using System;
using System.Collections.Generic;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.GameScenes
{
    public class BenchmarkScene : Scene
    {
        private enum BenchmarkState
        {
            Start,
            Draw1,
            Start2,
            Draw2,
            Done
        }
        /// <summary>
        /// Starts at Done, which RunState has no case for, so RunState does nothing until state is
        /// set to Start.
        /// </summary>
        private BenchmarkState state = BenchmarkState.Done;

        /// <summary>
        /// Both phases use this many nodes, and toDraw has exactly this length.
        /// </summary>
        private const int Draw_Size = 500;
        /// <summary>
        /// A draw phase ends once drawCount reaches this many samples.
        /// </summary>
        private const int Sample_Frames = 600;

        private double averageDraw1 = 0;
        private double averageDraw2 = 0;
        private double drawTime = 0;
        private int drawCount = 0;

        Node[] toDraw;

        public BenchmarkScene(Vector2 size) : base(size)
        {
            toDraw = new Node[Draw_Size];
        }

        private void setupDraw1(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                // Adds Rnd.Next(5), which is 0 to 4, to a fixed base, so each node is one of five
                // consecutive Item values. The scale makes it 100 units wide; a 50-wide source
                // gets a scale of 2.
                ItemNode n = new ItemNode((Data.Item)(0b_1110_0000_0000 + MainGame.Rnd.Next(5)), Data.SlotType.generic);
                n.scale = new Vector2(100.0f / n.src.Width);
                n.position = new Vector2(MainGame.Rnd.Next((int)size.X), MainGame.Rnd.Next((int)size.Y));
                addChild(n);
                toDraw[i] = n;
            }
        }

        private void setupDraw2(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                // Every node in this phase uses the same texture, tex(0), scaled to 100 units wide
                // the same way.
                SpriteNode n = new SpriteNode(tex(0));
                n.scale = new Vector2(100.0f / n.texture.Width);
                n.position = new Vector2(MainGame.Rnd.Next((int)size.X), MainGame.Rnd.Next((int)size.Y));
                addChild(n);
                toDraw[i] = n;
            }
        }

        /// <summary>
        /// Indices 0 to 5 map to specific textures, and any other index falls back to equipShadow.
        /// setupDraw2 uses only index 0.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D tex(int index)
        {
            switch (index)
            {
                case 0:
                    return TextureLibrary.dropShadow;
                case 1:
                    return TextureLibrary.challengeButton;
                case 2:
                    return TextureLibrary.chatButton;
                case 3:
                    return TextureLibrary.PlayerRanks;
                case 4:
                    return TextureLibrary.GuildRanks;
                case 5:
                    return TextureLibrary.Placeholders;
                default:
                    return TextureLibrary.equipShadow;
            }
        }

        /// <summary>
        /// Disposes every slot, so toDraw must be fully filled first, as setupDraw1 with Draw_Size
        /// does.
        /// </summary>
        private void removeNodes()
        {
            for (int i = 0; i < toDraw.Length; i++)
            {
                toDraw[i].dispose();
            }
        }

        private void RunState()
        {
            switch (state)
            {
                case BenchmarkState.Start:
                    setupDraw1(Draw_Size);
                    state = BenchmarkState.Draw1;
                    break;
                case BenchmarkState.Draw1:
                    if (drawCount >= Sample_Frames)
                    {
                        // The average is drawTime / drawCount, so 3000 over 600 gives 5. The
                        // accumulators are reset, and the recursive call runs Start2 at once so
                        // the nodes are swapped in this same call.
                        averageDraw1 = (drawTime / drawCount);
                        drawTime = 0;
                        drawCount = 0;
                        state = BenchmarkState.Start2;
                        RunState();
                    }
                    break;
                case BenchmarkState.Start2:
                    removeNodes();
                    setupDraw2(Draw_Size);
                    state = BenchmarkState.Draw2;
                    break;
                case BenchmarkState.Draw2:
                    if (drawCount >= Sample_Frames)
                    {
                        // After this average is taken, both are logged and state becomes Done, so
                        // no further phases run.
                        averageDraw2 = (drawTime / drawCount);
                        drawTime = 0;
                        drawCount = 0;
                        state = BenchmarkState.Done;
                        MainGame.Log($"Draw1: {averageDraw1}, Draw2: {averageDraw2}", true);
                    }
                    break;
            }
        }

        public override void update(GameTime time)
        {
            base.update(time);

            // concurrent vs list performance

            List<int> list = new List<int>();

            ConcurrentList<int> clist = new ConcurrentList<int>();

            // Both collections get 10000 zeros on every frame. The loop then reads back the first
            // 10000 entries of clist.Array, so u stays 0.
            for(int i = 0; i < 10000; i++)
            {
                list.Add(0);

                clist.Add(0);
            }

            int u = 0;
            int[] arr = clist.Array;
            for(int i = 0; i < 10000; i++)
            {
                u += arr[i];
            }
        }
    }
}
