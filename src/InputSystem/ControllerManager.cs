using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InputSystem
{
	[CreateAssetMenu(menuName = "ScriptableObject/ControllerManager")]
	public class ControllerManager : ScriptableObject
	{
		//Contains the index of the controller and a string with the name of the controller
		[NonSerialized]  Dictionary<int, string> m_indexControllerNameDictionary; 
		//Array that will hold the inputs of the registered controllers
		[NonSerialized]  ControllerInput[] m_controllerInputs;
		//Dictionary that contains the GameObject and the index to the controller it is assigned to
		[NonSerialized]  Dictionary<GameObject, int> m_playercontrollerDictionary; 
		//index of the next controller available
		[NonSerialized]  int m_nextControllerAvailable; 
		//last time the inputs were updated
		[NonSerialized]  float m_lastTimeInputUpdate; 
		//Interval in between controller checks
		[NonSerialized]  float m_controllerCheckInterval = 1f; 
		[NonSerialized]  public bool Initialized = false;
		[NonSerialized]  MonoBehaviour m_monoBehaviour;

		void Init()
		{
			m_lastTimeInputUpdate = -1;
			m_nextControllerAvailable = -1;
			m_indexControllerNameDictionary = new Dictionary<int, string>();
			m_playercontrollerDictionary = new Dictionary<GameObject, int>();
			// There are only four input slots, and UpdateInputs fills only the slots whose index
			// is currently connected.
			m_controllerInputs = new ControllerInput[4];
			m_monoBehaviour.StartCoroutine(ControllerCheck());
			Initialized = true;
		}

		/// <summary>
		/// Updates the other contained inputs from the connected controllers.
		/// </summary>
		private void UpdateInputs()
		{
			for (int i = 0; i < m_controllerInputs.Length; i++)
			{
				if (m_indexControllerNameDictionary.ContainsKey(i) == false)
				{
					continue;
				}
				ControllerInput input = new ControllerInput();
				// Input Manager axis names must follow the pattern "controller_<index>_<name>".
				// For example, controller 2's A button is "controller_2_aButton".
				input.leftStickX = Input.GetAxis(m_indexControllerNameDictionary[i] + "leftStickX"); // Axis
				input.leftStickY = Input.GetAxis(m_indexControllerNameDictionary[i] + "leftStickY"); // Axis
				input.rightStickX = Input.GetAxis(m_indexControllerNameDictionary[i] + "rightStickX"); // Axis
				input.rightStickY = Input.GetAxis(m_indexControllerNameDictionary[i] + "rightStickY"); // Axis
				input.triggerAxis = Input.GetAxis(m_indexControllerNameDictionary[i] + "triggerAxis"); // Axis
				input.leftBumper = Input.GetButton(m_indexControllerNameDictionary[i] + "leftBumper"); // Button
				input.rightBumper = Input.GetButton(m_indexControllerNameDictionary[i] + "rightBumper"); // Button
				input.aButton = Input.GetButton(m_indexControllerNameDictionary[i] + "aButton"); // Button
				input.bButton = Input.GetButton(m_indexControllerNameDictionary[i] + "bButton"); // Button
				input.xButton = Input.GetButton(m_indexControllerNameDictionary[i] + "xButton"); // Button
				input.yButton = Input.GetButton(m_indexControllerNameDictionary[i] + "yButton"); // Button
				input.startButton = Input.GetButton(m_indexControllerNameDictionary[i] + "startButton"); // Button
				
				m_controllerInputs[i] = input;
			}
		}

		/// <summary>
		/// This coroutine polls connections once per interval by starting a new copy of itself on
		/// m_monoBehaviour. It stops if that host object is destroyed.
		/// </summary>
		private IEnumerator ControllerCheck()
		{
			string[] controllerNames = Input.GetJoystickNames();

			if (controllerNames.Length > 0)
			{
				// Only the four input slots are polled; a gamepad beyond them is not taken.
				for (int i = 0; i < controllerNames.Length && i < m_controllerInputs.Length; i++)
				{
					if (String.IsNullOrEmpty(controllerNames[i]) == false)
					{
						if (m_indexControllerNameDictionary.ContainsKey(i) == false)
						{
							Debug.Log("Controller " + i + " is connected using: " + controllerNames[i]);
							m_indexControllerNameDictionary.Add(i, "controller_" + i + "_");
							// Only the first controller found while none is pending becomes the
							// next one to hand out.
							if (m_nextControllerAvailable == -1)
							{
								m_nextControllerAvailable = i;
							}
						}
					}
					else
					{
						if (m_indexControllerNameDictionary.ContainsKey(i))
						{
							//There's no controller detected at this index (anymore).  
							Debug.Log("Controller: " + i + " is disconnected.");
							m_indexControllerNameDictionary.Remove(i);
						}
					}
				}
			}
			
			yield return new WaitForSeconds(m_controllerCheckInterval);
			m_monoBehaviour.StartCoroutine(ControllerCheck());
		}

		/// <summary>
		/// Returns the inputs of the controller assigned to the player.
		/// The inputs get updated when the current time is past the last update time.
		/// </summary>
		public ControllerInput GetInputsForObject(GameObject player)
		{
			if (Time.time > m_lastTimeInputUpdate)
			{
				UpdateInputs();
			}

			ControllerInput inputReturn = new ControllerInput();
			
			//Check if this player is already registered to a controller in the dictionary
			//and if this controller is still connected.
			int controllerIndex = -1;
			if (m_playercontrollerDictionary.TryGetValue(player, out controllerIndex) &&
			    m_indexControllerNameDictionary.ContainsKey(controllerIndex))
			{
				inputReturn = m_controllerInputs[controllerIndex];
			}
			else
			{
				// An unregistered or disconnected player gets a default ControllerInput this call
				// and tries to claim a controller for later calls.
				RegisterPlayer(player);
			}

			return inputReturn;
		}
		
		/// <summary>
		/// Returns if the Button that calls this method has just been pressed.
		/// Checks if the controller is registered or not and if the button is pressed.
		/// </summary>
		public bool GetButtonDownForObject(string button, GameObject player)
		{
			//Check if this player is already registered to a controller in the dictionary
			//and if this controller is still connected.
			int controllerIndex = -1;
			if (m_playercontrollerDictionary.TryGetValue(player, out controllerIndex) &&
			    m_indexControllerNameDictionary.ContainsKey(controllerIndex))
			{
				return Input.GetButtonDown(m_indexControllerNameDictionary[controllerIndex] + button);
			}

			RegisterPlayer(player);
			return false;
		}
		
		/// <summary>
		/// Returns if the Button that calls this method has just been released.
		/// Checks if the controller is registered or not and if the button is released.
		/// </summary>
		public bool GetButtonUpForObject(string button, GameObject player)
		{
			//Check if this player is already registered to a controller in the dictionary
			//and if this controller is still connected.
			int controllerIndex = -1;
			if (m_playercontrollerDictionary.TryGetValue(player, out controllerIndex) &&
			    m_indexControllerNameDictionary.ContainsKey(controllerIndex))
			{
				return Input.GetButtonUp(m_indexControllerNameDictionary[controllerIndex] + button);
			}

			RegisterPlayer(player);
			return false;
		}
		
		/// <summary>
		/// Returns if the Button that calls this method is pressed or not.
		/// Checks if the controller is registered or not and if the button is pressed.
		/// </summary>
		public bool GetButtonForObject(string button, GameObject player)
		{
			//Check if this player is already registered to a controller in the dictionary
			//and if this controller is still connected.
			int controllerIndex = -1;
			if (m_playercontrollerDictionary.TryGetValue(player, out controllerIndex) &&
			    m_indexControllerNameDictionary.ContainsKey(controllerIndex))
			{
				return Input.GetButton(m_indexControllerNameDictionary[controllerIndex] + button);
			}

			RegisterPlayer(player);
			return false;
		}

		/// <summary>
		/// Returns the current axis value for the corresponding axis in the given index controller.
		/// Checks if the controller is registered or not and if the button is pressed.
		/// </summary>
		public float GetAxisForObject(string axis, GameObject player)
		{
			//Check if this player is already registered to a controller in the dictionary
			//and if this controller is still connected.
			int controllerIndex = -1;
			if (m_playercontrollerDictionary.TryGetValue(player, out controllerIndex) &&
			    m_indexControllerNameDictionary.ContainsKey(controllerIndex))
			{
				return Input.GetAxis(m_indexControllerNameDictionary[m_playercontrollerDictionary[player]] + axis);
			}

			RegisterPlayer(player);
			return 0f;
		}

		/// <summary>
		/// Check if the button has just been pressed in the given index controller.
		/// </summary>
		public bool GetButtonDownForIndex(string button, int index)
		{
			if (Initialized == false)
			{
				// Any MonoBehaviour in the scene is borrowed to host the polling coroutine.
				m_monoBehaviour = GameObject.FindObjectOfType<MonoBehaviour>().GetComponent<MonoBehaviour>();
				Init();
			}
			
			return m_indexControllerNameDictionary.ContainsKey(index) && Input.GetButtonDown(m_indexControllerNameDictionary[index] + button);
		}
		
		/// <summary>
		/// Check if the button has just been released in the given index controller.
		/// </summary>
		public bool GetButtonUpForIndex(string button, int index)
		{
			if (Initialized == false)
			{
				m_monoBehaviour = GameObject.FindObjectOfType<MonoBehaviour>().GetComponent<MonoBehaviour>();
				Init();
			}
			
			return m_indexControllerNameDictionary.ContainsKey(index) && Input.GetButtonUp(m_indexControllerNameDictionary[index] + button);
		}
		
		/// <summary>
		/// Check if the button is currently pressed in the given index controller.
		/// </summary>
		public bool GetButtonForIndex(string button, int index)
		{
			if (Initialized == false)
			{
				m_monoBehaviour = GameObject.FindObjectOfType<MonoBehaviour>().GetComponent<MonoBehaviour>();
				Init();
			}
			
			return m_indexControllerNameDictionary.ContainsKey(index) && Input.GetButton(m_indexControllerNameDictionary[index] + button);
		}

		/// <summary>
		/// Returns the current axis value for the corresponding axis in the given index controller.
		/// </summary>
		public float GetAxisForIndex(string axis, int index)
		{
			if (Initialized == false)
			{
				m_monoBehaviour = GameObject.FindObjectOfType<MonoBehaviour>().GetComponent<MonoBehaviour>();
				Init();
			}
			
			return m_indexControllerNameDictionary.ContainsKey(index) ? Input.GetAxis(m_indexControllerNameDictionary[index] + axis) : 0f;
		}
		
		/// <summary>
		/// Set the last controller currently available to the given player
		/// </summary>
		public void RegisterPlayer(GameObject p)
		{
			if (Initialized == false)
			{
				m_monoBehaviour = p.GetComponent<MonoBehaviour>();
				Init();
			}

			// When no controller is free, the player stays unregistered and retries on its next
			// input query.
			if (m_nextControllerAvailable != -1)
			{
				// A player whose controller was disconnected is moved to the free one.
				m_playercontrollerDictionary[p] = m_nextControllerAvailable;
				m_nextControllerAvailable = GetNextAvailableController();
			}
		}
		
		/// <summary>
		/// Set the controller at the supplied index to the given player
		/// </summary>
		public void RegisterPlayer(GameObject p, int index)
		{
			if (Initialized == false)
			{
				m_monoBehaviour = p.GetComponent<MonoBehaviour>();
				Init();
			}
			m_playercontrollerDictionary.Add(p, index);
			m_nextControllerAvailable = GetNextAvailableController();
		}

		/// <summary>
		/// Check if there is any more controllers unregistered in the game.
		/// </summary>
		int GetNextAvailableController()
		{
			// This returns the lowest of the four joystick slots not assigned to any player, or -1
			// when every slot is taken.
			string[] controllerNames = Input.GetJoystickNames();
			//Check for the next controller available for any future player
			for (int i = 0; i < controllerNames.Length && i < m_controllerInputs.Length; i++)
			{
				if (m_playercontrollerDictionary.ContainsValue(i) == false)
				{
					return i;
				}
			}
			//Returns -1 if there is no more controllers available
			return -1;
		}

		/// <summary>
		/// Check if this controller index is registered and assigned
		/// to any player in the game.
		/// </summary>
		public bool IsRegistered(int controllerIndex)
		{
			return m_playercontrollerDictionary.ContainsValue(controllerIndex);
		}
	}
}
