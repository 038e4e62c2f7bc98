/*
 * Contract for objects that can be killed without any arguments.
 */
namespace Interaction
{
    public interface Killable
    {
        void Kill();
    }
}
