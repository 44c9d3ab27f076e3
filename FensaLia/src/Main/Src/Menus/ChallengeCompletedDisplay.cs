/*
 * Shows a short banner near the top of the scene when a challenge tier is reached: the challenge
 * name above a centred row of tier shields. Shields for earlier tiers appear completed. For the
 * newly reached tier, a completed shield drops from above onto the uncompleted one, which is then
 * disposed. The whole node fades in, holds, fades out and removes itself, taking about 1.9 seconds
 * in all.
 */
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Src.Menus {
    public class ChallengeCompletedDisplay : Node {

        private float size;

        public ChallengeCompletedDisplay(float size, Scene scene, byte challenge, byte tier) {
            // tier arrives one-based; after the decrement it is the index of the newly reached
            // shield, so tier 2 marks shield 0 done and animates shield 1.
            tier--;
            this.size = size;
            position = new Vector2(scene.size.X / 2, scene.size.Y * 0.2f);

            ChallengeStruct str = DataLibrary.challenges[challenge];

            LabelNode name = new LabelNode();
            name.bold = true;
            name.outlined = true;
            name.text = str.Name;
            name.textSize = size * 0.3f;
            name.vAlign = VerticalAlignment.Top;
            addChild(name);

            float shieldSize = size * 0.5f;
            float btwn = shieldSize * 1.3f;
            // Centres the row on x = 0: with 3 tiers and shieldSize 50, btwn is 65 and the shields
            // sit at -65, 0 and 65.
            float startpos = -(btwn * (str.Tiers - 1) / 2);
            for (int i = 0; i < str.Tiers; i++) {

                GameObjectNode shield = makeShield(shieldSize, i < tier, new Vector2(startpos + (i * btwn), 
                     size * 0.75f));

                if (i == tier) {

                    // The replacement shield starts above the banner, waits 0.4 s, falls in 0.3 s,
                    // and only then removes the uncompleted shield underneath.
                    GameObjectNode fakeShield = makeShield(shieldSize, true, new Vector2(shield.position.X, -size * 2f));

                    fakeShield.run(GAction.sequence(
                        GAction.wait(0.4f),
                        GAction.moveToY(shield.position.Y, 0.3f, StepType.easeInSin),
                        GAction.run(new ActionBlock(delegate {
                            shield.dispose();
                        }))
                    ));
                }
            }

            alpha = 0;
            run(GAction.sequence(
                GAction.fadeIn(0.2f, StepType.linear),
                GAction.wait(1.5f),
                GAction.fadeOut(0.2f, StepType.linear),
                GAction.removeFromParent(true)
            ));
        }

        private GameObjectNode makeShield(float size, bool completed, Vector2 pos) {
            GameObjectNode shield = new GameObjectNode();
            shield.setup("Blank", 0);
            shield.alt = TextureLibrary.PlayerRanks;
            // Completed and uncompleted shields are different 20-pixel-high regions of the ranks
            // texture, so the scale is size / 20.
            shield.src = completed ? new Rectangle(40, 0, 20, 20) : new Rectangle(0, 0, 20, 20);
            shield.scale = new Vector2(size / shield.src.Height);
            shield.position = pos;
            addChild(shield);
            return shield;
        }
    }
}
