/*
 * Serializable snapshot of one gamepad: four stick axes, a single trigger axis, and flags for the
 * bumpers, face buttons and Start, editable in the Unity inspector.
 */
using JetBrains.Annotations;
using XInputDotNetPure;
using UnityEngine;

namespace InputSystem
{
    [System.Serializable]
    public struct ControllerInput
    {
        public float leftStickX;
        public float leftStickY;
        public float rightStickX;
        public float rightStickY;
        public float triggerAxis;
        public bool leftBumper;
        public bool rightBumper;
        public bool aButton;
        public bool bButton;
        public bool xButton;
        public bool yButton;
        public bool startButton;
        
    }
}
