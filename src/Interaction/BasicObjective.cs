using UnityEngine;
using PlayerInstance;
using UnityEngine.Audio;

namespace Interaction
{
    public class BasicObjective : MonoBehaviour, Interactable
    {
        [SerializeField] private ObjectiveEnum m_objective;
        public AudioMixerGroup audioGroup;
        /// <summary>
        /// when a player interactes successfully with this
        /// the objective will be dispatched if matching.
        /// </summary>
        /// <param name="player">the player that succesfully interacted with this</param>
        public void Interact(PlayerInstance.Player player)
        {
            // The sound plays whether or not the objective was actually completed.
            player.CompleteObjectiveIfPossible(m_objective);
            if (audioGroup != null)
            {
                SFX.Instance.PlayGlobal(audioGroup);
            }
        }
    }
}
