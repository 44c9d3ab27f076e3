/*
 * Requires an object to expose a Name string.
 */
namespace JalbeVia.Tools
{
    public interface ILoggable
    {
        string Name { get; }
    }
}
