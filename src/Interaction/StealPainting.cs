/*
 * A painting disappears when a player's interaction completes their matching steal objective.
 */
using UnityEngine;

namespace Interaction
{
    public class StealPainting : MonoBehaviour, Interactable
    {
        public ObjectiveEnum m_objective;
        public void Interact(PlayerInstance.Player player)
        {
            if (player.CompleteObjectiveIfPossible(m_objective))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
