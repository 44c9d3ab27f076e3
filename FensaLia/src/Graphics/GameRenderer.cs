/*
 * Batches quads into static CPU vertex arrays and submits each batch to the GPU as one indexed
 * draw call through the XNA framework. A caller opens a batch kind with a Begin method, which sets
 * the shader and the static RenderState. It adds quads with the matching Draw method and closes
 * the batch with the matching End method, which uploads, draws, updates statistics and resets the
 * counters. All batch kinds share one quad index buffer and the same vertex and index counters, so
 * only one batch may be open at a time. Static helpers convert rectangles to texture coordinates,
 * blit render targets and save PNG captures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalbeVia.Geometry;
using FensaLia.Data;
using FensaLia.Graphics.Data;
using FensaLia.Graphics.Vertices;
using FensaLia.Graphics.Vertices.Aoes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics
{
    /// <summary>
    /// The static helpers reach the instance through DarzaWindow.Renderer. The CPU vertex arrays
    /// and the SpriteBatch are static fields that the constructor assigns, so constructing a second
    /// instance replaces the arrays that every instance writes to.
    /// </summary>
    public class GameRenderer
    {
        /// <summary>
        /// Each quad uses six indices, two triangles that share the first and third corners. Every
        /// Draw method adds exactly this many to _indexCount for each quad it appends.
        /// </summary>
        public const int Indices_Per_Sprite = 6;
        /// <summary>
        /// ConvertCoords adds this inset in pixels to the rectangle's left and top. It also shrinks
        /// width and height by 0.03, twice this value, so the same inset is kept on the right and
        /// bottom edges.
        /// </summary>
        private const float Coords_Offset = 0.015f;
        private const bool DISABLE_DRAW = false;
        /// <summary>
        /// Chooses between the reduced GameObjectLowVertexData path and the full
        /// GameObjectVertexData path, and lowers several capacities. The constructor allocates only
        /// the array for the mode in effect at that moment, while DrawGameObject, Draw3DFace and
        /// EndGameObjects read the flag on every call. It therefore has to be set before
        /// construction and left unchanged afterwards.
        /// </summary>
        public static bool Fast_Graphics = false;

        /// <summary>
        /// When true, EndGameObjects adds 2 to its pass index to move to the grayscale passes.
        /// </summary>
        public static bool GrayScale;

        /// <summary>
        /// Records which batch kind the last Begin method opened. PauseRendering and
        /// ResumeRendering take a saved copy of it to close and later reopen the same kind.
        /// </summary>
        public static RenderState RenderState = RenderState.Basic;
        /// <summary>
        /// The basic batch holds 2000 vertices (500 quads) and the cropped batch 1000 vertices (250
        /// quads) before a flush is forced.
        /// </summary>
        private static readonly int Max_Basic_Vertices = 2000;
        private static readonly int Max_Basic_Cropped_Vertices = 1000;
        /// <summary>
        /// Static initializers run in textual order when the type is first used, and Fast_Graphics
        /// is still false then. This is therefore always 20000 / 4 = 5000 quads, and Indices_Size
        /// is 30000, whatever Fast_Graphics becomes later. The largest index written is 4 * 5000 -
        /// 1 = 19999, which fits in 16 bits.
        /// </summary>
        private static readonly int Max_Sprites = Max_GameObject_Vertices / 4;
        private static readonly int Indices_Size = Max_Sprites * 6;
        /// <summary>
        /// The constructor applies this rasterizer state to the device. With CullClockwiseFace, the
        /// winding of each quad's triangles decides whether it is drawn. The corner order the Draw
        /// methods emit must therefore stay in step with the index pattern built in the
        /// constructor.
        /// </summary>
        public static readonly RasterizerState State = new RasterizerState { CullMode = CullMode.CullClockwiseFace, MultiSampleAntiAlias = false };

        /// <summary>
        /// The light batch holds 1024 quads, so LightVertices has 4096 entries; 1024 * 6 = 6144
        /// indices stays below Indices_Size.
        /// </summary>
        private static int Max_Lights = 1024;
        /// <summary>
        /// The batches hold 128 circle quads and 64 rectangle quads. DrawAoeCircle and
        /// DrawAoeRectangle drop any further shapes silently instead of flushing.
        /// </summary>
        private static int Max_Circle_Aoes = 128;
        private static int Max_Rectangle_Aoes = 64;

        /// <summary>
        /// The constructor reads this when it sizes the game-object arrays and buffers, and
        /// ShouldFlushGameObjects reads it on every call. With Fast_Graphics on, the batch flushes
        /// after 5000 vertices (1250 quads) instead of 20000 (5000 quads).
        /// </summary>
        private static int Max_GameObject_Vertices
        {
            get
            {
                if (!Fast_Graphics)
                {
                    return 20000;
                }

                return 5000;
            }
        }

        /// <summary>
        /// Capacity of the map element batch: 10000 vertices, or 2000 with Fast_Graphics.
        /// </summary>
        private static int Max_MapElement_Vertices
        {
            get
            {
                if (!Fast_Graphics)
                {
                    return 10000;
                }

                return 2000;
            }
        }

        /// <summary>
        /// Sizes both PaletteVertices and GenericVertices and their buffers, at 10000 or 2000
        /// vertices.
        /// </summary>
        private static int Max_PaletteVertices
        {
            get
            {
                if (!Fast_Graphics)
                {
                    return 10000;
                }

                return 2000;
            }
        }

        /// <summary>
        /// The tile and tile blend arrays share this size; 4500 vertices is 1125 tiles per draw
        /// call.
        /// </summary>
        private static int Max_Tile_Vertices
        {
            get
            {
                return 4500;
            }
        }

        private readonly GraphicsDevice _graphics;
        /// <summary>
        /// Every batch kind reuses this one index buffer. That works because each batch stores quad
        /// k at vertices 4k to 4k+3, starting again from vertex 0 after every flush.
        /// </summary>
        private readonly IndexBuffer _ibo;
        /// <summary>
        /// GPU vertex buffers, one per vertex layout, each sized to match its CPU array. The End
        /// methods upload only the first _vertexCount entries of the matching array.
        /// </summary>
        private readonly VertexBuffer _vbo;
        private readonly VertexBuffer _vboCropped;
        private readonly VertexBuffer _vboGameObjects;
        private readonly VertexBuffer _vboGameObjectsLow;
        private readonly VertexBuffer _vboMapElements;
        private readonly VertexBuffer _vboTileBlends;
        private readonly VertexBuffer _vboTiles;
        private readonly VertexBuffer _vboLights;
        private readonly VertexBuffer _vboPostProcessing;
        private readonly VertexBuffer _vboPallete;
        private readonly VertexBuffer _vboGeneric;
        private readonly VertexBuffer _vboCircles;
        private readonly VertexBuffer _vboRectangles;

        /// <summary>
        /// CPU staging arrays, filled by the Draw methods at index _vertexCount. Each End method
        /// copies the filled prefix into the matching vertex buffer.
        /// </summary>
        private static BasicVertexData[] BasicVertices;
        private static BasicCroppedVertexData[] BasicCroppedVertices;

        private static GameObjectVertexData[] GameObjectVertices;
        private static GameObjectLowVertexData[] FastGameObjectVertices;
        private static TileVertexData[] TileVertices;
        private static TileBlendVertexData[] TileBlendVertices;
        private static MapElementVertexData[] MapElementVertices;
        private static PaletteVertexData[] PaletteVertices;
        private static GenericVertexData[] GenericVertices;
        private static LightVertexData[] LightVertices;
        private static VertexPositionColorTexture[] Vertices;
        private static CircleVertexData[] CircleVertices;
        private static RectangleVertexData[] RectangleVertices;

        /// <summary>
        /// Holds lights built by QueueLight, each as four finished vertices. DrawLight copies one
        /// of them into the light batch, and ClearLights empties the queue.
        /// </summary>
        public readonly Queue<Light> Lights = new Queue<Light>();

        /// <summary>
        /// The End methods apply this shader. The Begin methods set it but do not flush, so the
        /// previous batch must be ended before another Begin is called.
        /// </summary>
        private Effect _currentEffect;
        /// <summary>
        /// The texture bound when a textured batch is flushed. The ShouldFlush variants change it
        /// only after ending the pending batch, so that batch still draws with the texture its
        /// quads were built for.
        /// </summary>
        private GameTexture _currentTexture;
        /// <summary>
        /// -1 means no texture has been seen yet. The ShouldFlush variants skip their debug label
        /// in that case because _currentTexture is still null.
        /// </summary>
        private int _currentTextureId = -1;
        /// <summary>
        /// Index counter of the open batch, shared with _vertexCount by every batch kind. Each quad
        /// adds 6 here and 4 vertices, and every End method resets both counters to zero after
        /// drawing.
        /// </summary>
        private int _indexCount;

        /// <summary>
        /// Per-frame statistics that every End method adds to and FirstBegin resets.
        /// </summary>
        public int DrawCalls;
        public int TotalVertices;
        public int Triangles;
        private int _vertexCount;
        /// <summary>
        /// Static, so each new GameRenderer replaces it. The static blit helpers use it, which
        /// requires a renderer to have been constructed first.
        /// </summary>
        private static SpriteBatch _spriteBatch;

        #region Vertex Struct Variables

        /// <summary>
        /// Scratch vertex structs reused across calls. Each Draw method overwrites only some of
        /// their fields, so any field a method does not set keeps the value from the last call that
        /// did.
        /// </summary>
        private BasicVertexData BV;
        private BasicCroppedVertexData BCV;
        private PaletteVertexData PV;
        /// <summary>
        /// Per-texture cache of converted rectangles, keyed by the Texture2D instance and then by
        /// the exact Rectangle.
        /// </summary>
        private static readonly Dictionary<Texture2D, Dictionary<Rectangle, Vector4>> CoordsCache = new Dictionary<Texture2D, Dictionary<Rectangle, Vector4>>();
        /// <summary>
        /// Scratch array holding the four per-corner U coordinates for DrawGameObject, swapped when
        /// flipX is set.
        /// </summary>
        private static readonly float[] xCoords = new float[4];
        private GameObjectLowVertexData GOLV;
        private GameObjectVertexData GOV;
        private TileBlendVertexData TBV;
        private LightVertexData LV;
        private CircleVertexData CV;
        private RectangleVertexData RV;

        private VertexPositionColorTexture VPCT;
        #endregion

        /// <summary>
        /// Allocates every CPU array and GPU buffer once at its maximum size, builds the shared
        /// quad index buffer and sets the device's rasterizer and blend states.
        /// </summary>
        public GameRenderer(GraphicsDevice graphics)
        {
            _graphics = graphics;

            _spriteBatch = new SpriteBatch(_graphics);
           
            // Only one game-object array is allocated, chosen by Fast_Graphics at this moment,
            // while both game-object buffers are created below.
            if (Fast_Graphics)
            {
                FastGameObjectVertices = new GameObjectLowVertexData[Max_GameObject_Vertices];
            }
            else
            {
                GameObjectVertices = new GameObjectVertexData[Max_GameObject_Vertices];
            }

            BasicVertices = new BasicVertexData[Max_Basic_Vertices];
            BasicCroppedVertices = new BasicCroppedVertexData[Max_Basic_Cropped_Vertices];
            TileVertices = new TileVertexData[Max_Tile_Vertices];
            TileBlendVertices = new TileBlendVertexData[Max_Tile_Vertices];
            MapElementVertices = new MapElementVertexData[Max_MapElement_Vertices];
            PaletteVertices = new PaletteVertexData[Max_PaletteVertices];
            GenericVertices = new GenericVertexData[Max_PaletteVertices];

            // The light and area arrays hold four vertices per shape. The 1000 post-processing
            // vertices leave room for 250 quads, though each PostProcess call flushes after one.
            LightVertices = new LightVertexData[Max_Lights * 4];
            Vertices = new VertexPositionColorTexture[1000];
            CircleVertices = new CircleVertexData[Max_Circle_Aoes * 4];
            RectangleVertices = new RectangleVertexData[Max_Rectangle_Aoes * 4];

            // 30000 indices, enough for 5000 quads.
            var indices = new ushort[Indices_Size];

            _vbo = new VertexBuffer(graphics, typeof(BasicVertexData), Max_Basic_Vertices, BufferUsage.WriteOnly);
            _vboCropped = new VertexBuffer(graphics, typeof(BasicCroppedVertexData), Max_Basic_Cropped_Vertices, BufferUsage.WriteOnly);
            _vboLights = new VertexBuffer(graphics, typeof(LightVertexData), Max_Lights * 4, BufferUsage.WriteOnly);
            _vboPostProcessing = new VertexBuffer(graphics, typeof(VertexPositionColorTexture), 1000, BufferUsage.WriteOnly);
            _vboGameObjects = new VertexBuffer(graphics, typeof(GameObjectVertexData), Max_GameObject_Vertices, BufferUsage.WriteOnly);
            _vboGameObjectsLow = new VertexBuffer(graphics, typeof(GameObjectLowVertexData), Max_GameObject_Vertices, BufferUsage.WriteOnly);
            _vboTiles = new VertexBuffer(graphics, typeof(TileVertexData), Max_Tile_Vertices, BufferUsage.WriteOnly);
            _vboTileBlends = new VertexBuffer(graphics, typeof(TileBlendVertexData), Max_Tile_Vertices, BufferUsage.WriteOnly);
            _vboMapElements = new VertexBuffer(graphics, typeof(MapElementVertexData), Max_MapElement_Vertices, BufferUsage.WriteOnly);
            _vboPallete = new VertexBuffer(graphics, typeof(PaletteVertexData), Max_PaletteVertices, BufferUsage.WriteOnly);
            _vboGeneric = new VertexBuffer(graphics, typeof(GenericVertexData), Max_PaletteVertices, BufferUsage.WriteOnly);
            _vboCircles = new VertexBuffer(graphics, typeof(CircleVertexData), Max_Circle_Aoes * 4, BufferUsage.WriteOnly);
            _vboRectangles = new VertexBuffer(graphics, typeof(RectangleVertexData), Max_Rectangle_Aoes * 4, BufferUsage.WriteOnly);

            _graphics.RasterizerState = State;
            // Fills the quad pattern. For quad k with base x = 4k the indices are x, x+1, x+2 and
            // x, x+2, x+3, giving triangles top-left, top-right, bottom-right and top-left,
            // bottom-right, bottom-left. For k = 2 they are 8, 9, 10, 8, 10, 11. The last base is
            // 4 * 4999 = 19996, so the ushort never wraps.
            ushort x = 0;
            for (var i = 0; i < Indices_Size; i += Indices_Per_Sprite)
            {
                indices[i] = x;
                indices[i + 1] = (ushort)(x + 1);
                indices[i + 2] = (ushort)(x + 2);
                indices[i + 3] = x;
                indices[i + 4] = (ushort)(x + 2);
                indices[i + 5] = (ushort)(x + 3);
                x += 4;
            }

            // Alpha blending is the device default set here; the SpriteBatch helpers pass their
            // own blend state on each call.
            _graphics.BlendState = BlendState.AlphaBlend;

            DarzaWindow.Graphics.ApplyChanges();

            // The index data is written once here and never read back, which is what the WriteOnly
            // usage expects.
            _ibo = new IndexBuffer(_graphics, IndexElementSize.SixteenBits, Indices_Size, BufferUsage.WriteOnly);
            _ibo.SetData(indices);
        }
        /// <summary>
        /// Starts a frame: clears the draw-call, triangle and vertex statistics, then opens a basic
        /// batch.
        /// </summary>
        public void FirstBegin(Effect effect)
        {
            DrawCalls = 0;
            Triangles = 0;
            TotalVertices = 0;
            Begin(effect);
        }

        /// <summary>
        /// Opens a basic batch, and a null effect falls back to DarzaWindow.BasicShader. Like every
        /// Begin method, it neither flushes nor resets the counters.
        /// </summary>
        public void Begin(Effect effect = null)
        {
            _currentEffect = effect ?? DarzaWindow.BasicShader;
            RenderState = RenderState.Basic;
        }

        /// <summary>
        /// Each Begin method below pairs one DarzaWindow shader with one RenderState. The batch it
        /// opens is drawn by the End method of the same kind.
        /// </summary>
        public void BeginCropped()
        {
            _currentEffect = DarzaWindow.BasicCroppedShader;
            RenderState = RenderState.BasicCropped;
        }

        public void BeginGameObjects()
        {
            _currentEffect = DarzaWindow.GameObjectShader;
            RenderState = RenderState.GameObject;
        }

        public void BeginMapElements()
        {
            _currentEffect = DarzaWindow.MapElementShader;
            RenderState = RenderState.MapElement;
        }

        public void BeginTiles()
        {
            _currentEffect = DarzaWindow.TileShader;
            RenderState = RenderState.Tile;
        }

        public void BeginTileBlend()
        {
            _currentEffect = DarzaWindow.TileBlendShader;
            RenderState = RenderState.TileBlend;
        }

        public void BeginLights()
        {
            _currentEffect = DarzaWindow.LightsShader;
            RenderState = RenderState.Lights;
        }

        public void BeginAoeCircles()
        {
            _currentEffect = DarzaWindow.AoeCircleShader;
            RenderState = RenderState.AoeCircle;
        }

        public void BeginAoeRectangles()
        {
            _currentEffect = DarzaWindow.AoeRectangleShader;
            RenderState = RenderState.AoeRectangle;
        }

        public void BeginPalette()
        {
            _currentEffect = DarzaWindow.PaletteShader;
            RenderState = RenderState.Palette;
        }

        /// <summary>
        /// Uses the caller's shader; EndGeneric draws this batch.
        /// </summary>
        public void BeginGeneric(Effect shader)
        {
            _currentEffect = shader;
            RenderState = RenderState.Generic;
        }

        /// <summary>
        /// Sets only the state. Post-processing passes its effect straight to EndPostProcess, so
        /// _currentEffect stays as it was.
        /// </summary>
        public void BeginPostProcessing()
        {
            RenderState = RenderState.PostProcessing;
        }

        /// <summary>
        /// Runs before a basic quad is added. A texture change ends the pending batch with the old
        /// texture and records the new one; otherwise the batch is ended when it cannot take
        /// another quad. Example: at 1996 vertices, 1996 + 4 = 2000 is not above 2000, so the quad
        /// fits; at 2000 the batch is drawn first.
        /// </summary>
        private void ShouldFlush(GameTexture texture)
        {
            if (_currentTextureId != texture.Id)
            {
                // Logged only after the first texture, because _currentTexture is null until then.
                if (_currentTextureId != -1)
                {
                    var extra = $"<c#FF00FF> - Different Texture Id<c/> <c#00aaFF>{_currentTexture.Name} ({_currentTexture.Id}) -> {texture.Name} ({texture.Id})<c/>";
                    DarzaWindow.DebugInfo.AddDrawCallEnd(string.IsNullOrEmpty(extra) ? "Not Marked" : extra);
                }

                // End runs before _currentTexture is replaced, so the queued quads draw with the
                // texture they were built against.
                End();
                _currentTexture = texture;
                _currentTextureId = texture.Id;
                // Returning here skips the capacity test, because End has just emptied the batch.
                // End returns early only when the batch already held no indices.
                return;
            }

            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Basic_Vertices)
            {
                End();
                return;
            }
        }

        /// <summary>
        /// Makes the same decision as ShouldFlush for the palette batch and ends it with
        /// EndPallete. The vertex limit it tests is Max_Basic_Cropped_Vertices, 1000.
        /// </summary>
        private void ShouldFlushPallete(GameTexture texture)
        {
            if (_currentTextureId != texture.Id)
            {
                if (_currentTextureId != -1)
                {
                    var extra = $"<c#FF00FF> - Different Texture Id<c/> <c#00aaFF>{_currentTexture.Name} ({_currentTexture.Id}) -> {texture.Name} ({texture.Id})<c/>";
                    DarzaWindow.DebugInfo.AddDrawCallEnd(string.IsNullOrEmpty(extra) ? "Not Marked" : extra);
                }

                EndPallete();
                _currentTexture = texture;
                _currentTextureId = texture.Id;
                return;
            }

            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Basic_Cropped_Vertices)
            {
                EndPallete();
                return;
            }
        }

        /// <summary>
        /// Makes the same decision as ShouldFlush for the generic batch and ends it with
        /// EndGeneric.
        /// </summary>
        private void ShouldFlushGeneric(GameTexture texture)
        {
            if (_currentTextureId != texture.Id)
            {
                if (_currentTextureId != -1)
                {
                    var extra = $"<c#FF00FF> - Different Texture Id<c/> <c#00aaFF>{_currentTexture.Name} ({_currentTexture.Id}) -> {texture.Name} ({texture.Id})<c/>";
                    DarzaWindow.DebugInfo.AddDrawCallEnd(string.IsNullOrEmpty(extra) ? "Not Marked" : extra);
                }

                EndGeneric();
                _currentTexture = texture;
                _currentTextureId = texture.Id;
                return;
            }

            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Basic_Cropped_Vertices)
            {
                EndGeneric();
                return;
            }
        }
        /// <summary>
        /// Makes the same decision for the cropped batch. Its array holds 1000 vertices, so the
        /// batch flushes after 250 quads.
        /// </summary>
        private void ShouldFlushCropped(GameTexture texture)
        {
            if (_currentTextureId != texture.Id)
            {
                if (_currentTextureId != -1)
                {
                    var extra = $"<c#FF00FF> - Different Texture Id<c/> <c#00aaFF>{_currentTexture.Name} ({_currentTexture.Id}) -> {texture.Name} ({texture.Id})<c/>";
                    DarzaWindow.DebugInfo.AddDrawCallEnd(string.IsNullOrEmpty(extra) ? "Not Marked" : extra);
                }

                EndCropped();
                _currentTexture = texture;
                _currentTextureId = texture.Id;
                return;
            }

            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Basic_Cropped_Vertices)
            {
                EndCropped();
                return;
            }
        }


        /// <summary>
        /// Game-object variant: the label passed to EndGameObjects names the reason for the flush
        /// on the debug overlay. It ends the batch on a texture change only when a previous texture
        /// exists. It tests indices and vertices separately so that each limit gets its own label.
        /// </summary>
        private void ShouldFlushGameObjects(GameTexture texture)
        {
            if (_currentTextureId != texture.Id)
            {
                if (_currentTextureId != -1)
                {
                    EndGameObjects($"<c#00FFFF>- Different Texture Id<c/> <c#00aaFF>{_currentTexture.Name} ({_currentTexture.Id}) -> {texture.Name} ({texture.Id})<c/>");
                }
                
                _currentTexture = texture;
                _currentTextureId = texture.Id;
                return;
            }

            if (_indexCount >= Indices_Size)
            {
                EndGameObjects("<c#FF0000>- Game Objects: Too many indices<c/>");
                return;
            }

            // Max_GameObject_Vertices is 20000, or 5000 with Fast_Graphics, matching whichever
            // array the constructor allocated.
            if (_vertexCount + 4 > Max_GameObject_Vertices)
            {
                EndGameObjects("<c#FF0000>- Game Objects: Too many vertices<c/>");
                return;
            }
        }

        /// <summary>
        /// Map elements carry no texture, so only capacity triggers a flush: 10000 vertices, or
        /// 2000 with Fast_Graphics.
        /// </summary>
        private void ShouldFlushMapElements()
        {
            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_MapElement_Vertices)
            {
                EndMapElements();
                return;
            }
        }

        /// <summary>
        /// Appends one rotated, textured quad to the basic batch. Each corner is position plus a
        /// local point rotated by (cos, sin): x' = x cos - y sin, y' = x sin + y cos. The local
        /// points are origin, origin plus (size.X, 0), origin plus size, and origin plus (0,
        /// size.Y); position.Z / 2 is then added to y.
        /// </summary>
        public void Draw(GameTexture texture, Rectangle coords, Vector3 position, Vector2 origin, Vector2 size,
            float sin, float cos, Color color, bool flipX, float bottomDarkening, SampleStates sampleState, bool mask = false)
        {
            ShouldFlush(texture);

            // Darkening scales the color channels and then restores alpha, because multiplying an
            // XNA Color by a float also scales alpha. Example: (200, 100, 50, 255) with
            // bottomDarkening 0.4 becomes (120, 60, 30, 255). Only the first two corners get this
            // color; the other two keep the original.
            var alpha = color;
            if (bottomDarkening > 0)
            {
                alpha *= (1f - bottomDarkening);
                alpha.A = color.A;
            }
            
            // The rotated offsets are computed once and shared by the four corners. Example:
            // position (100, 50, 10), origin (-8, -8), size (16, 16), sin 0 and cos 1 give corners
            // (92, 47), (108, 47), (108, 63) and (92, 63); the +5 is Z / 2.
            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            // Normalized source rectangle as (u, v, width, height). The corners labeled top take v
            // + height and those labeled bottom take v, so the image is flipped vertically
            // relative to local y.
            var newCoords = ConvertCoords(texture.Point, coords);

            //Top left
            BV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            BV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            BV.Color = alpha;
            BV.Coords.X = newCoords.X;
            BV.Coords.Y = newCoords.Y + newCoords.W;
            // The post-increment writes at the current count and then advances it. The capacity
            // check in ShouldFlush leaves four free slots.
            BasicVertices[_vertexCount++] = BV;

            //Top right
            BV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            BV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            BV.Color = alpha;
            BV.Coords.X = newCoords.X + newCoords.Z;
            BV.Coords.Y = newCoords.Y + newCoords.W;
            BasicVertices[_vertexCount++] = BV;

            //Bottom right
            BV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            BV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            BV.Color = color;
            BV.Coords.X = newCoords.X + newCoords.Z;
            BV.Coords.Y = newCoords.Y;
            BasicVertices[_vertexCount++] = BV;

            //Bottom left
            BV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            BV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            BV.Color = color;
            BV.Coords.X = newCoords.X;
            BV.Coords.Y = newCoords.Y;
            BasicVertices[_vertexCount++] = BV;

            // Adding six indices for every four vertices keeps _indexCount at 1.5 times
            // _vertexCount, which the shared index pattern relies on.
            _indexCount += 6;
        }

        /// <summary>
        /// Uses the same corner math as Draw, for the cropped batch. Every corner also carries the
        /// crop data and the normalized source rectangle, so both reach the shader with each
        /// vertex.
        /// </summary>
        public void DrawCropped(SpriteData spriteData, Vector3 position, Vector2 origin, Vector2 size,
            float sin, float cos, Color color, bool flipX, float bottomDarkening, SampleStates sample)
        {
            var texture = spriteData.Texture;
            var coords = spriteData.Coords;
            var cropData = spriteData.CropData;

            ShouldFlushCropped(texture);

            var alpha = color;
            if (bottomDarkening > 0)
            {
                alpha *= (1f - bottomDarkening);
                alpha.A = color.A;
            }

            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            var newCoords = ConvertCoords(texture.Point, coords);

            // Packs the crop as (direction as a float, 1 - percent); a Percent of 0.25 gives 0.75
            // in Y.
            var newCropData = new Vector2((float)cropData.Direction, 1 - cropData.Percent);

            BCV.CropData.X = newCropData.X;
            BCV.CropData.Y = newCropData.Y;

            // The full source rectangle goes on every corner, unlike Coords, which differs per
            // corner.
            BCV.NormalizedPos.X = newCoords.X;
            BCV.NormalizedPos.Y = newCoords.Y;
            BCV.NormalizedSize.X = newCoords.Z;
            BCV.NormalizedSize.Y = newCoords.W;

            //Top left
            BCV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            BCV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            BCV.Color = alpha;
            BCV.Coords.X = newCoords.X;
            BCV.Coords.Y = newCoords.Y + newCoords.W;

            BasicCroppedVertices[_vertexCount++] = BCV;

            //Top right
            BCV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            BCV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            BCV.Color = alpha;
            BCV.Coords.X = newCoords.X + newCoords.Z;
            BCV.Coords.Y = newCoords.Y + newCoords.W;
            BasicCroppedVertices[_vertexCount++] = BCV;

            //Bottom right
            BCV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            BCV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            BCV.Color = color;
            BCV.Coords.X = newCoords.X + newCoords.Z;
            BCV.Coords.Y = newCoords.Y;
            BasicCroppedVertices[_vertexCount++] = BCV;

            //Bottom left
            BCV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            BCV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            BCV.Color = color;
            BCV.Coords.X = newCoords.X;
            BCV.Coords.Y = newCoords.Y;
            BasicCroppedVertices[_vertexCount++] = BCV;

            _indexCount += 6;
        }

        /// <summary>
        /// Uses the same corner math as Draw for the palette batch but writes no color. The
        /// caller's data vector is copied onto all four corners.
        /// </summary>
        public void DrawPallete(GameTexture texture, Rectangle coords, Vector3 position, Vector2 origin, Vector2 size,
            float sin, float cos, Vector2 data)
        {
            ShouldFlushPallete(texture);

            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            var newCoords = ConvertCoords(texture.Point, coords);
            PV.Data = data;

            //Top left
            PV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            PV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            PV.Coords.X = newCoords.X;
            PV.Coords.Y = newCoords.Y + newCoords.W;

            PaletteVertices[_vertexCount++] = PV;

            //Top right
            PV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            PV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            PV.Coords.X = newCoords.X + newCoords.Z;
            PV.Coords.Y = newCoords.Y + newCoords.W;
            PaletteVertices[_vertexCount++] = PV;

            //Bottom right
            PV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            PV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            PV.Coords.X = newCoords.X + newCoords.Z;
            PV.Coords.Y = newCoords.Y;
            PaletteVertices[_vertexCount++] = PV;

            //Bottom left
            PV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            PV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            PV.Coords.X = newCoords.X;
            PV.Coords.Y = newCoords.Y;
            PaletteVertices[_vertexCount++] = PV;

            _indexCount += 6;
        }

        /// <summary>
        /// Appends one game-object quad to FastGameObjectVertices or GameObjectVertices, according
        /// to Fast_Graphics. Each vertex carries position, texture coordinates, color, masks, an
        /// anchor point and the ratio of source pixels to drawn size. The full path also carries
        /// the glow color and the normalized source rectangle.
        /// </summary>
        public void DrawGameObject(GameTexture texture, Rectangle coords, Vector3 position, Vector2 origin, Vector2 size,
            float sin, float cos, Color color, Color glowColor, bool flipX = false, float bottomDarkening = 0f, int mask1 = -1, int mask2 = -1,
            SampleStates sampleState = SampleStates.Linear, float rectCrop = 0, Vector2? o = null, bool alphaOutline = false, bool colorOverride = false, bool renderGlow = true)
        {
            // The flush check runs before the transparency test, so a skipped quad can still end
            // the previous batch when its texture differs.
            ShouldFlushGameObjects(texture);

            // A fully transparent color is skipped unless its blue channel is exactly 12. A
            // skipped quad adds no vertices or indices.
            if (color.A == 0 && color.B != 12)
            {
                return;
            }
            
            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            // Uses the conversion without the inset, so these coordinates sit exactly on the pixel
            // edges of the source rectangle.
            var newCoords = ConvertGameObjectCoords(texture.Point, coords);
            // rectCrop removes that fraction of the source height. With rectCrop 0.25 and a
            // 32-pixel-high rectangle, coords.Height becomes 32 - 8 = 24 and W shrinks to three
            // quarters. Only the sampled region shrinks; the quad keeps its size, and the reduced
            // height also feeds the scale below.
            if (Math.Abs(rectCrop) > float.Epsilon)
            {
                newCoords.W -= newCoords.W * rectCrop;
                coords.Height -= (int)(coords.Height * rectCrop);
            }

            // Corners 0 and 3 are the left ones and 1 and 2 the right ones. flipX swaps their U
            // values, which mirrors the image without moving the quad.
            if (!flipX)
            {
                xCoords[0] = newCoords.X;
                xCoords[1] = newCoords.X +  newCoords.Z;
                xCoords[2] = newCoords.X +  newCoords.Z;
                xCoords[3] = newCoords.X;
            }
            else
            {
                xCoords[0] = newCoords.X +  newCoords.Z;
                xCoords[1] = newCoords.X;
                xCoords[2] = newCoords.X;
                xCoords[3] = newCoords.X +  newCoords.Z;
            }

            // Scale becomes source pixels per drawn unit. Size (64, 64) over a 32 x 24 rectangle
            // gives (2, 2.667), which inverts to (0.5, 0.375). A zero size or rectangle dimension
            // yields an infinite or zero component rather than an exception, since this is float
            // math.
            var scale = size / new Vector2(coords.Width, coords.Height);
            scale.X = 1f / scale.X;
            scale.Y = 1f / scale.Y;

            // The anchor is the position with origin.Y added to Y. With o set and no flip, X moves
            // left by twice o.X; with o set and a flip, it moves left by o.X once.
            var originalPosition = new Vector3(position.X, position.Y + origin.Y, position.Z);
            if (o != null && !flipX)
            {
                originalPosition.X -= o.Value.X * 2;
            }
            else if (o != null)
            {
                originalPosition.X -= flipX ? o.Value.X : origin.X;
            }

            // Fast path: the reduced vertex has no glow color or normalized rectangle, so
            // renderGlow has no effect here.
            if (Fast_Graphics)
            {
                // Vertex.Z carries flags, not depth: it is 1.5 plus one for colorOverride, giving
                // 1.5 or 2.5 here. Draw3DFace writes 0 into the same slot.
                GOLV.Vertex.Z = 1.5f;

                GOLV.Color = color;
                GOLV.Masks.X = mask1;
                GOLV.Masks.Y = mask2;

                GOLV.OriginalPosition.X = originalPosition.X;
                GOLV.OriginalPosition.Y = originalPosition.Y;

                GOLV.Scale.X = scale.X;
                GOLV.Scale.Y = scale.Y;

                if(colorOverride)
                {
                    GOLV.Vertex.Z++;
                }

                // On OpenGL, mask values above zero are raised by one, while -1 and 0 pass
                // unchanged. Example: mask1 = 3 is sent as 4.
                if(DarzaWindow.OpenGL)
                {
                    if (GOLV.Masks.X > 0)
                    {
                        GOLV.Masks.X++;
                    }

                    if (GOLV.Masks.Y > 0)
                    {
                        GOLV.Masks.Y++;
                    }
                }

                //Top left
                GOLV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
                GOLV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
                GOLV.Coords.X = xCoords[0];
                GOLV.Coords.Y = newCoords.Y + newCoords.W;

                FastGameObjectVertices[_vertexCount++] = GOLV;

                //Top right
                GOLV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
                GOLV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
                GOLV.Coords.X = xCoords[1];
                GOLV.Coords.Y = newCoords.Y + newCoords.W;
                
                FastGameObjectVertices[_vertexCount++] = GOLV;

                //Bottom right
                GOLV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
                GOLV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
                GOLV.Coords.X = xCoords[2];
                GOLV.Coords.Y = newCoords.Y;

                FastGameObjectVertices[_vertexCount++] = GOLV;

                //Bottom left
                GOLV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
                GOLV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
                GOLV.Coords.X = xCoords[3];
                GOLV.Coords.Y = newCoords.Y;

                FastGameObjectVertices[_vertexCount++] = GOLV;
            }
            else
            {
                // Full path: Z starts at 1.5 and gains one each for renderGlow and colorOverride.
                // The defaults therefore give 2.5, and both switches on give 3.5.
                GOV.Vertex.Z = 1.5f;

                GOV.Color = color;
                GOV.GlowColor = glowColor;
                GOV.Masks.X = mask1;
                GOV.Masks.Y = mask2;

                GOV.OriginalPosition.X = originalPosition.X;
                GOV.OriginalPosition.Y = originalPosition.Y;

                GOV.Scale.X = scale.X;
                GOV.Scale.Y = scale.Y;

                // The normalized source rectangle, identical on all four corners and taken after
                // the rectCrop reduction of W.
                GOV.NormalizedPos.X = newCoords.X;
                GOV.NormalizedPos.Y = newCoords.Y;
                GOV.NormalizedSize.X = newCoords.Z;
                GOV.NormalizedSize.Y = newCoords.W;

                if (renderGlow)
                {
                    GOV.Vertex.Z += 1f;
                }

                if (colorOverride)
                {
                    GOV.Vertex.Z += 1f;
                }

                if (DarzaWindow.OpenGL)
                {
                    if (GOV.Masks.X > 0)
                    {
                        GOV.Masks.X++;
                    }

                    if (GOV.Masks.Y > 0)
                    {
                        GOV.Masks.Y++;
                    }
                }

                //Top left
                GOV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
                GOV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
                GOV.Coords.X = xCoords[0];
                GOV.Coords.Y = newCoords.Y + newCoords.W;

                GameObjectVertices[_vertexCount++] = GOV;

                //Top right
                GOV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
                GOV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
                GOV.Coords.X = xCoords[1];
                GOV.Coords.Y = newCoords.Y + newCoords.W;
                GameObjectVertices[_vertexCount++] = GOV;

                //Bottom right
                GOV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
                GOV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
                GOV.Coords.X = xCoords[2];
                GOV.Coords.Y = newCoords.Y;
                GameObjectVertices[_vertexCount++] = GOV;

                //Bottom left
                GOV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
                GOV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
                GOV.Coords.X = xCoords[3];
                GOV.Coords.Y = newCoords.Y;
                GameObjectVertices[_vertexCount++] = GOV;
            }

            // Added once after whichever path ran. The transparency return above is the only way
            // to leave without adding a quad.
            _indexCount += 6;
        }

        /// <summary>
        /// Appends one face of a 3D shape into the game-object batch, sharing DrawGameObject's
        /// flush rules and array. vertices must hold at least four points, read as bottom left,
        /// bottom right, top right, top left. Each point is scaled per component, rotated in x and
        /// y, and shifted in y by half of its own Z plus half of position.Z.
        /// </summary>
        public void Draw3DFace(GameTexture texture, Rectangle coords, Vector3 position, Vector3 scale,
            Vector3[] vertices, float sin, float cos, Color color, SampleStates sample, bool bottomDarken)
        {
            ShouldFlushGameObjects(texture);
            var newCoords = ConvertCoords(texture.Point, coords);

            var alpha = color;
            // Darkening uses a fixed factor of 0.6 with alpha restored, on the first two corners
            // only. Example: (200, 100, 50, 255) becomes (120, 60, 30, 255).
            if (bottomDarken)
            {
                alpha *= 0.6f;
                alpha.A = color.A;
            }

            if (Fast_Graphics)
            {
                // A Z of 0 sets this quad apart from DrawGameObject's values of 1.5 and above. The
                // anchor is the plain position and scale is 1; masks are -2 in this path and -1 in
                // the full path.
                GOLV.Vertex.Z = 0f;

                GOLV.OriginalPosition.X = position.X;
                GOLV.OriginalPosition.Y = position.Y;

                GOLV.Masks.X = -2;
                GOLV.Masks.Y = -2;
                GOLV.Scale.X = 1f;
                GOLV.Scale.Y = 1f;

                //Bottom Left
                var vertex = vertices[0] * scale;
                var zAdd = (vertex.Z + position.Z) / 2;
                GOLV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOLV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOLV.Color = alpha;
                GOLV.Coords.X = newCoords.X;
                GOLV.Coords.Y = newCoords.Y + newCoords.W;
                FastGameObjectVertices[_vertexCount++] = GOLV;

                //Bottom Right
                vertex = vertices[1] * scale;
                zAdd = (vertex.Z + position.Z) / 2;
                GOLV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOLV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOLV.Color = alpha;
                GOLV.Coords.X = newCoords.X + newCoords.Z;
                GOLV.Coords.Y = newCoords.Y + newCoords.W;
                FastGameObjectVertices[_vertexCount++] = GOLV;

                //Top Right
                vertex = vertices[2] * scale;
                zAdd = (vertex.Z + position.Z) / 2;
                GOLV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOLV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOLV.Color = color;
                GOLV.Coords.X = newCoords.X + newCoords.Z;
                GOLV.Coords.Y = newCoords.Y;
                FastGameObjectVertices[_vertexCount++] = GOLV;

                //Top Left
                vertex = vertices[3] * scale;
                zAdd = (vertex.Z + position.Z) / 2;
                GOLV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOLV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOLV.Color = color;
                GOLV.Coords.X = newCoords.X;
                GOLV.Coords.Y = newCoords.Y;
                FastGameObjectVertices[_vertexCount++] = GOLV;
            }
            else
            {
                GOV.Vertex.Z = 0f;

                GOV.OriginalPosition.X = position.X;
                GOV.OriginalPosition.Y = position.Y;

                
                GOV.Masks.X = -1;
                GOV.Masks.Y = -1;
                GOV.Scale.X = 1f;
                GOV.Scale.Y = 1f;

                // Glow and the normalized rectangle are cleared, so values left in the shared GOV
                // struct by an earlier DrawGameObject call do not reach this face.
                GOV.GlowColor = Color.Transparent;
                GOV.NormalizedPos.X = 0f;
                GOV.NormalizedPos.Y = 0f;
                GOV.NormalizedSize.X = 0f;
                GOV.NormalizedSize.Y = 0f;

                //Bottom Left
                var vertex = vertices[0] * scale;
                var zAdd = (vertex.Z + position.Z) / 2;
                GOV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOV.Color = alpha;
                GOV.Coords.X = newCoords.X;
                GOV.Coords.Y = newCoords.Y + newCoords.W;
                GameObjectVertices[_vertexCount++] = GOV;

                //Bottom Right
                vertex = vertices[1] * scale;
                zAdd = (vertex.Z + position.Z) / 2;
                GOV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOV.Color = alpha;
                GOV.Coords.X = newCoords.X + newCoords.Z;
                GOV.Coords.Y = newCoords.Y + newCoords.W;
                GameObjectVertices[_vertexCount++] = GOV;

                //Top Right
                vertex = vertices[2] * scale;
                zAdd = (vertex.Z + position.Z) / 2;
                GOV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOV.Color = color;
                GOV.Coords.X = newCoords.X + newCoords.Z;
                GOV.Coords.Y = newCoords.Y;
                GameObjectVertices[_vertexCount++] = GOV;

                //Top Left
                vertex = vertices[3] * scale;
                zAdd = (vertex.Z + position.Z) / 2;
                GOV.Vertex.X = position.X + vertex.X * cos - vertex.Y * sin;
                GOV.Vertex.Y = position.Y + vertex.X * sin + vertex.Y * cos + zAdd;
                GOV.Color = color;
                GOV.Coords.X = newCoords.X;
                GOV.Coords.Y = newCoords.Y;
                GameObjectVertices[_vertexCount++] = GOV;
            }
            

            _indexCount += 6;
        }

        /// <summary>
        /// Adds an axis-aligned, untextured quad from (position.X, position.Y) to position plus
        /// size, with no rotation; position.Z is ignored. Example: position (10, 20) and size (4,
        /// 2) yield corners (10, 20), (14, 20), (14, 22), (10, 22).
        /// </summary>
        public void DrawMapElement(Vector3 position, Vector2 size, Color color)
        {
            ShouldFlushMapElements();
            MapElementVertices[_vertexCount++] = new MapElementVertexData(new Vector2(position.X, position.Y), color);
            MapElementVertices[_vertexCount++] = new MapElementVertexData(new Vector2(position.X + size.X, position.Y), color);
            MapElementVertices[_vertexCount++] = new MapElementVertexData(new Vector2(position.X + size.X, position.Y + size.Y), color);
            MapElementVertices[_vertexCount++] = new MapElementVertexData(new Vector2(position.X, position.Y + size.Y), color);

            _indexCount += 6;
        }

        /// <summary>
        /// Appends a tile quad that carries two coordinate sets. The tile's source rectangle is
        /// converted against TextureManager.Tiles. maskCoords are used as given, in (u, v, width,
        /// height) form, with the same corner pattern.
        /// </summary>
        public void DrawTileBlend(Rectangle coords, Vector3 position, Vector2 origin, Vector2 size, float sin,
            float cos, Vector4 maskCoords, Vector2 offset)
        {
            // Each tile grows by one unit in both directions, so neighbouring tiles of equal size
            // and spacing overlap by one unit. Example: a 16 x 16 tile is emitted as 17 x 17.
            size.X += 1;
            size.Y += 1;

            // Unlike the texture-checked draws, the tile batches test capacity inline, flush
            // through the tile End method, and then go on adding to the emptied batch. 4500
            // vertices are 1125 tiles per call.
            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Tile_Vertices)
            {
                var extra = $"<c#FF0000> - Too many tile vertices<c/>";
                DarzaWindow.DebugInfo.AddDrawCallEnd(string.IsNullOrEmpty(extra) ? "Not Marked" : extra);
                EndTileBlends();
            }

            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            var newCoords = ConvertCoords(TextureManager.Tiles.Point, coords);


            //Top left
            TBV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            TBV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            TBV.Coords.X = newCoords.X;
            TBV.Coords.Y = newCoords.Y + newCoords.W;
            TBV.MaskCoords.X = maskCoords.X;
            TBV.MaskCoords.Y = maskCoords.Y + maskCoords.W;

            TileBlendVertices[_vertexCount++] = TBV;

            //Top right
            TBV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            TBV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            TBV.Coords.X = newCoords.X + newCoords.Z;
            TBV.Coords.Y = newCoords.Y + newCoords.W;
            TBV.MaskCoords.X = maskCoords.X + maskCoords.Z;
            TBV.MaskCoords.Y = maskCoords.Y + maskCoords.W;
            TileBlendVertices[_vertexCount++] = TBV;

            //Bottom right
            TBV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            TBV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            TBV.Coords.X = newCoords.X + newCoords.Z;
            TBV.Coords.Y = newCoords.Y;
            TBV.MaskCoords.X = maskCoords.X + maskCoords.Z;
            TBV.MaskCoords.Y = maskCoords.Y;
            TileBlendVertices[_vertexCount++] = TBV;

            //Bottom left
            TBV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            TBV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            TBV.Coords.X = newCoords.X;
            TBV.Coords.Y = newCoords.Y;
            TBV.MaskCoords.X = maskCoords.X;
            TBV.MaskCoords.Y = maskCoords.Y;
            TileBlendVertices[_vertexCount++] = TBV;

            _indexCount += 6;
        }

        /// <summary>
        /// Uses the same geometry and capacity handling as DrawTileBlend, with a single set of
        /// coordinates. The texture is always the tile sheet that EndTiles binds.
        /// </summary>
        public void DrawTile(Rectangle coords, Vector3 position, Vector2 origin, Vector2 size, float sin, float cos, Vector2 offset)
        {
            size.X += 1;
            size.Y += 1;

            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Tile_Vertices)
            {
                var extra = $"<c#FF0000> - Too many tile vertices<c/>";
                DarzaWindow.DebugInfo.AddDrawCallEnd(string.IsNullOrEmpty(extra) ? "Not Marked" : extra);
                EndTiles();
            }

            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            var newCoords = ConvertCoords(TextureManager.Tiles.Point, coords);
            // A fresh struct is made on each call, so no field carries over from an earlier tile.
            var vertex = new TileVertexData();

            //Top left
            vertex.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            vertex.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            vertex.Coords.X = newCoords.X;
            vertex.Coords.Y = newCoords.Y + newCoords.W;

            TileVertices[_vertexCount++] = vertex;

            //Top right
            vertex.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            vertex.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            vertex.Coords.X = newCoords.X + newCoords.Z;
            vertex.Coords.Y = newCoords.Y + newCoords.W;
            TileVertices[_vertexCount++] = vertex;

            //Bottom right
            vertex.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            vertex.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            vertex.Coords.X = newCoords.X + newCoords.Z;
            vertex.Coords.Y = newCoords.Y;
            TileVertices[_vertexCount++] = vertex;

            //Bottom left
            vertex.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            vertex.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            vertex.Coords.X = newCoords.X;
            vertex.Coords.Y = newCoords.Y;
            TileVertices[_vertexCount++] = vertex;

            _indexCount += 6;
        }

        /// <summary>
        /// Builds a light quad and queues it instead of writing it to the batch; DrawLight copies
        /// it in later. The guard reads the shared counters of whichever batch is open at the call,
        /// and when the check fails the light is not queued.
        /// </summary>
        public void QueueLight(Vector3 position, Vector2 origin, Vector2 size, Color color, float intensity, float radius, float angle, float angleArc, float linearFalloff, float quadraticFalloff, float minIntensity, float maxIntensity)
        {
            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Lights * 4)
            {
                return;
            }

            // The rotation is fixed at sin 1, cos 0, a quarter turn, so a square around a centred
            // origin keeps its area and only its corners are reordered. Example: position (100,
            // 100, 0), origin (-50, -50) and size (100, 100) give corners (150, 50), (150, 150),
            // (50, 150), (50, 50).
            var offsetLeftX = origin.X * 0;
            var offsetLeftY = origin.X * 1;
            var offsetBottomX = origin.Y * 0;
            var offsetBottomY = origin.Y * 1;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;

            var light = default(Light);

            // Both angles go through Angle.Pi2Range before packing. The direction is stored as
            // (angle, half the arc), so an arc of pi is sent as pi / 2.
            angle = Angle.Pi2Range(angle);
            angleArc = Angle.Pi2Range(angleArc);

            var newRotation = new Vector2(angle, angleArc / 2f);


            //Top left
            LV.Color = color;
            LV.IntensityRadius = new Vector2(intensity, radius);
            LV.LightPosition = new Vector2(position.X, position.Y + position.Z / 2f) * FensaLia.Graphics.Lights.LightMapQuality;
            LV.LightDirection = newRotation;
            LV.RadialFalloff = new Vector2(linearFalloff, quadraticFalloff);
            LV.IntensityMinMax = new Vector2(minIntensity, maxIntensity);

            LV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            LV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;

            light.V1 = LV;


            //Top right
            LV.Vertex.X = position.X + (offsetRightX) * 0 - offsetBottomY;
            LV.Vertex.Y = position.Y + (offsetRightX) * 1 + offsetBottomX + position.Z / 2;

            light.V2 = LV;

            //Bottom right
            LV.Vertex.X = position.X + (offsetRightX) * 0 - (offsetTopY) * 1;
            LV.Vertex.Y = position.Y + (offsetRightX) * 1 + (offsetTopY) * 0 + position.Z / 2;

            light.V3 = LV;

            //Bottom left
            LV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * 1;
            LV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * 0 + position.Z / 2;

            light.V4 = LV;

            Lights.Enqueue(light);
        }

        /// <summary>
        /// Copies a queued light's four vertices into the light batch. It returns false without
        /// adding anything when lights are disabled or the 4096-entry array is full. Every quad
        /// adds four vertices, so the count stays a multiple of four, and passing the check leaves
        /// room for all four copies.
        /// </summary>
        public bool DrawLight(Light light)
        {
            if (!FensaLia.Graphics.Lights.Enabled)
            {
                return false;
            }

            if (_vertexCount >= LightVertices.Length)
            {
                return false;
            }

            LightVertices[_vertexCount++] = light.V1;
            LightVertices[_vertexCount++] = light.V2;
            LightVertices[_vertexCount++] = light.V3;
            LightVertices[_vertexCount++] = light.V4;

            _indexCount += 6;
            return true;
        }

        /// <summary>
        /// Appends a rotated quad for an area circle. Every corner carries the same color, the
        /// radius in both components, and the centre with Z / 2 folded into y. Shapes past 128 are
        /// dropped without a flush.
        /// </summary>
        public void DrawAoeCircle(Vector3 position, Vector2 origin, Vector2 size, float sin, float cos, float radius, Color color)
        {
            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Circle_Aoes * 4)
            {
                return;
            }

            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            CV.Radius = new Vector2(radius);
            CV.Color = color;
            
            CV.CirclePosition = new Vector2(position.X, position.Y + position.Z / 2);


            //Top left
            CV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            CV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            CircleVertices[_vertexCount++] = CV;

            //Top right
            CV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            CV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            CircleVertices[_vertexCount++] = CV;

            //Bottom right
            CV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            CV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            CircleVertices[_vertexCount++] = CV;

            //Bottom left
            CV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            CV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            CircleVertices[_vertexCount++] = CV;

            _indexCount += 6;
        }

        /// <summary>
        /// Appends a rotated quad for an area rectangle. Every corner carries width and height,
        /// color, centre and rotation as (cos, sin), plus its own corner of the unit square in
        /// Coords, from (0, 0) at top left to (1, 1) at bottom right. Shapes past 64 are dropped
        /// without a flush.
        /// </summary>
        public void DrawAoeRectangle(Vector3 position, Vector2 origin, Vector2 size, float sin, float cos, float width, float height, Color color)
        {
            if (_indexCount >= Indices_Size || _vertexCount + 4 > Max_Rectangle_Aoes * 4)
            {
                return;
            }

            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + size.X;
            var offsetTopY = origin.Y + size.Y;


            RV.Size = new Vector2(width, height);
            RV.Color = color;
            RV.RectanglePosition = new Vector2(position.X, position.Y + position.Z / 2);
            RV.Rotation = new Vector2(cos, sin);

            //Top left
            RV.Vertex.X = position.X + offsetLeftX - offsetBottomY;
            RV.Vertex.Y = position.Y + offsetLeftY + offsetBottomX + position.Z / 2;
            RV.Coords.X = 0;
            RV.Coords.Y = 0;
            RectangleVertices[_vertexCount++] = RV;

            //Top right
            RV.Vertex.X = position.X + (offsetRightX) * cos - offsetBottomY;
            RV.Vertex.Y = position.Y + (offsetRightX) * sin + offsetBottomX + position.Z / 2;
            RV.Coords.X = 1;
            RV.Coords.Y = 0;
            RectangleVertices[_vertexCount++] = RV;

            //Bottom right
            RV.Vertex.X = position.X + (offsetRightX) * cos - (offsetTopY) * sin;
            RV.Vertex.Y = position.Y + (offsetRightX) * sin + (offsetTopY) * cos + position.Z / 2;
            RV.Coords.X = 1;
            RV.Coords.Y = 1;
            RectangleVertices[_vertexCount++] = RV;

            //Bottom left
            RV.Vertex.X = position.X + offsetLeftX - (offsetTopY) * sin;
            RV.Vertex.Y = position.Y + offsetLeftY + (offsetTopY) * cos + position.Z / 2;
            RV.Coords.X = 0;
            RV.Coords.Y = 1;
            RectangleVertices[_vertexCount++] = RV;

            _indexCount += 6;
        }

        /// <summary>
        /// Static, so it works on DarzaWindow.Renderer's queue. It rebuilds the light maps through
        /// Lights.CreateLightMaps, then zeroes every entry of the static LightVertices array; it
        /// does not reset _vertexCount.
        /// </summary>
        public static void ClearLights()
        {
            DarzaWindow.Renderer.Lights.Clear();
            FensaLia.Graphics.Lights.CreateLightMaps();

            for (var i = 0; i < LightVertices.Length; i++)
            {
                LightVertices[i] = default;
            }
        }

        /// <summary>
        /// Converts a pixel rectangle to normalized (u, v, width, height), pulled inward by
        /// Coords_Offset on each side so the sampled area lies just inside the rectangle, and
        /// caches the result. Example on a 256 x 256 texture: (32, 64, 16, 16) becomes (32.015 /
        /// 256, 64.015 / 256, 15.97 / 256, 15.97 / 256), about (0.12506, 0.25006, 0.06238,
        /// 0.06238).
        /// </summary>
        public static Vector4 ConvertCoords(Texture2D texture, Rectangle coords)
        {
            if (!CoordsCache.ContainsKey(texture))
            {
                CoordsCache[texture] = new Dictionary<Rectangle, Vector4>();
            }

            var dict = CoordsCache[texture];
            if (!dict.ContainsKey(coords))
            {
                dict[coords] = new Vector4(
                    (coords.X + Coords_Offset) / texture.Width,
                    (coords.Y + Coords_Offset) / texture.Height,
                    (coords.Width - 0.03f) / texture.Width,
                    (coords.Height - 0.03f) / texture.Height);
            }
            

            return dict[coords];
        }

        /// <summary>
        /// Produces the same normalized form as ConvertCoords but with no inset. The rectangle (32,
        /// 64, 16, 16) on a 256 x 256 texture gives exactly (0.125, 0.25, 0.0625, 0.0625).
        /// </summary>
        public static Vector4 ConvertGameObjectCoords(Texture2D texture, Rectangle coords)
        {
            if (!CoordsCache.ContainsKey(texture))
            {
                CoordsCache[texture] = new Dictionary<Rectangle, Vector4>();
            }

            var dict = CoordsCache[texture];
            if (!dict.ContainsKey(coords))
            {
                dict[coords] = new Vector4(
                    (float)coords.X / texture.Width,
                    (float)coords.Y / texture.Height,
                    (float)coords.Width / texture.Width,
                    (float)coords.Height / texture.Height);
            }

            return dict[coords];
        }

        /// <summary>
        /// Saves a texture as Images/{name}.png relative to the working directory, creating the
        /// folder when it is absent. File.Create replaces an existing file of the same name.
        /// </summary>
        public static void DownloadTexture(Texture2D texture, string name)
        {
            if (!Directory.Exists("Images"))
            {
                Directory.CreateDirectory("Images").Refresh();
            }

            var fs = File.Create($"Images/{name}.png");
            texture.SaveAsPng(fs, texture.Width, texture.Height);
            fs.Dispose();
        }
        /// <summary>
        /// Saves DarzaWindow.RenderTargetUI2D while the scene is drawing UI, and RenderTargetPre
        /// otherwise, as DrawCalls/{id}.png. The End methods call it when DarzaWindow.TakePictures
        /// is set.
        /// </summary>
        private static void DownloadTexture(int id)
        {
            if (!Directory.Exists("DrawCalls"))
            {
                Directory.CreateDirectory("DrawCalls").Refresh();
            }

            var fs = File.Create($"DrawCalls/{id}.png");
            var target = DarzaWindow.CurrentScene.DrawingUI ? DarzaWindow.RenderTargetUI2D : DarzaWindow.RenderTargetPre;
            target.SaveAsPng(fs, target.Width, target.Height);
            fs.Dispose();
        }

        /// <summary>
        /// Blits DarzaWindow.RenderTarget2D at the origin through the SpriteBatch, with linear
        /// clamped sampling, no culling, and the given transform matrix. Immediate mode submits it
        /// at the latest by End.
        /// </summary>
        public static void DrawRenderTarget(Matrix scale)
        {
            _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None,
                RasterizerState.CullNone, null, scale);

            _spriteBatch.Draw(DarzaWindow.RenderTarget2D, Vector2.Zero, Color.White);

            _spriteBatch.End();
        }

        /// <summary>
        /// The same blit for PostProcessing.SpaceRenderTarget.
        /// </summary>
        public static void DrawSpace(Matrix scale)
        {
            _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None,
                       RasterizerState.CullNone, null, scale);

            _spriteBatch.Draw(PostProcessing.SpaceRenderTarget, Vector2.Zero, Color.White);

            _spriteBatch.End();
        }

        /// <summary>
        /// The same blit for the UI target, with no transform matrix.
        /// </summary>
        public static void DrawRenderTargetUI()
        {
            _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None,
                RasterizerState.CullNone, null);

            _spriteBatch.Draw(DarzaWindow.RenderTargetUI2D, Vector2.Zero, Color.White);

            _spriteBatch.End();
        }
        /// <summary>
        /// Adds one quad covering the texture's full size, placed at the origin rather than at a
        /// world position, with UVs from 0 to 1 and v flipped like the other quads. With origin
        /// zero, sin 0 and cos 1, a 1920 x 1080 target gives corners (0, 0), (1920, 0), (1920,
        /// 1080), (0, 1080).
        /// </summary>
        public void DrawPostProcess(RenderTarget2D texture, Vector2 origin, float sin, float cos)
        {
            var offsetLeftX = origin.X * cos;
            var offsetLeftY = origin.X * sin;
            var offsetBottomX = origin.Y * cos;
            var offsetBottomY = origin.Y * sin;
            var offsetRightX = origin.X + texture.Width;
            var offsetTopY = origin.Y + texture.Height;

            VPCT.Color = Color.White;

            VPCT.Position.Z = 0f;

            //Top left
            VPCT.Position.X = offsetLeftX - offsetBottomY;
            VPCT.Position.Y = offsetLeftY + offsetBottomX;
            VPCT.TextureCoordinate = new Vector2(0, 1);

            Vertices[_vertexCount++] = VPCT;

            //Top right
            VPCT.Position.X = (offsetRightX) * cos - offsetBottomY;
            VPCT.Position.Y = (offsetRightX) * sin + offsetBottomX;
            VPCT.TextureCoordinate = new Vector2(1, 1);
            Vertices[_vertexCount++] = VPCT;

            //Bottom right
            VPCT.Position.X = (offsetRightX) * cos - (offsetTopY) * sin;
            VPCT.Position.Y = (offsetRightX) * sin + (offsetTopY) * cos;
            VPCT.TextureCoordinate = new Vector2(1, 0);

            Vertices[_vertexCount++] = VPCT;

            //Bottom left
            VPCT.Position.X = offsetLeftX - (offsetTopY) * sin;
            VPCT.Position.Y = offsetLeftY + (offsetTopY) * cos;
            VPCT.TextureCoordinate = new Vector2(0, 0);

            Vertices[_vertexCount++] = VPCT;

            _indexCount += 6;
        }

        /// <summary>
        /// Runs one shader pass from source into destination. It sets a projection sized to source,
        /// switches to and clears the destination, binds source as SpriteTexture, then adds and
        /// flushes a single quad. The quad is written at the shared counters and EndPostProcess
        /// resets them, so no other batch may be pending.
        /// </summary>
        public void PostProcess(RenderTarget2D source, RenderTarget2D destination, Effect effect, int pass = 0)
        {
            var graphicsDevice = DarzaWindow.Graphics.GraphicsDevice;
            var projection = DarzaWindow.CreateOrthographic(source.Width, source.Height);
            
            // The null-conditional skips shaders that declare no parameter of that name.
            effect.Parameters["Projection"]?.SetValue(projection);
            graphicsDevice.SetRenderTarget(destination);
            graphicsDevice.Clear(Color.Transparent);
            effect.Parameters["SpriteTexture"]?.SetValue(source);

            DrawPostProcess(source, Vector2.Zero, 0, 1);
            EndPostProcess(source, effect, pass);
        }

        /// <summary>
        /// Performs the same steps as PostProcess.
        /// </summary>
        public void ClearAndPostProcess(RenderTarget2D source, RenderTarget2D destination, Effect effect, int pass = 0)
        {
            var graphicsDevice = DarzaWindow.Graphics.GraphicsDevice;
            var lastTarget = graphicsDevice.GetRenderTargets();
            var projection = DarzaWindow.CreateOrthographic(source.Width, source.Height);

            effect.Parameters["Projection"]?.SetValue(projection);
            graphicsDevice.SetRenderTarget(destination);
            graphicsDevice.Clear(Color.Transparent);
            effect.Parameters["SpriteTexture"]?.SetValue(source);

            DrawPostProcess(source, Vector2.Zero, 0, 1);
            EndPostProcess(source, effect, pass);
        }

        /// <summary>
        /// Uploads the post-processing quad and applies the chosen pass of the given effect. It
        /// then binds texture to slot 0 with linear clamped sampling, draws and resets the
        /// counters; it does nothing when no indices are pending.
        /// </summary>
        public void EndPostProcess(RenderTarget2D texture, Effect effect, int pass = 0)
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboPostProcessing.SetData(Vertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboPostProcessing);
            _graphics.Indices = _ibo;

            effect.CurrentTechnique.Passes[pass].Apply();

            _graphics.Textures[0] = texture;
            _graphics.SamplerStates[0] = SamplerState.LinearClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// Flushes the basic batch. It uploads the first _vertexCount vertices, binds the shared
        /// indices, applies the first pass and the current texture, and draws _indexCount / 3
        /// triangles. Example: 10 quads are 40 vertices and 60 indices, giving 20 triangles in one
        /// draw call.
        /// </summary>
        public void End()
        {
            // An empty batch returns before the device is touched, so repeated End calls and the
            // first texture switch draw nothing.
            if (_indexCount == 0)
            {
                return;
            }

            _vbo.SetData(BasicVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vbo);
            _graphics.Indices = _ibo;

            // _currentEffect must already be set by a Begin method, and _currentTexture by a
            // texture-checked draw.
            _currentEffect.CurrentTechnique.Passes.First().Apply();

            _currentTexture.Apply(_graphics);
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;
            // With TakePictures on, every flush logs its counts and saves a PNG of the render
            // target, advancing PictureId. This happens before the counters reset, so the logged
            // numbers belong to this batch.
            if (DarzaWindow.TakePictures)
            {
                DarzaWindow.DrawCallsString.AppendLine(
                    $"Id: {DarzaWindow.PictureId} Basic: I:{_indexCount} V:{_vertexCount}");
                DownloadTexture(DarzaWindow.PictureId++);
            }

            // Resetting both counters lets the next batch start again at vertex 0, which matches
            // the index buffer pattern.
            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// The same flush for the cropped batch and its buffer.
        /// </summary>
        public void EndCropped()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboCropped.SetData(BasicCroppedVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboCropped);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();

            _currentTexture.Apply(_graphics);
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;
            if (DarzaWindow.TakePictures)
            {
                DarzaWindow.DrawCallsString.AppendLine(
                    $"Id: {DarzaWindow.PictureId} Basic: I:{_indexCount} V:{_vertexCount}");
                DownloadTexture(DarzaWindow.PictureId++);
            }

            _indexCount = 0;
            _vertexCount = 0;
        }
        /// <summary>
        /// The same flush for the palette batch, without picture capture.
        /// </summary>
        public void EndPallete()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboPallete.SetData(PaletteVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboPallete);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();

            _currentTexture.Apply(_graphics);
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// The same flush for the generic batch, uploading GenericVertices.
        /// </summary>
        public void EndGeneric()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboGeneric.SetData(GenericVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboGeneric);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();

            _currentTexture.Apply(_graphics);
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// Flushes the game-object batch from whichever array matches Fast_Graphics. endedFrom is
        /// the reason label shown by DebugInfo, and an empty label is recorded as Not Marked.
        /// </summary>
        public void EndGameObjects(string endedFrom = "")
        {
            if (_indexCount == 0)
            {
                return;
            }

            if (_vertexCount == 0)
            {
                return;
            }

            if (Fast_Graphics)
            {
                _vboGameObjectsLow.SetData(FastGameObjectVertices, 0, _vertexCount);
                _graphics.SetVertexBuffer(_vboGameObjectsLow);
            }
            else
            {
                _vboGameObjects.SetData(GameObjectVertices, 0, _vertexCount);
                _graphics.SetVertexBuffer(_vboGameObjects);
            }

            _graphics.Indices = _ibo;

            // Bloom is switched on only when the texture is named DesktopSheets-0, and only for
            // effects that declare a BloomEnabled parameter.
            if (_currentEffect.Parameters?["BloomEnabled"] != null)
            {
                _currentEffect.Parameters["BloomEnabled"].SetValue(_currentTexture.Name == "DesktopSheets-0");
            }

            // The effect needs four passes: 0 with multiple render target support, 1 without, and
            // 2 and 3 for the same two cases in grayscale. Example: no MRT support with GrayScale
            // on selects pass 3.
            var passIndex = DarzaWindow.SupportsMRT ? 0 : 1;
            if(GrayScale)
            {
                passIndex += 2;
            }
            _currentEffect.CurrentTechnique.Passes[passIndex].Apply();

            _currentTexture.Apply(_graphics);
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            DarzaWindow.DebugInfo.AddDrawCallEnd(
                string.IsNullOrEmpty(endedFrom) ? "Not Marked" : endedFrom);
            if (DarzaWindow.TakePictures)
            {
                DarzaWindow.DrawCallsString.AppendLine(
                    $"Id: {DarzaWindow.PictureId} Game Objects: I:{_indexCount} V:{_vertexCount}");
                DownloadTexture(DarzaWindow.PictureId++);
            }

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// Flushes map elements with point-clamped sampling of _currentTexture. DrawMapElement
        /// never changes that texture, so the one bound is whatever the last texture-checked draw
        /// set.
        /// </summary>
        public void EndMapElements()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboMapElements.SetData(MapElementVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboMapElements);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();

            _graphics.Textures[0] = _currentTexture.Point;
            _graphics.SamplerStates[0] = SamplerState.PointClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;
            if (DarzaWindow.TakePictures)
            {
                DarzaWindow.DrawCallsString.AppendLine(
                    $"Id: {DarzaWindow.PictureId} Map Elements: I:{_indexCount} V:{_vertexCount}");
                DownloadTexture(DarzaWindow.PictureId++);
            }

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// Flushes tiles against the tile sheet with point clamping; the pass is 0 with MRT support
        /// and 1 without.
        /// </summary>
        public void EndTiles()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboTiles.SetData(TileVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboTiles);
            _graphics.Indices = _ibo;

            var passIndex = DarzaWindow.SupportsMRT ? 0 : 1;
            _currentEffect.CurrentTechnique.Passes[passIndex].Apply();
            _graphics.Textures[0] = TextureManager.Tiles.Point;
            _graphics.SamplerStates[0] = SamplerState.PointClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);
            DrawCalls++;
            Triangles += _indexCount / 3;
            TotalVertices += _vertexCount;
            if (DarzaWindow.TakePictures)
            {
                DarzaWindow.DrawCallsString.AppendLine(
                    $"Id: {DarzaWindow.PictureId} Tiles: I:{_indexCount} V:{_vertexCount}");
                DownloadTexture(DarzaWindow.PictureId++);
            }

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// The same flush for tile blends, against the same sheet and with the same pass choice.
        /// </summary>
        public void EndTileBlends()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboTileBlends.SetData(TileBlendVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboTileBlends);
            _graphics.Indices = _ibo;

            var passIndex = DarzaWindow.SupportsMRT ? 0 : 1;
            _currentEffect.CurrentTechnique.Passes[passIndex].Apply();
            _graphics.Textures[0] = TextureManager.Tiles.Point;
            _graphics.SamplerStates[0] = SamplerState.PointClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);
            DrawCalls++;
            Triangles += _indexCount / 3;
            TotalVertices += _vertexCount;
            if (DarzaWindow.TakePictures)
            {
                DarzaWindow.DrawCallsString.AppendLine(
                    $"Id: {DarzaWindow.PictureId} Tiles Blends: I:{_indexCount} V:{_vertexCount}");
                DownloadTexture(DarzaWindow.PictureId++);
            }

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// Flushes the light batch with the first pass and linear clamped sampling at slot 0; no
        /// texture is bound here.
        /// </summary>
        public void EndLights()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboLights.SetData(LightVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboLights);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();
            _graphics.SamplerStates[0] = SamplerState.LinearClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// The same flush for area circles.
        /// </summary>
        public void EndAoeCircles()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboCircles.SetData(CircleVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboCircles);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();
            _graphics.SamplerStates[0] = SamplerState.LinearClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            _indexCount = 0;
            _vertexCount = 0;
        }

        /// <summary>
        /// The same flush for area rectangles.
        /// </summary>
        public void EndAoeRectangles()
        {
            if (_indexCount == 0)
            {
                return;
            }

            _vboRectangles.SetData(RectangleVertices, 0, _vertexCount);
            _graphics.SetVertexBuffer(_vboRectangles);
            _graphics.Indices = _ibo;

            _currentEffect.CurrentTechnique.Passes.First().Apply();
            _graphics.SamplerStates[0] = SamplerState.LinearClamp;
            _graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _indexCount / 3);

            Triangles += _indexCount / 3;
            DrawCalls++;
            TotalVertices += _vertexCount;

            _indexCount = 0;
            _vertexCount = 0;
        }
        /// <summary>
        /// Ends the batch kind named by a saved RenderState, through DarzaWindow.Renderer. Only
        /// basic, cropped, game-object, tile, tile-blend and map-element batches are handled; any
        /// other state leaves its batch pending.
        /// </summary>
        public static void PauseRendering(RenderState currentState)
        {
            switch (currentState)
            {
                case RenderState.Basic:
                    DarzaWindow.Renderer.End();
                    break;
                case RenderState.BasicCropped:
                    DarzaWindow.Renderer.EndCropped();
                    break;
                case RenderState.GameObject:
                    DarzaWindow.Renderer.EndGameObjects();
                    break;
                case RenderState.Tile:
                    DarzaWindow.Renderer.EndTiles();
                    break;
                case RenderState.TileBlend:
                    DarzaWindow.Renderer.EndTileBlends();
                    break;
                case RenderState.MapElement:
                    DarzaWindow.Renderer.EndMapElements();
                    break;
            }
        }

        /// <summary>
        /// Reopens the same kinds with their default shaders. A basic batch always comes back with
        /// DarzaWindow.BasicShader, whatever effect was first passed to Begin.
        /// </summary>
        public static void ResumeRendering(RenderState currentState)
        {
            switch (currentState)
            {
                case RenderState.Basic:
                    DarzaWindow.Renderer.Begin();
                    break;
                case RenderState.BasicCropped:
                    DarzaWindow.Renderer.BeginCropped();
                    break;
                case RenderState.GameObject:
                    DarzaWindow.Renderer.BeginGameObjects();
                    break;
                case RenderState.Tile:
                    DarzaWindow.Renderer.BeginTiles();
                    break;
                case RenderState.TileBlend:
                    DarzaWindow.Renderer.BeginTileBlend();
                    break;
                case RenderState.MapElement:
                    DarzaWindow.Renderer.BeginMapElements();
                    break;
            }
        }
    }
}
