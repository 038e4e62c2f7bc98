/*
 * Contract for objects a player can interact with while nearby.
 */
using PlayerInstance;

namespace Interaction
{
    public interface Interactable
    {
        void Interact(Player player);
    }
}
