/*
 * Removes its own object 0.7 s after it starts, so each spawned effect cleans itself up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossDeathVFX : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Disappear());
    }

    private IEnumerator Disappear()
    {
        yield return new WaitForSeconds(.7f);
        Destroy(gameObject);
    }
}
