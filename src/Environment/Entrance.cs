/*
 * Lets players and NPCs enter at this transform until the timeline closes it minutesOpenDoors
 * after the start. While it is open, on each frame any connected controller pressing the
 * configured button joins as an unused player object, and NPCs appear at random intervals. After
 * closing, the static once flag lets only the first entrance to notice spawn all remaining NPCs,
 * and Init clears that flag for every entrance.
 */
using InputSystem;
using PlayerInstance;
using UnityEngine;

namespace Environment
{
    public class Entrance : MonoBehaviour
    {
        [SerializeField] private string m_controllerInputButton;
        [SerializeField] private SpriteRenderer m_rendererButton;

        [SerializeField] private ControllerManager m_controllerManager;
        [SerializeField] private PrefabManager m_prefabManager;

        /// <summary>
        /// Passed as minutes with zero hours, so 15 closes the entrance once clock time exceeds 900
        /// seconds.
        /// </summary>
        [SerializeField] private float minutesOpenDoors = 15.0f;

        private bool closed = false;
        /// <summary>
        /// One time flag to determine if the spawn of the other remaining people is only called once.
        /// </summary>
        private static bool once = false;
        private float minTimeNpcSpawn = 1.0f;
        private float nextTimeNpcSpawn = 0.0f;
        private float lastTimeNpcSpawn = 0.0f;

        public void Init()
        {
            once = false;
        }

        private void Start()
        {
            // pre-determine the first npc time
            nextTimeNpcSpawn += UnityEngine.Random.Range(0, minTimeNpcSpawn);
            Timeline.Instance.AddTimelineEvent(0, minutesOpenDoors, CloseEntrance);
            m_prefabManager.RegisterEntrance(this.transform);
        }

        private void CloseEntrance() {
            this.closed = true;
            // Clears the button sprite once players can no longer join.
            this.m_rendererButton.sprite = null;
        }
        
        private void Update()
        {
            if (!closed) {
                SpawnPlayers();
                SpawnNpcs();
            }
            else if(!once)
            {
                once = true;
                // Spawn all NPCs that are not in use -> all people that did not want to join the party
                m_prefabManager.SpawnAllOtherNpcs();
            }
        }

        private void SpawnPlayers() {
            // Slots with an empty name are skipped; Unity leaves such entries in the joystick list
            // for unplugged controllers.
            for (int i = 0; i < Input.GetJoystickNames().Length; ++i)
            {
                if (!string.IsNullOrEmpty(Input.GetJoystickNames()[i]))
                {
                    if (m_controllerManager.GetButtonDownForIndex(m_controllerInputButton, i))
                    {
                        if (!m_controllerManager.IsRegistered(i))
                        {
                            var joinedPlayer = m_prefabManager.GetRandomNotUsedObjectPlayer(this.transform.position,
                                this.transform.rotation);

                            // When no player object is returned, the press is ignored and the
                            // controller stays unregistered, so a later press can try again.
                            if (joinedPlayer != null)
                            {
                                m_controllerManager.RegisterPlayer(joinedPlayer, i);
                                joinedPlayer.GetComponent<Player>().ControllerIndex = i;
                            }
                        }
                    }
                }
            }
        }

        private void SpawnNpcs() {
            lastTimeNpcSpawn += Time.deltaTime;

            if (lastTimeNpcSpawn >= nextTimeNpcSpawn)
            {
                lastTimeNpcSpawn = 0.0f;
                // After the first wait of 0 to 1 seconds set in Start, each gap is between 1 and 2
                // seconds of scaled game time.
                nextTimeNpcSpawn = minTimeNpcSpawn + UnityEngine.Random.Range(0, minTimeNpcSpawn);
                m_prefabManager.GetRandomNotUsedObjectNpc(this.transform.position,
                                this.transform.rotation);
            }
        }
    }
}
