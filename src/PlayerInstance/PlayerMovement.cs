/*
 * Moves one player's NavMeshAgent from the left stick while the player is alive and unblocked, and
 * keeps the animator's walking flag in step. A blocked player is held in place by retargeting the
 * agent to its own position, and a dead player is left untouched. The class also provides a timed
 * rumble coroutine and spawns a magnifying glass under the main camera that reads this player's
 * controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using XInputDotNetPure;

namespace PlayerInstance
{
    public class PlayerMovement : MonoBehaviour
    {
        [SerializeField] private NavMeshAgent m_agent;
        [SerializeField] private InputSystem.ControllerManager m_controllerManager;
        [SerializeField] private Player m_player;
        [SerializeField] private Animator m_animator;

        [SerializeField] private GameObject m_magnifiyingGlass;
        
        private void Start()
        {
            // Overwrites the inspector Animator with the first one found under this object.
            m_animator = GetComponentInChildren<Animator>();
        }

        private void Update()
        {
            if (m_player.CurrentPlayerState == Player.PlayerState.Alive)
            {
                if (!m_player.Blocked)
                {
                    float horizontal = m_controllerManager.GetAxisForObject("leftStickX", gameObject); 
                    float vertical = m_controllerManager.GetAxisForObject("leftStickY", gameObject);

                    Vector3 moveDir = new Vector3(horizontal, 0, vertical);
                    // Any non-zero stick input sets a target one stick vector ahead. For example,
                    // stick (1, 0) aims one unit along +x from the current position, and the
                    // target is renewed every frame so walking continues.
                    if (moveDir.magnitude > 0.0f)
                    {
                        m_animator.SetBool("walking", true);
                        m_agent.destination = gameObject.transform.position + moveDir;
                    }
                    else
                    {
                        m_animator.SetBool("walking", false);
                    }
                }
                else
                {
                    m_agent.destination = this.transform.position; //Somehow setting the destination to the current position reset the path, so that the player does freeze on spot / around the interactable
                    m_animator.SetBool("walking", false);
                }
            }
        }
        
        /// <summary>
        /// Rumbles both motors at quarter strength for the given seconds and then stops them;
        /// ControllerIndex is cast directly to PlayerIndex.
        /// </summary>
        private IEnumerator VibrateForSeconds(float seconds)
        {
            GamePad.SetVibration((PlayerIndex)m_player.ControllerIndex, 0.25f, 0.25f);
            yield return new WaitForSeconds(seconds);
            GamePad.SetVibration((PlayerIndex)m_player.ControllerIndex, 0, 0);
        }
        
        /// <summary>
        /// The glass is parented to the main camera and placed one unit in front of it. It reads
        /// input as this GameObject through the same controller manager.
        /// </summary>
        public void SpawnMagnifyingGlass()
        {
            GameObject go = Instantiate(m_magnifiyingGlass, Camera.main.transform);
            var mg = go.GetComponent<MagnifyingGlass>();
            mg.gameObjectForInput = gameObject;
            mg.controllerManager = m_controllerManager;
            
            mg.transform.localPosition = new Vector3(0, 0, 1);
        }
    }
}
