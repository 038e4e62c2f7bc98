using UnityEngine;
using PlayerInstance;

namespace Interaction
{
    public class Guestbook : MonoBehaviour, Interactable
    {
        [SerializeField] private ObjectiveEnum m_objective;
        public Animator animator;


        /// <summary>
        /// when a player interactes successfully with this
        /// the objective will be dispatched if matching.
        /// </summary>
        /// <param name="player">the player that succesfully interacted with this</param>
        public void Interact(PlayerInstance.Player player)
        {
            // The writing animation plays only when the objective counted for this player.
            if (player.CompleteObjectiveIfPossible(m_objective))
            {
                animator.SetTrigger("WriteInto");
            }
        }
    }
}
