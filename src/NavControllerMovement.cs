using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Test mover that steers a NavMeshAgent with Unity's legacy input axes.
/// </summary>
public class NavControllerMovement : MonoBehaviour
{
    NavMeshAgent agent;
    // Start is called before the first frame update
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    // Update is called once per frame
    void Update()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        Vector3 moveDir = new Vector3(horizontal, 0, vertical);
        agent.destination = gameObject.transform.position + moveDir;
    }
}
