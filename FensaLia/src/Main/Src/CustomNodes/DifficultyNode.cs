/*
 * Shows a difficulty level as a centred row of rank shields, with one shield per level. All of
 * them use the same crop of the player-ranks texture, chosen by the level. SetDifficulty rebuilds
 * the row only when the level changes, and disposes the previous shields first. The constructor
 * starts the row at level 1.
 */
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using FensaLia.Data;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Src.Menus.Tabs;

namespace FensaLia.Main.Src.CustomNodes
{
    public class DifficultyNode : Node
    {
        private GameObjectNode[] shields;
        private int difficulty;
        private float height;

        public DifficultyNode(float height)
        {
            this.height = height;

            // The field starts at 0, so the change check passes and the first row is built here.
            SetDifficulty(1);
        }

        public void SetDifficulty(int difficulty)
        {
            if (this.difficulty != difficulty)
            {
                this.difficulty = difficulty;

                if (shields != null)
                {
                    for (int i = 0; i < shields.Length; i++)
                    {
                        shields[i].dispose();
                    }
                }
                
                // A difficulty of 0 gives an empty array and no shields.
                shields = new GameObjectNode[difficulty];

                for (int i = 0; i < difficulty; i++)
                {
                    GameObjectNode node = new GameObjectNode();
                    node.setup("Blank", 0);
                    node.alt = TextureLibrary.PlayerRanks;
                    // Every shield uses the crop for the whole difficulty, not for its own index.
                    node.src = source(difficulty);
                    node.scale = new Vector2(height / node.src.Height);

                    // Shields are spaced at 1.4 times their width, and the row is centred on x =
                    // 0. For example, with difficulty 3 and a shield 10 wide, the spacing is 14,
                    // the span is 28 and the shields sit at -14, 0 and 14.
                    float width = node.size.X * 1.4f * (difficulty - 1);
                    node.position.X = (-width / 2) + (node.size.X * 1.4f * i);
                    addChild(node);
                    shields[i] = node;
                }
            }
        }

        private Rectangle source(int level)
        {
            // The texture is read as a strip of 20-pixel cells. For example, level 3 gives the
            // cell at x = 60.
            return new Rectangle(20 * level, 0, 20, 20);
        }
    }
}
