/*
 * Plays a drink animation for a player or an NPC. If the drink was poisoned through Kill, it then
 * plays the death animation and sound. A player passed in is blocked while drinking. After a
 * poisoned drink the player is marked dead, spawns a magnifying glass and stays blocked; otherwise
 * they are unblocked and Cheered is cleared. NPCs call Drinking with null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace PlayerInstance
{
    public class Drink : MonoBehaviour, Interaction.Killable
    {

        [SerializeField]
        private float m_drinkingTime;
        [SerializeField]
        private Animator m_animator;

        /// <summary>
        /// Set only by Kill and never cleared here; NpcScript reads it after drinking to decide on
        /// death.
        /// </summary>
        public bool m_drinkPoisened;

        [SerializeField]
        AudioMixerGroup deathSFXGroup;

        private void Start() {
            // Replaces the serialized animator with the first one found in the children.
            m_animator = GetComponentInChildren<Animator>();
        }

        public void DrinkTheDrink(Player playerInteraction) {
            StartCoroutine(Drinking(playerInteraction));
        }

        public IEnumerator Drinking(Player playerInteraction) {
            if (playerInteraction != null) {
                playerInteraction.Blocked = true;
            }
            m_animator.SetTrigger("Drink");

            while(!m_animator.GetCurrentAnimatorStateInfo(0).IsName("LorroniaDrink")) //Needs to be the exact name of the drink animation
            {
                yield return null;
            }
            while(!m_animator.GetCurrentAnimatorStateInfo(0).IsName("LorroniaTalk"))
            {
                yield return null;
            }

            if(m_drinkPoisened)
            {
                m_animator.SetTrigger("Die");
                SFX.Instance.PlayGlobal(deathSFXGroup);
                if (playerInteraction != null) {
                    playerInteraction.GetComponent<PlayerMovement>().SpawnMagnifyingGlass();
                    playerInteraction.CurrentPlayerState = Player.PlayerState.Dead;
                }

            }
            else
            {
                if (playerInteraction != null) {
                    playerInteraction.Blocked = false;
                    if (playerInteraction.Cheered) {
                        playerInteraction.Cheered = false;
                    }
                }

            }
        }

        public void Kill() {
            m_drinkPoisened = true;
        }

    }
}
