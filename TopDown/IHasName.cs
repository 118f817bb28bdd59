/*
 * Lets implementing types expose a read-only name through one shared interface.
 */
namespace TopDown
{
    public interface IHasName
    {
        string Name { get; }
    }
}
