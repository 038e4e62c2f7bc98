/*
 * Turns the hour, minute and second hands to the shared timeline's clock time shifted by offset,
 * and plays one sound from hourSFXCategory each time that time crosses a full hour.
 */
using UnityEngine;
using UnityEngine.PlayerLoop;

public class Clock : MonoBehaviour
{
    static public float offset = 68400f; // 19:00

    public UnityEngine.Audio.AudioMixerGroup hourSFXCategory;

    public Transform hours;
    public Transform minutes;
    public Transform seconds;

    private float lastClockTime;

	void Start()
    {
    }

	void Update()
    {
        RotateClockHands();

        // Play ticks every full hour
        int lastHours = (int)(lastClockTime / 3600);
        int currentHours = (int)(Timeline.Instance.clockTime / 3600);
        // Whole hours are compared without offset, which is itself a whole number of hours;
        // several hours passing in one frame give one chime.
        if (currentHours > lastHours)
        {
            if (hourSFXCategory != null)
            {
                SFX.Instance.PlayAtPosition(hourSFXCategory, this.transform.position);
            }
            else
            {
                Debug.LogWarning("category of the Clock hour sound not set.");
            }
        }
        lastClockTime = Timeline.Instance.clockTime;
    }
    



    void RotateClockHands()
    {
        var clockTime = offset + Timeline.Instance.clockTime;


        // One full turn per 12 hours; at clock time 0 the angle is -360 * 68400 / 43200 = -570
        // degrees, the same as -210, pointing at seven.
        hours.transform.rotation
            = Quaternion.Euler (0, 0, -360f * (clockTime / (12*60 * 60)));

        minutes.transform.rotation
            = Quaternion.Euler (0, 0, -360f * (clockTime / (1*60 * 60)));

        seconds.transform.rotation
            = Quaternion.Euler (0, 0, -360f * (clockTime / (1*60)));
    }
}
