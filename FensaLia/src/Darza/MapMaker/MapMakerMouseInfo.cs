/*
 * Renders a mouse-following tooltip for the map maker that shows either text pushed in by the
 * palettes or the cell coordinates under the cursor, followed by what the active tool's grid holds
 * in that cell. While the tooltip is in a scene it is published through the static Shared, which
 * the selectors use to set and clear the alternate text; leaving the scene clears Shared and the
 * world reference. Each Update converts the mouse to world space, floors it to a cell, looks the
 * cell up in the scene's Objects, Tiles or Regions array, and then resizes and places the box near
 * the cursor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JalbeVia.Data;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.MapMaker;

public class MapMakerMouseInfo : SpriteNode
{
    /// <summary>
    /// Non-null only between OnAddToScene and OnRemoveFromScene, which is why callers reach it with
    /// ?.
    /// </summary>
    public static MapMakerMouseInfo Shared;
    private World _world;
    private readonly LabelNode _label;

    private string _altText;
    private MapMakerScene _mapMakerScene;

    public MapMakerMouseInfo(MapMakerScene mapMakerScene, World world) : base(TextureManager.LocalTextures.UI,
        TextureManager.LocalSprites.Square)
    {
        _mapMakerScene = mapMakerScene;
        _world = world;
        // Black multiplied by zero gives a fully transparent background, so only the label shows.
        Color = Color.Black * 0f;
        Origin = new Vector2(0, 0);
        ParentAnchor = new Vector2(0, 0);

        var layer = new GameObjectLayer();
        AddChild(layer);

        _label = new LabelNode
        {
            Font = GameFont.Jaunt32
        };
        _label.ScaleTo(24);
        _label.Position = new Vector3(2, -3, 0);
        layer.AddChild(_label);
    }

    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);
        Shared = this;
    }

    protected override void OnRemoveFromScene(Scene scene)
    {
        base.OnRemoveFromScene(scene);
        Shared = null;
        _world = null;
    }

    public void SetAltText(string text)
    {
        _altText = text;
    }

    public void ClearAltText()
    {
        _altText = null;
    }

    public override void Update(ClientTime time)
    {
        base.Update(time);

        var mouse = Scene.GetMousePosition();
        var pos = _world.ScreenToWorldPoint(new Vector3(mouse, 0f));
        // Floor rather than a cast, so a point just left of or above the origin lands in cell -1:
        // -0.3 floors to -1, whereas (int) would give 0 and wrongly show cell 0.
        var x = (int)Math.Floor(pos.X);
        var y = (int)Math.Floor(pos.Y);

        var builder = new StringBuilder();
        builder.AppendLine(_altText ?? $"({x}, {y})");

        // These returns come before the label is written, so outside the map the tooltip keeps its
        // previous text and position.
        if (x < 0 || y < 0)
            return;

        if (x >= MapMakerScene.Width || y >= MapMakerScene.Height)
            return;

        switch (_mapMakerScene.CurrentTool)
        {
            case CurrentTool.Objects:
                List<GameObject> list = _mapMakerScene.Objects[x, y];
                if (list != null)
                    foreach (var obj in list)
                        builder.AppendLine(obj.Data.Id);
                break;
            case CurrentTool.Tiles:
                var tile = _mapMakerScene.Tiles[x, y];
                // A tile value of 0 is treated as empty; only positive types are looked up by
                // name.
                if (tile > 0)
                    builder.AppendLine(GameData.Shared.Tiles[tile].Id);
                break;
            case CurrentTool.Regions:
                var region = _mapMakerScene.Regions[x, y];
                if (region != null)
                    builder.AppendLine(GameData.Shared.Regions[(RegionType)region.Type].Name);
                break;
        }

        _label.Text = builder.ToString();
        Size = _label.ScaledSize * new Vector2(1.05f, 1.2f);
        // On the left half of the screen the box anchors at its left edge and sits at mouse.X +
        // 20; on the right half Origin.X is 1, so the position becomes mouse.X + 20 - 40 = mouse.X
        // - 20 and the box extends leftward.
        Origin.X = mouse.X < Scene.Size.X / 2 ? 0 : 1;
        Position = new Vector3(mouse.X + 20 - 40 * Origin.X, mouse.Y + 5, 0);
        // Clamps X into [50, width - 50] and caps Y at height - 55, keeping the box near the
        // screen edges.
        Position.X = Math.Max(50, Math.Min(Scene.Size.X - 50, Position.X));
        Position.Y = Math.Min(Scene.Size.Y - 55, Position.Y);
    }
}
