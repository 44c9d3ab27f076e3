/*
 * Loads every cursor image once and keeps it in two static lookups keyed by CursorType. One lookup
 * holds the texture with its origin, for drawing the cursor. The other holds a hardware
 * MouseCursor built from that same texture and origin. LoadContent must run, with a
 * ContentManager, before either getter is called, because both getters index the dictionaries
 * directly. Each style has a normal entry and a hover entry, and the two use different origin
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MouseCursor = Microsoft.Xna.Framework.Input.MouseCursor;

namespace FensaLia.Graphics;

public class Cursors
{
    /// <summary>
    /// Texture and origin per cursor type, filled by LoadContent. The origin is the pixel offset
    /// from the image's top-left corner that marks the pointer's active point.
    /// </summary>
    private static readonly Dictionary<CursorType, CursorData> CursorTypes = new Dictionary<CursorType, CursorData>();
    /// <summary>
    /// Hardware cursors built from the CursorTypes entries at the end of LoadContent. After that
    /// call, both dictionaries hold the same keys.
    /// </summary>
    private static readonly Dictionary<CursorType, MouseCursor> MouseCursors = new Dictionary<CursorType, MouseCursor>();

    /// <summary>
    /// Writing through the indexer would quietly replace earlier CursorTypes entries. The later
    /// MouseCursors.Add, however, throws ArgumentException for a key that already exists, so a
    /// second call to this method fails partway through.
    /// </summary>
    public static void LoadContent(ContentManager content)
    {
        // Most plain styles put the active point near the top-left, here 4 pixels right and 4
        // down. Their hover images use a point further right, such as 15,5.
        CursorTypes[CursorType.Default_Light] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/default_light"),
            Origin = new Vector2(4f, 4f)
        };
        
        CursorTypes[CursorType.Default_Light_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/default_light_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Default_Dark] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/default_dark"),
            Origin = new Vector2(4f, 4f)
        };
        
        CursorTypes[CursorType.Default_Dark_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/default_dark_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Blaze] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/blaze"),
            Origin = new Vector2(4f, 6f)
        };

        CursorTypes[CursorType.Blaze_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/blaze_hover"),
            Origin = new Vector2(16f, 8f)
        };
        
        // A 29,29 origin places the active point 29 pixels right of and 29 pixels below the
        // image's top-left corner, away from the corner.
        CursorTypes[CursorType.Color_Blast] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/color_blast"),
            Origin = new Vector2(29, 29)
        };
        
        CursorTypes[CursorType.Color_Blast_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/color_blast_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Color_Blast_Dot] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/color_blast_dot"),
            Origin = new Vector2(29, 29)
        };
        
        CursorTypes[CursorType.Color_Blast_Dot_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/color_blast_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Colorful] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/colorful"),
            Origin = new Vector2(4f, 4f)
        };
        
        CursorTypes[CursorType.Colorful_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/colorful_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Harbinger] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/harbinger"),
            Origin = new Vector2(4f, 4f)
        };
        
        CursorTypes[CursorType.Harbinger_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/harbinger_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Neptune] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/neptune"),
            Origin = new Vector2(29f, 29f)
        };
        
        CursorTypes[CursorType.Neptune_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/neptune_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Shroomy] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/shroomy"),
            Origin = new Vector2(4f, 4f)
        };
        
        CursorTypes[CursorType.Shroomy_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/shroomy_hover"),
            Origin = new Vector2(15f, 4f)
        };
        
        CursorTypes[CursorType.Titan] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/titan"),
            Origin = new Vector2(29f, 29f)
        };
        
        CursorTypes[CursorType.Titan_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/titan_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Uranus] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/uranus"),
            Origin = new Vector2(29f, 29f)
        };
        
        CursorTypes[CursorType.Uranus_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/uranus_hover"),
            Origin = new Vector2(15f, 5f)
        };
        
        CursorTypes[CursorType.Void] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/void"),
            Origin = new Vector2(8f, 4f)
        };
        
        CursorTypes[CursorType.Void_Hover] = new CursorData
        {
            Texture = content.Load<Texture2D>("Textures/Cursors/void_hover"),
            Origin = new Vector2(16f, 8f)
        };
        
        // Walks an array copy of CursorTypes and builds one MouseCursor per entry under the same
        // key. The deconstructed value named cursorTexture is the whole CursorData, not just its
        // texture.
        foreach (var (cursorType, cursorTexture) in CursorTypes.ToArray())
        {
            // FromTexture2D takes integer hotspot coordinates, so the float origin is cast, which
            // truncates any fraction. Every origin set above is whole, so nothing is lost; for
            // example (15f, 5f) becomes hotspot 15, 5.
            var mouseCursor = MouseCursor.FromTexture2D(cursorTexture.Texture, (int)cursorTexture.Origin.X, (int)cursorTexture.Origin.Y);
            
            MouseCursors.Add(cursorType, mouseCursor);
        }
    }

    /// <summary>
    /// Returns the texture and origin used to draw this cursor type. It throws KeyNotFoundException
    /// if LoadContent has not run or the type was never assigned above.
    /// </summary>
    public static CursorData GetCursor(CursorType cursorType) => CursorTypes[cursorType];
    /// <summary>
    /// Returns the hardware cursor built from the matching CursorTypes entry. Like GetCursor, it
    /// throws KeyNotFoundException before LoadContent or for an unassigned type.
    /// </summary>
    public static MouseCursor GetMouseCursor(CursorType cursorType) => MouseCursors[cursorType];
}
