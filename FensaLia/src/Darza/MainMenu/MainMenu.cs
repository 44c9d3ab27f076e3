/*
 * Builds the title screen as a menu sprite whose buttons are stacked by vertical ParentAnchor. Its
 * whole Scale follows the scene height, so an 800-pixel-high scene gives scale 1. Which buttons
 * are added depends on Api.OfflineMode, and the map editor button lives on the scene rather than
 * inside the menu. Each MainMenuButton swaps between a normal and a hover texture, and when a
 * touch ends it runs the Action its Set*Clicked method last stored.
 */
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace FensaLia.Darza.MainMenu
{
    public class MainMenu : SpriteNode
    {
        public MainMenuButton PlayButton;
        public MainMenuButton ServersButton;
        public MainMenuButton MapEditorButton;
        public MainMenuButton DiscordButton;
        public MainMenuButton SettingsButton;
        public MainMenuButton ExitButton;

        public MainMenu(int width, int height, Vector2 sceneSize) : base((GameTexture)null, new Rectangle(0, 0, 0, 0))
        {
            SpriteData.Texture = TextureManager.MainMenuTextures.MainMenu;
            SampleState = SampleStates.Point;

            Size = new Vector2(width, height);

            var separator = new SpriteNode(TextureManager.MainMenuTextures.Separator);
            separator.ParentAnchor = new Vector2(0.5f, 0.65f);
            separator.SampleState = SampleStates.Point;
            // These anchors are only starting values: the online branch below moves several of
            // them, and Play, Servers and the separator are added only when online.
            PlayButton = new MainMenuButton(MainMenuButtons.Play);
            PlayButton.ParentAnchor = new Vector2(0.5f, 0.8f);
            ServersButton = new MainMenuButton(MainMenuButtons.Servers);
            ServersButton.ParentAnchor = new Vector2(0.5f, 0.55f);
            DiscordButton = new MainMenuButton(MainMenuButtons.Discord);
            DiscordButton.ParentAnchor = new Vector2(0.5f, 0.4f);
            SettingsButton = new MainMenuButton(MainMenuButtons.Settings);
            SettingsButton.ParentAnchor = new Vector2(0.5f, 0.25f);
            ExitButton = new MainMenuButton(MainMenuButtons.Exit);
            ExitButton.ParentAnchor = new Vector2(0.5f, 0.1f);
            MapEditorButton = new MainMenuButton(MainMenuButtons.MapEditor);
            // Half scale, and never a child of the menu; OnAddToScene places it on the scene
            // instead.
            MapEditorButton.Scale = new Vector3(0.5f);

            // Online, the play and servers entries sit above the separator, so every entry shifts
            // down by 0.1 of the height; offline, those three nodes are never added.
            if (!Api.OfflineMode)
            {
                PlayButton.Scale = new Vector3(1f);
                AddChild(PlayButton);
                AddChild(ServersButton);
                AddChild(separator);

                PlayButton.ParentAnchor = new Vector2(0.5f, 0.7f);
                separator.ParentAnchor = new Vector2(0.5f, 0.55f);
                ServersButton.ParentAnchor = new Vector2(0.5f, 0.45f);
                DiscordButton.ParentAnchor = new Vector2(0.5f, 0.3f);
                SettingsButton.ParentAnchor = new Vector2(0.5f, 0.15f);
            }
            else
            {
                DiscordButton.ParentAnchor = new Vector2(0.5f, 0.4f);
                SettingsButton.ParentAnchor = new Vector2(0.5f, 0.25f);
            }


            AddChild(DiscordButton);
            AddChild(SettingsButton);
            AddChild(ExitButton);
            // Exit is added to the menu but starts hidden, and the map editor button is hidden the
            // same way before it ever reaches the scene.
            ExitButton.Hidden = true;
            MapEditorButton.Hidden = true;

            // A 1600-high scene gives scale 2 and a 400-high one gives 0.5; SceneResized repeats
            // this rule when the window changes.
            Scale = new Vector3(sceneSize.Y / 800f);
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            // Anchored to the scene at 0.01, 0.99 with origin 0,1, so its place depends on the
            // scene size rather than on the menu's Scale.
            MapEditorButton.Origin = new Vector2(0, 1);
            MapEditorButton.ParentAnchor = new Vector2(0.01f, 0.99f);
            scene.AddChild(MapEditorButton);
            AddDrawOnly(MapEditorButton);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            // Same rule as the constructor, using the new height so the menu keeps its size
            // relative to the window.
            Scale = new Vector3(height / 800f);
        }

        public void SetPlayClicked(Action action)
        {
            // Replaces any earlier callback, so each button holds one Action.
            PlayButton.ButtonClicked = action;
        }

        public void SetServersClicked(Action action)
        {
            ServersButton.ButtonClicked = action;
        }

        public void SetMapEditorClicked(Action action)
        {
            MapEditorButton.ButtonClicked = action;
        }

        public void SetDiscordClicked(Action action)
        {
            DiscordButton.ButtonClicked = action;
        }

        public void SetSettingsClicked(Action action)
        {
            SettingsButton.ButtonClicked = action;
        }

        public void SetExitClicked(Action action)
        {
            ExitButton.ButtonClicked = action;
        }
    }

    public class MainMenuButton : SpriteNode
    {
        public Action ButtonClicked;

        private readonly SpriteNode _texture;
        private readonly SpriteNode _hoveredTexture;

        /// <summary>
        /// Only the six handled values get textures; any other value leaves _texture null, and the
        /// SpriteData read after the switch throws.
        /// </summary>
        public MainMenuButton(MainMenuButtons button) : base((GameTexture)null, new Rectangle(0, 0, 0, 0))
        {
            switch (button)
            {
                case MainMenuButtons.Play:
                    _texture = new SpriteNode(TextureManager.MainMenuTextures.PlayButton);
                    _hoveredTexture = new SpriteNode(TextureManager.MainMenuTextures.PlayButtonHover);
                    break;
                case MainMenuButtons.Servers:
                    _texture = new SpriteNode(TextureManager.MainMenuTextures.ServersButton);
                    _hoveredTexture = new SpriteNode(TextureManager.MainMenuTextures.ServersButtonHover);
                    break;
                case MainMenuButtons.MapEditor:
                    _texture = new SpriteNode(TextureManager.MainMenuTextures.MapEditorButton);
                    _hoveredTexture = new SpriteNode(TextureManager.MainMenuTextures.MapEditorButtonHover);
                    break;
                case MainMenuButtons.Exit:
                    _texture = new SpriteNode(TextureManager.MainMenuTextures.ExitButton);
                    _hoveredTexture = new SpriteNode(TextureManager.MainMenuTextures.ExitButtonHover);
                    break;
                case MainMenuButtons.Discord:
                    _texture = new SpriteNode(TextureManager.MainMenuTextures.DiscordButton);
                    _hoveredTexture = new SpriteNode(TextureManager.MainMenuTextures.DiscordButtonHover);
                    break;
                case MainMenuButtons.Settings:
                    _texture = new SpriteNode(TextureManager.MainMenuTextures.SettingsButton);
                    _hoveredTexture = new SpriteNode(TextureManager.MainMenuTextures.SettingsButtonHover);
                    break;
            }
            // The button shows the normal sprite and takes its Size from that sprite's source
            // rectangle.
            this.SpriteData = _texture.SpriteData;
            this.Size = new Vector2(SpriteData.Coords.Width, SpriteData.Coords.Height);
            Touchable = true;
            // The touch-end callback drops its arguments and goes straight to OnClick.
            OnTouchEnd = (Node node, TouchLocation location, bool contains) => OnClick();
            UseHoverCursor = true;
        }

        public override void MouseEntered()
        {
            SetHighlighted(true);
        }

        public override void MouseExited()
        {
            SetHighlighted(false);
        }

        private void OnClick()
        {
            // Does nothing until one of the MainMenu Set*Clicked methods has stored an Action.
            ButtonClicked?.Invoke();
        }

        private void SetHighlighted(bool highlighted)
        {
            // Only Texture changes; the source rectangle and Size stay those of the normal sprite,
            // so the hover art is read from the same coordinates.
            var newTexture = highlighted ? _hoveredTexture.SpriteData.Texture : _texture.SpriteData.Texture;
            SpriteData.Texture = newTexture;
        }
    }
}
