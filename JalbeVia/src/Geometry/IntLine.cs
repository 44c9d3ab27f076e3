/*
 * Groups two IntPoint values, A and B, into one mutable struct.
 */
namespace JalbeVia.Geometry
{
    public struct IntLine
    {
        public IntPoint A, B;

        public IntLine(IntPoint a, IntPoint b)
        {
            A = a;
            B = b;
        }
    }
}
