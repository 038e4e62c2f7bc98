/*
 * Makes a NavMeshAgent wander. A coroutine started in Start picks a random point with integer x
 * and z from -10 to 9 at y 0, then waits before choosing the next. Pressing N picks a new point at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
public class RandomNav : MonoBehaviour
{

    NavMeshAgent agent;

    // Start is called before the first frame update
    public void Start()
    {
        agent = GetComponent<NavMeshAgent>();

        StartCoroutine(walking());
    }

    // Update is called once per frame
    public void Update()
    {
        
        
        // This manual target holds only until the coroutine's current wait ends and it picks its
        // own point.
        if (Input.GetKeyDown(KeyCode.N))
        {
            int minx = -10;
            int maxx = 10;

            int minz = -10;
            int maxz = 10;

            float x = UnityEngine.Random.Range(minx, maxx);
            float z = UnityEngine.Random.Range(minz, maxz);
            agent.destination = new Vector3(x, 0, z);
        }
    }

    IEnumerator walking()
    {
        while(true) {

            int minx = -10;
            int maxx = 10;

            int minz = -10;
            int maxz = 10;

            float x = UnityEngine.Random.Range(minx, maxx);
            float z = UnityEngine.Random.Range(minz, maxz);
            agent.destination = new Vector3(x, 0, z);

            // The float Random.Range includes both ends, so waits run from 0 to 5 seconds. A wait
            // of 0 retargets on the next frame.
            float seconds = UnityEngine.Random.Range(0f, 5f);
            
            yield return new WaitForSeconds(seconds);
        }
    }
}
