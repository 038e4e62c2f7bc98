/*
 * Contract for objects that react when a player cheers at them.
 */
using PlayerInstance;

namespace Interaction
{
    public interface Cheerable
    {
        void Cheer(Player player, float seconds);
    }
}
