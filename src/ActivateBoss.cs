/*
 * Runs a one-shot boss trigger. When an object tagged Player enters this trigger, it spawns the
 * boss prefab at the spawn point and shows the health bar, wired to the new boss's BossAI. It then
 * deactivates itself so it cannot fire again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivateBoss : MonoBehaviour
{
    [SerializeField] private GameObject boss;
    [SerializeField] private GameObject bossDoor;
    [SerializeField] private Transform spawnLocation;
    [SerializeField] private GameObject bossHealthBar;

    private GameObject playerTarget;

    private void Start()
    {
        // The bar stays hidden until a boss exists for it to read.
        bossHealthBar.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Debug.Log("Player Entered");
            playerTarget = collision.gameObject;
            StartCoroutine(Activate());
        }
    }

    private IEnumerator Activate()
    {
        yield return new WaitForSeconds(0f);
        GameObject bossInstance = Instantiate(boss, spawnLocation.position, spawnLocation.rotation);
        bossHealthBar.SetActive(true);
        bossHealthBar.GetComponent<BossHealthBar>().SetBossAI(bossInstance.GetComponent<BossAI>());
        gameObject.SetActive(false);
    }
}
