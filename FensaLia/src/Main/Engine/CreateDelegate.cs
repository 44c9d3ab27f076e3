/*
 * Declares a generic parameterless delegate that returns a value of type T.
 */
namespace FensaLia.Main.Engine
{
    public delegate T CreateDelegate<T>();
}
