/*
 * Builds the main menu after login, with the player's display object and a row of touch labels
 * that open the character selection, account, server, heroes and graveyard scenes. Everything is
 * laid out as fractions of the scene size, so it scales with the screen. The constructor also
 * reads global login data and launch-count settings, which decide whether an account reminder mark
 * appears. It flushes settings and may post a purchase check before the scene is shown.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Textures;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;
using Settings = FensaLia.Main.Src.Menus.Settings;

using FensaLia.Data;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Networking;

namespace FensaLia.Main.Src.GameScenes
{
    /// <summary>
    /// Menu background scaled to 1.5 screen heights, drawn behind everything at layer -9999, with a
    /// black 60% overlay that covers the whole scaled texture.
    /// </summary>
    public class BackgroundSprite : SpriteNode
    {
        /// <summary>
        /// Dark overlay child that sits over the background so the menu labels stand out; it is
        /// sized once in the constructor.
        /// </summary>
        public SquareNode backDim;

        public BackgroundSprite(Scene sc) : base(TextureLibrary.texture("MenuBack"))
        {
            // Uniform scale chosen so the texture's height becomes 1.5 scene heights; e.g. a
            // 720-high scene and a 1080-high texture give a scale of 1.0.
            scale = new Vector2(sc.size.Y * 1.5f / texture.Height);
            anchorPoint = Vector2.Zero;
            layer = -9999f;

            // Built from the texture size times the scale computed above, so it matches the drawn
            // sprite; with a zero anchor on both, their corners line up at the origin.
            backDim = new SquareNode(new Vector2(texture.Width * scale.X, texture.Height * scale.Y));
            backDim.anchorPoint = Vector2.Zero;
            backDim.color = Microsoft.Xna.Framework.Color.Black;
            backDim.alpha = 0.6f;

            addChild(backDim);
        }
    }

    public class MainMenuScene : Scene
	{
        /// <summary>
        /// Launch-count threshold for the account reminder below.
        /// </summary>
        const int Account_Notif_Lauch_Count = 3;

        public MainMenuScene(Vector2 size) : base(size) 
        {
            // Needs Globals.h_resp, which LoadingScene sets before moving here, so this scene
            // cannot open before login finishes.
            ObjStruct display_obj = DataLibrary.objects[Globals.h_resp.display];
            // The display id from the login response picks an entry in the object table, and its
            // file and index set up the drawn sprite.
            GameObjectNode obj = new GameObjectNode();
            obj.setup(display_obj.File, display_obj.Index);
            // The sprite is scaled to 60% of the scene height and placed 15% above center; e.g. a
            // 1280x720 scene gives a height of 432 at (640, 252).
            obj.scale = new Vector2(size.Y * 0.6f / obj.src.Height);
            obj.position = size * 0.5f;
            obj.position.Y -= size.Y * 0.15f;
            addChild(obj);

            LabelNode play = new LabelNode();
            play.text = "Play";
            play.bold = true;
            play.outlined = false;
            play.textSize = size.Y * 0.08f;
            play.position = size * 0.5f;
            // Every label in the bottom row uses Y = 0.8 of the scene height, which is 576 for a
            // 720-high scene.
            play.position.Y += size.Y * 0.3f;
            // The Play label pulses between its base scale and 1.5 times it, one second each way,
            // forever.
            play.run(GAction.repeatForever(GAction.sequence(
                GAction.scaleTo(play.scale.X * 1.5f, 1, StepType.easeInOutSin),
                GAction.scaleTo(play.scale.X, 1, StepType.easeInOutSin)
            )));
            play.touchColor = Microsoft.Xna.Framework.Color.Gray;
            // The scene change runs only when the callback's third argument is true.
            play.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c)
                {
                    // The scene switch is queued rather than run inside the touch callback.
                    DispatchQueue.dispatch(() => {
                        // The next scene is created only when the queued action runs, and it gets
                        // this scene's size.
                        MainGame.FadeTo(new CharacterSelectionScene(size));
                    });
                }
            };
            play.touchable = true;
            addChild(play);

            LabelNode accountBtn = new LabelNode();
            accountBtn.text = "Account";
            accountBtn.bold = true;
            accountBtn.outlined = false;
            accountBtn.textSize = size.Y * 0.07f;
            accountBtn.position = size * 0.5f;
            accountBtn.position.Y += size.Y * 0.3f;
            // Row X positions as fractions of width: Account 0.18, Servers 0.34, Play 0.5, Heroes
            // 0.66, Graveyard 0.86.
            accountBtn.position.X -= size.X * 0.32f;
            accountBtn.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c)
                    MainGame.FadeTo(new AccountScene(Globals.linkedEmail, size));
            };
            accountBtn.touchable = true;
            addChild(accountBtn);

            // The account reminder appears only from the third launch on and only while no email
            // is linked.
            if (Settings.Settings.app_lauch_count >= Account_Notif_Lauch_Count && string.IsNullOrWhiteSpace(Globals.linkedEmail))
            {
                // This square only supplies a position for the "!" label and is never added to the
                // scene.
                SquareNode red = new SquareNode(new Vector2(accountBtn.textSize * 0.7f, accountBtn.textSize * 1.1f));
                // Places the mark to the left of the Account label, 0.65 of the label's width from
                // its position, on the same row.
                red.position = new Vector2(accountBtn.position.X - accountBtn.size.X * 0.65f, accountBtn.position.Y);

                LabelNode n = new LabelNode();
                n.bold = true;
                n.outlined = true;
                n.color = Microsoft.Xna.Framework.Color.Red;
                n.text = "!";
                // The mark is drawn 1.2 times the Account text size, in red with an outline, so it
                // stands out from the plain labels.
                n.textSize = accountBtn.textSize * 1.2f;
                n.position = red.position;
                addChild(n);
            }

            // Persists settings changed while the menu was built.
            GameSettings.Flush();

            LabelNode serverBtn = new LabelNode();
            serverBtn.text = "Servers";
            serverBtn.bold = true;
            serverBtn.outlined = false;
            serverBtn.textSize = size.Y * 0.07f;
            serverBtn.position = size * 0.5f;
            serverBtn.position.Y += size.Y * 0.3f;
            serverBtn.position.X -= size.X * 0.16f;
            serverBtn.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c)
                    MainGame.FadeTo(new ServerScene(size));
            };
            serverBtn.touchable = true;
            addChild(serverBtn);

            LabelNode heroesBtn = new LabelNode();
            heroesBtn.text = "Heroes";
            heroesBtn.bold = true;
            heroesBtn.outlined = false;
            heroesBtn.textSize = size.Y * 0.07f;
            heroesBtn.position = size * 0.5f;
            heroesBtn.position.Y += size.Y * 0.3f;
            heroesBtn.position.X += size.X * 0.16f;
            heroesBtn.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c)
                    MainGame.FadeTo(new HeroesScene(size));
            };
            heroesBtn.touchable = true;
            addChild(heroesBtn);

            LabelNode graveyardBtn = new LabelNode();
            graveyardBtn.text = "Graveyard";
            graveyardBtn.bold = true;
            graveyardBtn.outlined = false;
            graveyardBtn.textSize = size.Y * 0.07f;
            graveyardBtn.position = size * 0.5f;
            graveyardBtn.position.Y += size.Y * 0.3f;
            graveyardBtn.position.X += size.X * 0.36f;
            graveyardBtn.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c)
                    MainGame.FadeTo(new GraveyardScene(size));
            };
            graveyardBtn.touchable = true;
            addChild(graveyardBtn);

            // The background is created with this scene, so its scale uses this scene's size; it
            // is added after the labels.
            BackgroundSprite backSprite = new BackgroundSprite(this);
            addChild(backSprite);


            // A purchase recorded in settings is checked again on every visit to the menu.
            if (GameSettings.getBool("did_purchase", false))
            {
                // Runs only when the did_purchase setting is true; it defaults to false when the
                // setting is missing.
                Linker.post("verify_purchase", true);
            }
        }
	}
}
