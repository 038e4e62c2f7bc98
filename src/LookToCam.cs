using UnityEngine;

public class LookToCam : MonoBehaviour
{
     // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Keeps a fixed world rotation every frame, whatever the parent's rotation is.
        transform.rotation = Quaternion.Euler( 0, 0, -1);
    }
}
