using BCrypto = Org.BouncyCastle.Crypto;
namespace FensaLia
{
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#if IOS || OSX || WINDOWS
using Microsoft.Xna.Framework.Input.Touch;
#else
#endif
using FensaLia.Data;
using FensaLia.Main;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;
using Org.BouncyCastle.Crypto;
using MonoGame.Extended.BitmapFonts;

public class MainGame
{
    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;

    public static BitmapFont Font;
    public static BitmapFont Font_clean;
    public static BitmapFont Font_bold;
    public static BitmapFont Font_bold_clean;

    int elapsedFrames = 0;
    double currentMilliSpan = 0;
    double FPS = 60;

    public static System.Random Rnd;
    public static Scene currentScene;
    public static Vector2 ScreenSize;
    public static string version = "2.6";
    public static int build = 1;

    public static GraphicsDevice graphicsDevice;
    public static string debugText = "";

    public static Effect tileBlendEffect;
    public static Effect charMaskEffect;

    public static RasterizerState rasterizerState;

    private DateTime lastPerformanceChange = DateTime.Now;
    private const double Recalc_Max = 60;
    private const double Recalc_Base = 10;
    private double recalcPeriod = Recalc_Base;
    private double timePerforming = 0;
    private double timeUnderperforming = 0;

    public static void MoveTo(Scene scene)
    {
        DispatchQueue.dispatch(
            () =>
            {
                currentScene.willMove(scene);
                scene.didMove(currentScene);
                currentScene.dispose();
                currentScene = scene;
            }
        );
    }

    public static void FadeTo(Scene scene)
    {
        DispatchQueue.dispatch(
            () =>
            {
                var block = new SquareNode(currentScene.size);
                block.position = currentScene.size * 0.5f;
                block.layer = 99999;
                block.alpha = 0;
                block.color = Color.Black;
                currentScene.addChild(block);
                block.run(
                    GAction.sequence(
                        GAction.fadeIn(0.3f, StepType.easeInSin),
                        GAction.run(
                            () =>
                            {
                                currentScene.willMove(scene);
                                scene.didMove(currentScene);
                                currentScene.dispose();
                                currentScene = scene;


                                block = new SquareNode(currentScene.size);
                                block.position = currentScene.size * 0.5f;
                                block.layer = 99999;
                                block.alpha = 1;
                                block.color = Color.Black;
                                block.hidden = true;
                                currentScene.addChild(block);
                                block.run(
                                    GAction.sequence(
                                        GAction.fadeOut(0.3f, StepType.easeOutSin)
                                    )
                                );
                            }
                        )
                    )
                );
            }
        );
        
    }

    public MainGame(Game main, bool fullscreen, int width, int height)
    {
        Main.Src.Menus.Settings.Settings.app_lauch_count++;
        graphics = new GraphicsDeviceManager(main) { PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8 };
        main.Content.RootDirectory = "Content";
        graphics.IsFullScreen = fullscreen;
        if(!fullscreen)
            ScreenSize = new Vector2(width, height);
        else if(main.Window.ClientBounds.Height > main.Window.ClientBounds.Width)
            ScreenSize = new Vector2(main.Window.ClientBounds.Height, main.Window.ClientBounds.Width);
        else
            ScreenSize = new Vector2(main.Window.ClientBounds.Width, main.Window.ClientBounds.Height);
        Log(string.Format("{0} | {1}", ScreenSize.X, ScreenSize.Y));
        graphics.PreferredBackBufferWidth = (int) ScreenSize.X;
        graphics.PreferredBackBufferHeight = (int) ScreenSize.Y;
        graphics.SupportedOrientations = Microsoft.Xna.Framework.DisplayOrientation.LandscapeLeft | Microsoft.Xna.Framework.DisplayOrientation.LandscapeRight;
        graphics.ApplyChanges();
        GameSettings.Load(FileVersions.SettingsPath);
        VersionControl.Load();

        PacketHandler.AddHandler(PacketType.CHARINFO, (Packet packet) =>
            {
                Globals.characters = (packet as CharacterInfoPacket);
                return false;
            });
    }

    public static void Message(MessageInfo info)
    {
        Linker.post(Notifications.Message_Show, info);
    }

    public void LoadContent(Game main)
    {
        Rnd = new System.Random();

        graphicsDevice = main.GraphicsDevice;

        TextureLibrary.Content = main.Content;
        TextureLibrary.Generate(ScreenSize);

        PacketHandler.AddHandler(PacketType.UPDATEASSETS, handleUpdateAssets);

        spriteBatch = new SpriteBatch(graphicsDevice);
        
        Font = main.Content.Load<BitmapFont>("BMFont");
        Font_clean = main.Content.Load<BitmapFont>("BMFont-clean");
        
        Font_bold = main.Content.Load<BitmapFont>("BMFont-bold");
        Font_bold_clean = main.Content.Load<BitmapFont>("BMFont-bold-clean");

        tileBlendEffect = main.Content.Load<Effect>("TileBlend");
        tileBlendEffect.Parameters["mask"].SetValue(TextureLibrary.tileMask);

        charMaskEffect = main.Content.Load<Effect>("CharacterMask");
        rasterizerState = new RasterizerState();
        rasterizerState.MultiSampleAntiAlias = false;

        currentScene = new LoadingScene(ScreenSize);
    }

    #region Util
    public static BitmapFont font(bool outline, bool bold)
    {
        if(bold)
        {
            if(outline)
                return Font_bold;
            else
                return Font_bold_clean;
        }
        else
        {
            if(outline)
                return Font;
            else
                return Font_clean;
        }
    }
    #endregion
    public bool handleUpdateAssets(Packet packet)
    {
        UpdateAssetsPacket pack = (packet) as UpdateAssetsPacket;

        if(pack.Status == UpdateStatus.Update)
        {

            int i = pack.UpdatedImages.Length;
            Log(i.ToString());
            foreach(UpdatedXML a in pack.UpdatedXmls)
            {
                VersionControl.infoFile.updateXml(a);
            }
            foreach(UpdatedImage img in pack.UpdatedImages)
            {
                VersionControl.infoFile.updateImg(img);
            }
        }
        VersionControl.infoFile.flush();


        if(Linker.IOS)
        {
            new System.Threading.Thread(() =>
            {
                LoadGameData();
            }).Start();
        }
        else
        {
            DispatchQueue.dispatch( () =>
            {
                LoadGameData();
            });
        }

        return false;
    }

    public static void Log(string text, bool send = true)
    {
        debugText = text;
    }
    public static void LoadGameData()
    {
        Log("Loading Game Data");
        DataLibrary.Setup();
        Log("Loading Textures");
        TextureLibrary.Setup();

        foreach(var info in DataLibrary.assets.Values)
        {
            TextureLibrary.GameObjects.addSheet(info.Name, info.Width, info.Height, info.Combine, info.Page);
        }
        TextureLibrary.GameObjects.rasterize();
        TextureLibrary.textile_10 = VersionControl.LoadImage("Textiles_10x10.png");
        charMaskEffect.Parameters["textile"].SetValue(TextureLibrary.textile_10);
        charMaskEffect.Parameters["textileSize"].SetValue(1 / 64f);

        TextureLibrary.masks = VersionControl.LoadImage("Masks.png");
        charMaskEffect.Parameters["mask"].SetValue(TextureLibrary.masks);
    }

    public void Update(GameTime time)
    {
        DispatchQueue.runMainQueue();
        if(currentScene != null)
            currentScene.update(time);
    }

    public void Draw(GameTime time)
    {

        graphics.GraphicsDevice.Clear(Color.Black);

        spriteBatch.Begin(
            SpriteSortMode.Deferred, 
            BlendState.AlphaBlend, 
            SamplerState.PointClamp,
            null,
            rasterizerState,
            null
            );

        if(currentScene != null)
            currentScene.draw(spriteBatch, Vector2.Zero, 0, Vector2.One, 1.0f);

        elapsedFrames++;
        double elapsedDuration = time.ElapsedGameTime.TotalMilliseconds;
        currentMilliSpan += elapsedDuration;
        FPS = FPS + ((1.0 / time.ElapsedGameTime.TotalSeconds) - FPS) * 0.1;

        if(FPS < 45)
        {
            timePerforming = 0;
            timeUnderperforming += (1000 / elapsedDuration);
            if(timeUnderperforming > 1 && lastPerformanceChange.AddSeconds(recalcPeriod) < DateTime.Now)
            {
                Main.Src.Menus.Settings.Settings.PerformanceMode = true;
                if(lastPerformanceChange.AddSeconds(recalcPeriod*2) > DateTime.Now)
                {
                    recalcPeriod *= 2;
                    if(recalcPeriod > Recalc_Max)
                        recalcPeriod = Recalc_Max;
                }
                else
                {
                    recalcPeriod = Recalc_Base;
                }
                lastPerformanceChange = DateTime.Now;
            }
        }
        else
        {
            timeUnderperforming = 0;
            timePerforming += (1000 / elapsedDuration);
            if(timePerforming > 1 && lastPerformanceChange.AddSeconds(recalcPeriod) < DateTime.Now)
            {  
                Main.Src.Menus.Settings.Settings.PerformanceMode = false;
                if(lastPerformanceChange.AddSeconds(recalcPeriod*2) > DateTime.Now)
                {
                    recalcPeriod *= 2;
                    if(recalcPeriod > Recalc_Max)
                        recalcPeriod = Recalc_Max;
                }
                else
                {
                    recalcPeriod = Recalc_Base;
                }
                lastPerformanceChange = DateTime.Now;
            }
        }

        if(elapsedFrames == 30)
        {
            elapsedFrames = 0;
            currentMilliSpan = 0;
        }
        spriteBatch.End();

        
    }

    public void OnExit()
    {
        GameSettings.Flush();
    }
    
}

}
