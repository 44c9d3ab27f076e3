/*
 * Builds a full-screen challenges list: dimmed background, title, close label, and a scroll area
 * holding one ChallengeDisplay per challenge unlocked at the player's challenge level. Positions
 * are offsets from the node's own origin, with negative values reaching up and left, so the menu
 * lays out around its centre. Each display is filled from Globals.challengeData and stacked under
 * the previous one, and their heights add up to the scroll's content size. While scrolling,
 * displays fade as they move up through a band near the top.
 */
using System;
using System.Collections.Generic;
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus {
    public class ChallengesMenu : Node {
        private ScrollNode scroll;
        private List<ChallengeDisplay> displays;

        public ChallengesMenu(Engine.Scenes.Scene scene, Player player) {
            SquareNode bg = new SquareNode(scene.size * 1.1f);
            bg.touchable = true;
            bg.color = Color.Black;
            bg.alpha = 0.7f;
            bg.layer = -5;
            addChild(bg);

            LabelNode title = new LabelNode();
            title.bold = true;
            title.textSize = scene.size.Y * 0.14f;
            title.hAlign = HorizontalAlignment.Left;
            title.text = "Challenges";
            title.position = new Vector2(-scene.size.X * 0.4f, -scene.size.Y * 0.38f);
            addChild(title);

            LabelNode close = new LabelNode();
            close.bold = true;
            close.textSize = scene.size.Y * 0.1f;
            close.position = new Vector2(scene.size.X * 0.4f, title.position.Y);
            close.hAlign = HorizontalAlignment.Right;
            close.touchable = true;
            close.text = "Close";
            close.onTouchEnd = delegate (Node n, TouchLocation t, bool c) {
                if (c) {
                    dispose();
                }
            };
            addChild(close);

            scroll = new ScrollNode(new Vector2(scene.size.X, scene.size.Y * 0.8f));
            scroll.position = new Vector2(-scene.size.X / 2f, -scene.size.Y * 0.3f);
            addChild(scroll);

            // Only the first list, the challenges of groups whose MinLevel the player has reached,
            // is displayed.
            Tuple<List<ChallengeStruct>, List<ChallengeStruct>> challenges = challengesForLevel(player.challengeLevel);
            List<ChallengeStruct> display = challenges.Item1;
            List<ChallengeStruct> pending = challenges.Item2;

            Vector2 cSize = new Vector2(scene.size.X * 0.8f, scene.size.Y * 0.2f);
            displays = new List<ChallengeDisplay>();

            float height = 0;
            for (int i = 0; i < display.Count; i++) {
                ChallengeStruct challenge = display[i];
                ChallengeDisplay d = new ChallengeDisplay(challenge, cSize);

                // Stacks each display under the previous one using that display's size after its
                // own setData, since setData can make a display taller.
                d.position = new Vector2(0, displays.Count == 0 ? 0 : displays[displays.Count - 1].position.Y + displays[displays.Count - 1].size.Y);
                if (Globals.challengeData.ContainsKey(challenge.Id)) {
                    d.setData(Globals.challengeData[challenge.Id]);
                }
                else {
                    // A challenge with no saved data is shown at tier 0 with value 0, which shows
                    // its tier-0 description.
                    d.setData(new ChallengeData() {
                        Tier = 0,
                        Id = 0,
                        Value = 0
                    });
                }
                scroll.addChild(d);

                displays.Add(d);
                // Summed after setData so the scroll's content size includes any growth.
                height += d.size.Y;
            }
            scroll.contentSize = height;
            scroll.onScroll = onScroll;
        }

        public void onScroll(ScrollNode node, float amount) {
            float top = scene.size.Y * 0.1f;
            float bottom = scene.size.Y * 0.2f;

            foreach (ChallengeDisplay cd in displays) {

                // The fade band runs from 10% to 20% of scene height: diff = clamp(bottom − y, 0,
                // top). With a height of 1000, a display whose origin is at y 150 gets diff 50 and
                // alpha 0.5; at 200 or below it is opaque, and at 100 or above it is transparent.
                float diff = Math.Max(0, Math.Min(top, bottom - (cd.toScene(Vector2.Zero).Y)));
                cd.alpha = 1f - (diff / top);
            }
        }

        public Tuple<List<ChallengeStruct>, List<ChallengeStruct>> challengesForLevel(int level) {
            List<ChallengeStruct> pending = new List<ChallengeStruct>();
            List<ChallengeStruct> display = new List<ChallengeStruct>();
            // Groups are split by MinLevel alone: reached groups go to the first list and the rest
            // to the second.
            foreach (ChallengeGroup group in DataLibrary.challengeGroups.Array) {
                if (level >= group.MinLevel) {
                    display.AddRange(group.Challenges.Values);
                }
                else {
                    pending.AddRange(group.Challenges.Values);
                }
            }
            return new Tuple<List<ChallengeStruct>, List<ChallengeStruct>>(display, pending);
        }
    }
}
