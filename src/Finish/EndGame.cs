/*
 * At scene start, the controller manager is marked uninitialized and the prefab manager and
 * entrance are set up. Start schedules SaveGame on the timeline at hour 5, minute 0. SaveGame
 * blocks every player found in the scene and builds one PlayerData each: objectives by controller
 * index, plus character, hat and death state from the matching creation info. It then stores the
 * list in the FinishData asset and loads the WinScreen scene, so that scene can read the results.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Finish
{
	public class EndGame : MonoBehaviour
	{
		[SerializeField] PlayerInstance.PrefabManager m_prefabManager;
		[SerializeField] ObjectiveManager m_objectiveManager;
		[SerializeField] FinishData m_finishData;
		[SerializeField] InputSystem.ControllerManager m_controllerManager;
		[SerializeField] Environment.Entrance m_entrance;

		private void Awake()
		{
			// With Initialized false, the next ControllerManager call that checks it runs Init
			// again, which clears all player-to-controller assignments.
			m_controllerManager.Initialized = false;
			m_prefabManager.Init();
			m_entrance.Init();
		}

		private void Start()
		{
			Timeline.Instance.AddTimelineEvent(5, 0, SaveGame);
		}

		void SaveGame()
		{
			m_finishData.PlayerDatas = new List<FinishData.PlayerData>();
			var players = Object.FindObjectsOfType<PlayerInstance.Player>();
			foreach (var player in players)
			{
				player.Blocked = true;
				var playerData = new FinishData.PlayerData();
				playerData.ControllerIndex = player.ControllerIndex;
				playerData.Objectives = m_objectiveManager.GetObjectivesForPlayer(playerData.ControllerIndex);
				foreach (var playerCreationInfo in m_prefabManager.GetPlayerInstancesCreations())
				{
					// If no creation info matches this player, Character and Hat stay null and
					// PlayerKilled stays false.
					if (playerCreationInfo.PlayerInstance.Equals(player.gameObject))
					{
						playerData.Character = playerCreationInfo.CharacterPrefab;
						playerData.Hat = playerCreationInfo.Hat;
						playerData.PlayerKilled = player.CurrentPlayerState == PlayerInstance.Player.PlayerState.Dead;
						break;
					}
				}
				m_finishData.PlayerDatas.Add(playerData);
			}
			SceneManager.LoadScene("WinScreen");
		}
	}
	
	[CreateAssetMenu(menuName = "ScriptableObject/FinishData")]
	public class FinishData : ScriptableObject 
	{
		/// <summary>
		/// Contains Data for one Player
		/// </summary>
		[System.Serializable]
		public struct PlayerData
		{
			public Sprite Hat;
			public GameObject Character;
			public int ControllerIndex;
			public ObjectiveData[] Objectives;
			public bool PlayerKilled;
		}
		
		/// <summary>
		/// Contains the data of every player at the end of the game
		/// </summary>
		public List<PlayerData> PlayerDatas;
	} 
}
