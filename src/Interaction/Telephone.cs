/*
 * A telephone players can answer to complete an objective. Activate plays the ring, triggers its
 * animation and arms the phone; StopRinging reverses all three. Interact only acts while armed: it
 * completes the objective, swaps the ring for speech, shows the sound object, and after five
 * seconds hides it and stops the speech.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Interaction
{
    public class Telephone : MonoBehaviour, Interactable, Activateable
    {
        [SerializeField] private ObjectiveEnum m_objective;
        public AudioMixerGroup telephoneRingGroup;
        public AudioMixerGroup telephoneSpeakGroup;
        public Animator animator;
        public GameObject telephoneSounds;
        bool isActivated;

        private void Start()
        {
            isActivated = false;
        }

        public void Activate()
        {
            SFX.Instance.PlayGlobal(telephoneRingGroup);
            animator.SetTrigger("Ring");
            isActivated = true;
        }

        public void StopRinging()
        {
            SFX.Instance.StopSFXCategory(telephoneRingGroup);
            animator.SetTrigger("StopRing");
            isActivated = false;
        }
        public void Interact(PlayerInstance.Player player)
        {
            // Answering disarms the phone, so each activation can be answered once until Activate
            // is called again.
            if (isActivated == true)
            {
                player.CompleteObjectiveIfPossible(m_objective);
                SFX.Instance.PlayGlobal(telephoneSpeakGroup);
                SFX.Instance.StopSFXCategory(telephoneRingGroup);
                animator.SetTrigger("Call");
                telephoneSounds.SetActive(true);

                // WaitForSeconds counts scaled game time, so the five seconds follow
                // Time.timeScale.
                StartCoroutine(SetInactiveAfterTime(telephoneSounds, 5));
                isActivated = false;
            }
        }

        IEnumerator SetInactiveAfterTime(GameObject g, float t)
        {
            yield return new WaitForSeconds(t);

            g.SetActive(false);

            SFX.Instance.StopSFXCategory(telephoneSpeakGroup);
        }
    }
}
