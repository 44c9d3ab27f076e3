/*
 * Contains compares through object.Equals, so two nulls match and value-type elements are boxed
 * for each comparison.
 */
namespace FensaLia.Main.Engine
{
    /// <summary>
    /// Array helpers without System.Linq.
    /// </summary>
    public static class MyLinq
    {
        public static bool Contains<T>(T[] array, T value)
        {
            foreach (T item in array)
                if (Equals(item, value))
                    return true;
            return false;
        }
    }
}
