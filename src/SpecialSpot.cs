/*
 * Component that carries a chance value, default 1; its Start and Update are empty.
 */
using UnityEngine;

public class SpecialSpot : MonoBehaviour
{
    public float chance = 1.0f;

    void Start()
    { 
    }   

    void Update()
    {
        
    }
}
