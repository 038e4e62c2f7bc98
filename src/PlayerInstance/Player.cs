/*
 * Holds one player's state and objectives. InitObjectives fetches this controller index's
 * objectives from the ObjectiveManager that Start looks up, so it has to run after Start.
 * CompleteObjectiveIfPossible then marks the first open objective of a given type done.
 */
using UnityEngine;
using InputSystem;

namespace PlayerInstance
{
    public class Player : MonoBehaviour
    {

        [SerializeField]
        private ControllerManager m_controllerManager;
        [SerializeField]
        private ObjectiveManager m_objectiveManager;

        public PlayerState CurrentPlayerState;
        public bool Blocked;
        public bool Cheered;
        public bool CheeredByOther;
        public int ControllerIndex;

        public ObjectiveData[] objectives;

        public enum PlayerState
        {
            Alive,
            Dead
        }

        // Start is called before the first frame update
        void Start()
        {
            Blocked = false;
            CurrentPlayerState = PlayerState.Alive;
            m_objectiveManager = FindObjectOfType<ObjectiveManager>();
        }

        public void InitObjectives() {
            objectives = m_objectiveManager.GetObjectivesForPlayer(ControllerIndex);
        }

        /// <summary>
        /// Returns true after completing at most one objective per call. Returns false when
        /// objectives are unset or none qualifies.
        /// </summary>
        public bool CompleteObjectiveIfPossible(ObjectiveEnum objectiveType) {
            if (objectives != null)
            {
                for (int i = 0; i < objectives.Length; i++)
                {
                    if (!objectives[i].completed && objectives[i].objectiveType == objectiveType)
                    {
                        float currentTime = Timeline.Instance.clockTime;
                        // Time-based objectives need the clock strictly between start and end:
                        // with start 600 and end 660, a clock of 600 does not count, but 601 does.
                        if (!objectives[i].timeBased ||(objectives[i].startTime < currentTime && objectives[i].endTime > currentTime))
                        {
                            objectives[i].completed = true;
                            objectives[i].uiObjective.Complete();
                            Debug.Log("Player completed objective " + objectiveType);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
