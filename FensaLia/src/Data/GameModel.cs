/*
 * Turns an XNA Model into a list of quads, each with an integer index and four corners in a fixed
 * order. For every mesh part the constructor copies the vertices, reads four of every eight, takes
 * the largest texture X times 255 as the index and the last corner's normal as the face direction.
 * SortVertices picks the normal's strongest axis, moves the quad into a 2D plane, sorts the
 * corners around their center and maps them back to their real coordinates. The projected center
 * lives in the _center field, which VertexSortFunction reads during Array.Sort, so it must be set
 * before each sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Data
{
    public class GameModel
    {
        /// <summary>
        /// One entry per quad, in mesh, part and vertex order.
        /// </summary>
        public List<FaceInfo> Faces = new List<FaceInfo>();

        public GameModel(Model model)
        {
            foreach (var mesh in model.Meshes)
            {
                // Load faces
                foreach (var part in mesh.MeshParts)
                {
                    // Get vertices
                    var vertices = new VertexPositionNormalTexture[part.NumVertices];
                    part.VertexBuffer.GetData(vertices);

                    // Loop through faces
                    for (int t = 0; t < vertices.Length; t += 8)
                    {
                        // Index becomes the largest of the four corners' texture X times 255,
                        // truncated: X values 0.1, 0.5, 0.5 and 0.1 give 127.
                        int index = 0;
                        // Overwritten by every corner, so the fourth corner's normal is the one
                        // used.
                        Vector3 normal = new Vector3(1, 0, 0);
                        Vector3[] verts = new Vector3[4];
                        for (int i = 0; i < 4; i++)
                        {
                            // Get current vertex
                            var vertex = vertices[t + i];
                            verts[i] = vertex.Position;
                            normal = vertex.Normal;
                            var tx = (int)(vertex.TextureCoordinate.X * 255);
                            if (tx > index) index = tx;
                        }

                        Faces.Add(new FaceInfo(index, SortVertices(verts, normal)));
                    }
                }
            }
        }

        /// <summary>
        /// Set by SortVertices just before each Array.Sort and read by VertexSortFunction while it
        /// runs.
        /// </summary>
        private Vector2 _center;

        private Vector3[] SortVertices(Vector3[] vertices, Vector3 normal)
        {
            // Find closest axis to normal
            FaceDirection direction = FaceDirection.Left;
            // Each test needs a strictly larger magnitude than the best so far, so ties keep the
            // earlier axis (X, then Y, then Z): normal (0.6, 0, 0.6) gives Right, and a zero
            // normal keeps the default Left.
            var val = 0.0f;

            // Test right
            if (normal.X > 0 && normal.X > val)
            {
                val = normal.X;
                direction = FaceDirection.Right;
            }
            // Test left
            if (normal.X < 0 && Math.Abs(normal.X) > val)
            {
                val = Math.Abs(normal.X);
                direction = FaceDirection.Left;
            }
            // Test front
            if (normal.Y > 0 && normal.Y > val)
            {
                // Positive Y counts as Back and negative Y as Front.
                val = normal.Y;
                direction = FaceDirection.Back;
            }
            // Test back
            if (normal.Y < 0 && Math.Abs(normal.Y) > val)
            {
                val = Math.Abs(normal.Y);
                direction = FaceDirection.Front;
            }
            // Test top
            if (normal.Z > 0 && normal.Z > val)
            {
                val = normal.Z;
                direction = FaceDirection.Up;
            }
            // Test bottom
            if (normal.Z < 0 && Math.Abs(normal.Z) > val)
            {
                val = Math.Abs(normal.Z);
                direction = FaceDirection.Down;
            }

            // Calculate center of vertices
            Vector3 center = new Vector3(0, 0, 0);
            for (var i = 0; i < vertices.Length; i++) center += vertices[i];
            // Average of the corners, e.g. corners at x 0, 2, 2 and 0 give a center x of 1.
            center = center / vertices.Length;

            // Placeholder 
            Vector3[] sorted;
            Vector3 first;

            // Sort faces
            switch (direction)
            {
                // Up and Down sort in plain XY without reordering; the copies before and after the
                // sort leave the coordinates unchanged.
                case FaceDirection.Up:
                    _center = new Vector2(center.X, center.Y);
                    sorted = vertices.Select(a => new Vector3(a.X, a.Y, a.Z)).ToArray();
                    Array.Sort(sorted, VertexSortFunction);
                    return sorted.Select(a => new Vector3(a.X, a.Y, a.Z)).ToArray();
                case FaceDirection.Down:
                    _center = new Vector2(center.X, center.Y);
                    sorted = vertices.Select(a => new Vector3(a.X, a.Y, a.Z)).ToArray();
                    Array.Sort(sorted, VertexSortFunction);
                    return sorted.Select(a => new Vector3(a.X, a.Y, a.Z)).ToArray();
                // Side faces swap their depth axis into Z so the face lies in XY. After sorting,
                // the first corner is moved to the end before the swap is undone.
                case FaceDirection.Front:
                    _center = new Vector2(center.X, center.Z);
                    sorted = vertices.Select(a => new Vector3(a.X, a.Z, a.Y)).ToArray();
                    Array.Sort(sorted, VertexSortFunction);
                    first = sorted[0];
                    Array.Copy(sorted, 1, sorted, 0, 3);
                    sorted[3] = first;
                    return sorted.Select(a => new Vector3(a.X, a.Z, a.Y)).ToArray();
                case FaceDirection.Back:
                    // X is negated both in the projection and when mapping back, so the returned
                    // corners keep their real X while the sort sees a mirrored plane.
                    _center = new Vector2(-center.X, center.Z);
                    sorted = vertices.Select(a => new Vector3(-a.X, a.Z, a.Y)).ToArray();
                    Array.Sort(sorted, VertexSortFunction);
                    first = sorted[0];
                    Array.Copy(sorted, 1, sorted, 0, 3);
                    sorted[3] = first;
                    return sorted.Select(a => new Vector3(-a.X, a.Z, a.Y)).ToArray();
                case FaceDirection.Left:
                    _center = new Vector2(-center.Y, center.Z);
                    // Projects (X, Y, Z) to (-Y, Z, X); the return maps (a.Z, -a.X, a.Y) back to
                    // (X, Y, Z).
                    sorted = vertices.Select(a => new Vector3(-a.Y, a.Z, a.X)).ToArray();
                    Array.Sort(sorted, VertexSortFunction);
                    first = sorted[0];
                    Array.Copy(sorted, 1, sorted, 0, 3);
                    sorted[3] = first;
                    return sorted.Select(a => new Vector3(a.Z, -a.X, a.Y)).ToArray();
                case FaceDirection.Right:
                    // Projects (X, Y, Z) to (Y, Z, X); the return maps (a.Z, a.X, a.Y) back to (X,
                    // Y, Z).
                    _center = new Vector2(center.Y, center.Z);
                    sorted = vertices.Select(a => new Vector3(a.Y, a.Z, a.X)).ToArray();
                    Array.Sort(sorted, VertexSortFunction);
                    first = sorted[0];
                    Array.Copy(sorted, 1, sorted, 0, 3);
                    sorted[3] = first;
                    return sorted.Select(a => new Vector3(a.Z, a.X, a.Y)).ToArray();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Orders points around _center, putting those left of it (X below the center's) before
        /// those at or right of it, then orders by cross product. With center (0,0), the corners
        /// (1,1), (-1,-1), (1,-1) and (-1,1) come out as (-1,1), (-1,-1), (1,-1), (1,1); the
        /// side-face rotation then makes that (-1,-1), (1,-1), (1,1), (-1,1).
        /// </summary>
        private int VertexSortFunction(Vector3 a, Vector3 b)
        {
            if (a.X - _center.X >= 0 && b.X - _center.X < 0)
                return 1;
            if (a.X - _center.X < 0 && b.X - _center.X >= 0)
                return -1;
            // float.Epsilon is the smallest positive float, so this branch effectively needs both
            // X values to equal the center's exactly.
            if (Math.Abs(a.X - _center.X) < float.Epsilon && Math.Abs(b.X - _center.X) < float.Epsilon)
            {
                if (a.Y - _center.Y >= 0 || b.Y - _center.Y >= 0)
                    return a.Y > b.Y ? 1 : -1;
                return b.Y > a.Y ? 1 : -1;
            }
            
            // compute the cross product of vectors (center -> a) x (center -> b)
            var det = (a.X - _center.X) * (b.Y - _center.Y) - (b.X - _center.X) * (a.Y - _center.Y);
            // A negative determinant sorts a after b: a=(1,1) and b=(1,-1) around (0,0) give -2,
            // so (1,-1) comes first.
            if (det < 0)
                return 1;
            if (det > 0)
                return -1;

            // points a and b are on the same line from the _center
            // check which point is closer to the _center
            var d1 = (a.X - _center.X) * (a.X - _center.X) + (a.Y - _center.Y) * (a.Y - _center.Y);
            var d2 = (b.X - _center.X) * (b.X - _center.X) + (b.Y - _center.Y) * (b.Y - _center.Y);
            // Collinear points put the farther one later; the comparer never returns 0.
            return d1 > d2 ? 1 : -1;
        }

        public struct FaceInfo
        {
            public int Index;
            public Vector3[] Vertices;

            public FaceInfo(int index, Vector3[] vertices)
            {
                Index = index;
                Vertices = vertices;
            }
        }

        private enum FaceDirection
        {
            Left,
            Right,
            Up,
            Down,
            Front,
            Back
        }
    }
}
