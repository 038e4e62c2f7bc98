/*
 * Moves the glass with its owner's left stick, keeps it inside the main camera's view and fixes
 * its local depth.
 */
using InputSystem;
using PlayerInstance;
using UnityEngine;

public class MagnifyingGlass : MonoBehaviour
{
    public GameObject gameObjectForInput;
    public ControllerManager controllerManager;
    public float speed=1;

    void Update()
    {
        float hor = controllerManager.GetAxisForObject("leftStickX", gameObjectForInput);
        float ver = controllerManager.GetAxisForObject("leftStickY", gameObjectForInput);

        Vector3 input = new Vector3(hor, ver, 0);

        transform.Translate(input * Time.deltaTime * speed);

        // Each controller index adds 0.005 to the local z, so glasses of different players sit at
        // different depths: index 2 gives 1.01.
        float localOffset = 0.005f * gameObjectForInput.GetComponent<Player>().ControllerIndex;
        var pos = Camera.main.WorldToViewportPoint(transform.position);
        pos.x= Mathf.Clamp(pos.x,0.0f,1.0f);
        pos.y= Mathf.Clamp(pos.y,0.0f,1.0f);
        transform.position = Camera.main.ViewportToWorldPoint(pos);
        transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y
                                    ,1.0f+localOffset);
    }
}
