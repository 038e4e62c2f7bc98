/*
 * ScriptableObject that spawns player and NPC instances, each dressed in a unique character-prefab
 * and hat pair drawn at random from a pool of every prefab-hat combination. Runtime fields are
 * NonSerialized, and Init resets them for a new session. After that, entrances are registered and
 * players are spawned. SpawnAllOtherNpcs then fills the scene with NPCs from the remaining pool
 * and passes every spawned object to ObjectiveManager. NPC draws always leave enough pairs for up
 * to four players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerInstance
{
    [CreateAssetMenu(menuName = "ScriptableObject/PrefabManager")]
    public class PrefabManager : ScriptableObject
    {
        [SerializeField] private GameObject m_playerPrefab;
        [SerializeField] private GameObject m_npcPrefab;
        [SerializeField] private List<GameObject> m_characterPrefabs;
        [SerializeField] private List<Sprite> m_hats;
        [NonSerialized]
        private List<Combination> m_freeCombinations;

        [NonSerialized] private List<Transform> m_entrances = new List<Transform>();
        [NonSerialized] private int instantiatedPlayers;
        [NonSerialized] private int instantiatedNPCs;
        /// <summary>
        /// Upper limit on how many NPCs may be spawned in one session.
        /// </summary>
        [SerializeField] private int m_numberOfNpcSpawns = 30;
        /// <summary>
        /// Holds players and NPCs alike; m_instantiatedPlayers holds players only.
        /// </summary>
        [NonSerialized] private List<GameObject> m_instantiatedObjects = new List<GameObject>();
        [NonSerialized] private List<GameObject> m_instantiatedPlayers = new List<GameObject>();

        public void Init()
        {
            // Setting the pool to null forces the next draw to rebuild every pair, so earlier
            // draws do not carry over.
            m_freeCombinations = null;
            instantiatedPlayers = 0;
            instantiatedNPCs = 0;
            m_entrances = new List<Transform>();
            m_instantiatedObjects = new List<GameObject>();
            m_instantiatedPlayers = new List<GameObject>();
            playerInstancesCreation = new List<PlayerCreationInfo>();

        }
        public void RegisterEntrance(Transform entrance)
        {
            m_entrances.Add(entrance);
        }

        public List<GameObject> GetAllInstantiatedObjects()
        {
            return m_instantiatedObjects;
        }

        public List<GameObject> GetAllPlayerObjects()
        {
            return m_instantiatedPlayers;
        }

        [NonSerialized] private List<PlayerCreationInfo> playerInstancesCreation = new List<PlayerCreationInfo>();

        private class Combination
        {
            public GameObject CharacterPrefab;
            public Sprite Hat;
        }

        public struct PlayerCreationInfo
        {
            public GameObject CharacterPrefab;
            public GameObject PlayerInstance;
            public Sprite Hat;
        }

        public List<PlayerCreationInfo> GetPlayerInstancesCreations()
        {
            return playerInstancesCreation;
        }

        /// <summary>
        /// Returns null once the pool is empty. The character prefab is parented with
        /// worldPositionStays false, so it sits at the player instance's origin. That prefab must
        /// carry SetDatHatUp.
        /// </summary>
        public GameObject GetRandomNotUsedObjectPlayer(Vector3 startPosition, Quaternion startRotation)
        {
            Combination comb = GetFreeCombination(false);

            GameObject instance = null;
            
            if (comb != null)
            {
                instantiatedPlayers++;
                instance = Instantiate(m_playerPrefab, startPosition, startRotation);
                GameObject char_instance = Instantiate(comb.CharacterPrefab, Vector3.zero, Quaternion.identity);
                char_instance.transform.SetParent(instance.transform, false);
                char_instance.GetComponent<SetDatHatUp>().SetHat(comb.Hat);
                m_instantiatedObjects.Add(instance);
                m_instantiatedPlayers.Add(instance);
                playerInstancesCreation.Add(new PlayerCreationInfo {
                    CharacterPrefab = comb.CharacterPrefab,
                    Hat = comb.Hat,
                    PlayerInstance = instance
                });
            }
            return instance;
        }
        
        /// <summary>
        /// Returns null once the NPC cap is reached or when the only pairs left are those held back
        /// for players.
        /// </summary>
        public GameObject GetRandomNotUsedObjectNpc(Vector3 startPosition, Quaternion startRotation)
        {
            if (instantiatedNPCs < m_numberOfNpcSpawns)
            {
                Combination comb = GetFreeCombination(true);

                GameObject instance = null;

                if (comb != null)
                {
                    instantiatedNPCs++;
                    instance = Instantiate(m_npcPrefab, startPosition, startRotation);

                    GameObject char_instance = Instantiate(comb.CharacterPrefab, Vector3.zero, Quaternion.identity);
                    char_instance.transform.SetParent(instance.transform, false);
                    char_instance.GetComponent<SetDatHatUp>().SetHat(comb.Hat);

                    m_instantiatedObjects.Add(instance);
                }

                return instance;
            }
            

            return null;
        }

        public void SpawnAllOtherNpcs()
        {
            // Needs at least one registered entrance and an already-built pool. The loop condition
            // matches GetFreeCombination's reserve test, so each pass spawns one NPC and the loop
            // ends. Example: with 2 players spawned and 10 pairs left, it spawns 8 NPCs if the cap
            // allows.
            while (m_numberOfNpcSpawns > instantiatedNPCs && m_freeCombinations.Count > 4 - instantiatedPlayers)
            {
                Transform t = m_entrances[UnityEngine.Random.Range(0, m_entrances.Count)];

                GetRandomNotUsedObjectNpc(t.position, t.rotation);
            }
            
            FindObjectOfType<ObjectiveManager>().AddPlayerObjectives(m_instantiatedObjects, m_instantiatedPlayers);
        }

        private Combination GetFreeCombination(bool npc)
        {
            if (m_freeCombinations == null)
            {
                m_freeCombinations = new List<Combination>();

                foreach (var prefab in m_characterPrefabs)
                {
                    foreach (var hat in m_hats)
                    {
                        m_freeCombinations.Add(new Combination
                        {
                            Hat = hat,
                            CharacterPrefab = prefab
                        });
                    }
                }
            }

            // Holds back 4 - instantiatedPlayers pairs for players. For example, after 1 player,
            // NPC draws are refused once 3 or fewer pairs remain.
            if (npc && m_freeCombinations.Count <= 4 - instantiatedPlayers)
            {
                return null;
            }

            // The integer Random.Range excludes its maximum. On an empty pool it returns 0, the
            // Count check fails and null is returned.
            int rand = UnityEngine.Random.Range(0, m_freeCombinations.Count);
            Combination c = null;
            if (m_freeCombinations.Count > rand)
            {
                c = m_freeCombinations[rand];
                // Removing the drawn pair keeps every spawned character-hat look unique.
                m_freeCombinations.RemoveAt(rand);
            }

            return c;
        }
    }
}
