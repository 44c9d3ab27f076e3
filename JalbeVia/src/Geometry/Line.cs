/*
 * Groups two GamePoint values, A and B, into one mutable struct.
 */
namespace JalbeVia.Geometry
{
    public struct Line
    {
        public GamePoint A, B;

        public Line(GamePoint a, GamePoint b)
        {
            A = a;
            B = b;
        }
    }
}
