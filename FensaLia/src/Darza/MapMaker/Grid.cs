/*
 * Draws a square lattice of 100 vertical and 100 horizontal hairline sprites, one world unit
 * apart, and on every position update shifts itself opposite its parent's offset, snapped to whole
 * units, so the lines stay under the view without drifting off integer coordinates.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

namespace FensaLia.Darza.MapMaker;

public class Grid : Node
{
    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);

        // Offsets run from -50 to 49 because size / 2 is integer 50: i = 0 gives -50 and i = 99
        // gives 49.
        var size = 100;
        for (var i = 0; i < size; i++)
        {
            var tile = TextureManager.LocalSprites.CreateSquare();
            tile.SampleState = SampleStates.Point;
            tile.Size = new Vector2(0.05f, 100);
            tile.Position = new Vector3(i - size / 2, 0, 0);

            AddChild(tile);
        }

        for (var i = 0; i < size; i++)
        {
            var tile = TextureManager.LocalSprites.CreateSquare();
            tile.SampleState = SampleStates.Point;
            tile.Size = new Vector2(100, 0.05f);
            tile.Position = new Vector3(0, i - size / 2, 0);

            AddChild(tile);
        }
    }

    public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
    {
        // Cancels the parent's offset and then truncates X and Y toward zero, so the lines keep
        // landing on whole units; a parent at (12.7, -3.4) yields (-12, 3).
        Position = Parent.Position * -1;
        Position = new Vector3((int)Position.X, (int)Position.Y, Position.Z);
        base.SetPosition(position, rotation, rotateSin, rotateCos, scale);
    }
}
