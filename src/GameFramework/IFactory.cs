/*
 * Declares a generic factory contract whose Create gives a T.
 */
namespace GameFramework
{
    public interface IFactory<T>
    {
        T Create();
    }
}
