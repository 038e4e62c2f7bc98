/*
 * Reads one player's controller every frame and turns button presses into actions: A interacts, Y
 * poisons, X drinks and B cheers. Trigger enter and exit events keep three maps of nearby
 * interactable, killable and cheerable objects. Interact, Kill and Cheer each act on the closest
 * entry in their map. The Player's Blocked, Cheered and CheeredByOther flags link the Cheering
 * coroutine, this class's own Cheerable entry point and other players' instances. A cheer
 * therefore blocks both players and switches Update to the follow-up buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Interaction;

namespace PlayerInstance
{
    public class PlayerInteraction : MonoBehaviour, Cheerable
    {
        /// <summary>
        /// Every button query passes m_player's GameObject, so only this player's controller is
        /// read.
        /// </summary>
        [SerializeField] private InputSystem.ControllerManager m_controllerManager;
        
        /// <summary>
        /// Each map is keyed by the GameObject whose collider entered the trigger; the value is the
        /// matching component found on that object or one of its parents.
        /// </summary>
        private Dictionary<GameObject, Interactable> m_interactablesInRange;
        private Dictionary<GameObject, Killable> m_killableInRange;
        private Dictionary<GameObject, Cheerable> m_cheerablesInRange;

        private enum PlayerAction
        {
            None,
            Interact,
            Kill,
            Drink,
            Cheer
        }

        [SerializeField] public Player m_player;
        [SerializeField] private Drink m_drink;
        [SerializeField] private Animator m_animator;
        [SerializeField] private GameObject poisonEffectPrefab;
        [SerializeField] private UnityEngine.Audio.AudioMixerGroup poisonSFXGroup;
        /// <summary>
        /// Seconds left before Kill may fire again. It starts at 0, so the first poison is allowed
        /// at once, and it keeps falling below zero while nothing is poisoned.
        /// </summary>
        private float m_poisonCooldown = 0;
        [SerializeField] private float m_poisonCooldownReset = 3;
        private void Start()
        {
            // Replaces any inspector value with the first Animator under the parent, so this
            // object must have a parent.
            m_animator = transform.parent.GetComponentInChildren<Animator>();
            m_interactablesInRange = new Dictionary<GameObject, Interactable>();
            m_killableInRange = new Dictionary<GameObject, Killable>();
            m_cheerablesInRange = new Dictionary<GameObject, Cheerable>();
        }

        private void Update()
        {
            // Right bumper and Start are checked before the blocked test, so they work even while
            // blocked or dead. Right bumper highlights this player's objective rows for one
            // second, indexed by ControllerIndex.
            if (m_controllerManager.GetButtonDownForObject("rightBumper", m_player.gameObject))
            {
                Debug.Log("Right bumper pressed for player: " + m_player.ControllerIndex);
                FindObjectOfType<ObjectiveManager>().UIObjectiveLists[m_player.ControllerIndex].HighlightPlayerObjectives(1);
            }
                
            if (m_controllerManager.GetButtonDownForObject("startButton", m_player.gameObject))
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            }

            // While blocked or dead, the normal actions are ignored and only the cheer follow-ups
            // count. X drinks once this player's own cheer has finished (Cheered). B answers
            // another player's cheer: it clears CheeredByOther and plays the cheer animation,
            // which then sets Cheered so that X can drink.
            if (m_player.Blocked || m_player.CurrentPlayerState == Player.PlayerState.Dead)
            {
                if (m_player.Cheered && m_controllerManager.GetButtonDownForObject("xButton", m_player.gameObject))
                {
                    m_drink.DrinkTheDrink(m_player);
                } 
                else if (m_player.CheeredByOther && m_controllerManager.GetButtonDownForObject("bButton", m_player.gameObject))
                {
                    m_player.CheeredByOther = false;
                    StartCoroutine(Cheering(false));
                }

                return;
            }

            m_poisonCooldown -= Time.deltaTime;
            
            // At most one action per frame; the else-if chain gives A priority over Y, then X,
            // then B.
            PlayerAction action = PlayerAction.None;

            if(m_controllerManager.GetButtonDownForObject("aButton", m_player.gameObject))
            {
                action = PlayerAction.Interact;
            }
            else if (m_controllerManager.GetButtonDownForObject("yButton", m_player.gameObject))
            {
                action = PlayerAction.Kill;
            }
            else if (m_controllerManager.GetButtonDownForObject("xButton", m_player.gameObject))
            {
                action = PlayerAction.Drink;
            }
            else if(m_controllerManager.GetButtonDownForObject("bButton", m_player.gameObject))
            {
                action = PlayerAction.Cheer;
            }
        
            switch (action)
            {
                case PlayerAction.Interact:
                    Interact();
                    break;
                case PlayerAction.Kill:
                    Kill();
                    break;
                case PlayerAction.Drink:
                    m_drink.DrinkTheDrink(m_player);
                    break;
                case PlayerAction.Cheer:
                    Cheer();
                    break;
            }
        }

        /// <summary>
        /// With nothing cheerable in range, a solo cheer plays and unblocks the player at the end.
        /// Otherwise the nearest target is cheered and this player stays blocked until the drink
        /// follow-up.
        /// </summary>
        private void Cheer()
        {
            if (m_cheerablesInRange.Count == 0)
            {
                StartCoroutine(Cheering(true));
            }
            else
            {
                // Nearest-target search; the map is known to be non-empty here, so
                // closestCheerable is set after the loop.
                float min = float.MaxValue;
                Cheerable closestCheerable = null;
                GameObject closestObject = null;
                foreach (var cheerable in m_cheerablesInRange)
                {
                    float distance =
                        Vector3.Distance(this.transform.position, cheerable.Key.transform.position);
                    if (distance < min)
                    {
                        closestCheerable = cheerable.Value;
                        min = distance;
                        closestObject = cheerable.Key;
                    }
                }

                // A non-solo cheer leaves this player blocked after the animation and sets
                // Cheered, so the next X press drinks.
                StartCoroutine(Cheering(false));
                // When the target is another player's PlayerInteraction, its Cheer blocks that
                // player and sets their CheeredByOther, so they must answer with B.
                closestCheerable.Cheer(m_player, 0);
                // Every Cheering objective is checked, so one cheer can satisfy any of them whose
                // target matches.
                foreach (var objective in m_player.objectives)
                {
                    if (objective.objectiveType == ObjectiveEnum.Cheering)
                    {
                        // if closestObject has a PlayerInteraction Component, it is a player and we need the parent object
                        if (closestObject.GetComponent<PlayerInteraction>() && closestObject.transform.parent != null)
                            closestObject = closestObject.transform.parent.gameObject;
                        // The match is by object identity with the objective's target; a miss
                        // leaves that objective unchanged.
                        if (closestObject.Equals(objective.playerToCheer))
                        {
                            m_player.CompleteObjectiveIfPossible(ObjectiveEnum.Cheering);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the player and fires the Cheer trigger, then waits for layer 0 to enter
        /// MarcelCheers and afterwards MarcelTalk. Waiting for MarcelCheers first stops the
        /// MarcelTalk check from passing at once if the animator was already in that state before
        /// the trigger took effect. If either state is never reached, the coroutine waits forever
        /// and Blocked stays set.
        /// </summary>
        private IEnumerator Cheering(bool solo)
        {
            m_player.Blocked = true;
            m_animator.SetTrigger("Cheer");
            while (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("MarcelCheers"))
            {
                yield return null;
            }
            while (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("MarcelTalk"))
            {
                yield return null;
            }

            // Only the solo cheer unblocks here; the shared cheer keeps the player blocked and
            // marks Cheered instead.
            if (!solo)
            {
                m_player.Cheered = true;
            }
            else
            {
                m_player.Blocked = false;
            }
        }

        /// <summary>
        /// Picks the entry with the smallest distance from this transform. min starts at
        /// float.MaxValue, so the first finite distance always replaces null, and on a tie the
        /// earlier entry is kept.
        /// </summary>
        private void Interact()
        {
            if (m_interactablesInRange.Count == 0)
            {
                return;
            }
            
            float min = float.MaxValue;
            Interactable closestInteractable = null;
            foreach (var interactable in m_interactablesInRange)
            {
                float distance =
                    Vector3.Distance(this.transform.position, interactable.Key.transform.position);
                if (distance < min)
                {
                    closestInteractable = interactable.Value;
                    min = distance;
                }
            }
            
            closestInteractable.Interact(m_player);
        }

        /// <summary>
        /// Ignores Y when nothing killable is in range or the cooldown is still running. Neither
        /// case touches the cooldown, so only a successful poison resets it.
        /// </summary>
        private void Kill()
        {
            if (m_killableInRange.Count == 0)
            {
                return;
            }
            
            // m_poisonCooldown counts down only in unblocked frames. With the default reset of 3,
            // poisoning again needs 3 seconds of unblocked time.
            if (m_poisonCooldown > 0)
                return;
            
            float min = float.MaxValue;
            // Stores the chosen target's position during the search, so the poison effect is
            // spawned where the target stood.
            Vector3 pos = Vector3.zero;
            Killable closestKillable = null;
            foreach (var killable in m_killableInRange)
            {
                float distance =
                    Vector3.Distance(this.transform.position, killable.Key.transform.position);
                if (distance < min)
                {
                    closestKillable = killable.Value;
                    min = distance;
                    pos = killable.Key.transform.position;
                }
            }
            
            closestKillable.Kill();
            Instantiate(poisonEffectPrefab, pos, Quaternion.identity);
            SFX.Instance.PlayGlobal(poisonSFXGroup);
            // Example: with a reset of 3, a poison at one moment allows the next after 3 more
            // seconds of unblocked frames.
            m_poisonCooldown = m_poisonCooldownReset;
        }

        /// <summary>
        /// GetComponentInParent searches the collider's object and then its parents, so one
        /// collider can enter several maps. The ContainsKey guards stop a repeated enter from the
        /// same GameObject, which Dictionary.Add would reject with an exception.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            var interactable = other.gameObject.GetComponentInParent<Interactable>();
            if (interactable != null && !m_interactablesInRange.ContainsKey(other.gameObject))
            {
                m_interactablesInRange.Add(other.gameObject, interactable);
            }

            var killable = other.gameObject.GetComponentInParent<Killable>();
            if (killable != null && !m_killableInRange.ContainsKey(other.gameObject))
            {
                m_killableInRange.Add(other.gameObject, killable);
            }
            
            var cheerable = other.gameObject.GetComponentInParent<Cheerable>();
            if (cheerable != null && !m_cheerablesInRange.ContainsKey(other.gameObject))
            {
                m_cheerablesInRange.Add(other.gameObject, cheerable);
            }
        }

        /// <summary>
        /// Removes by the same GameObject key used on enter, so leaving the trigger drops the
        /// object from every map it was in.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (m_interactablesInRange.ContainsKey(other.gameObject))
            {
                m_interactablesInRange.Remove(other.gameObject);
            }

            if (m_killableInRange.ContainsKey(other.gameObject))
            {
                m_killableInRange.Remove(other.gameObject);
            }
            
            if (m_cheerablesInRange.ContainsKey(other.gameObject))
            {
                m_cheerablesInRange.Remove(other.gameObject);
            }
        }

        /// <summary>
        /// Runs when another player or a Task_ForcePlayerCheer cheers this one. Both arguments are
        /// ignored; it blocks this player and sets CheeredByOther, so Update then waits for B.
        /// </summary>
        public void Cheer(Player player, float seconds)
        {
            m_player.Blocked = true;
            m_player.CheeredByOther = true;
        }
    }
}
