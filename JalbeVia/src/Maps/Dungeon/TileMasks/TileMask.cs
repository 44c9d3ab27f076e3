namespace JalbeVia.Maps.Dungeon.TileMasks
{
    public class TileMask
    {
        readonly IPointChecker _checker;

        public TileMask(IPointChecker checker)
        {
            // No null check here, so a null checker only surfaces when HasValue is first called.
            _checker = checker;
        }

        /// <summary>
        /// Returns true if the pixel at the specified x and y is solid, false if not
        /// </summary>        
        public bool HasValue(double x, double y)
        {
            // Coordinates are passed through unchanged, so any rounding to a pixel is up to the
            // checker.
            return _checker.HasValue(x, y);
        }
    }
}
