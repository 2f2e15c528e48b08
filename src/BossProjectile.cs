/*
 * A component whose Start and Update do nothing.
 */
using UnityEngine;

public class BossProjectile : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
