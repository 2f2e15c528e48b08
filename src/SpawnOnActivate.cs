/*
 * Instantiates the serialized enemy prefab at the spawn transform's position and rotation whenever
 * Spawn is called.
 */
using UnityEngine;

public class SpawnOnActivate : MonoBehaviour
{
    private bool doorActivated = false;
    [SerializeField] private GameObject enemyToSpawn;
    [SerializeField] private Transform spawnLocation;

    public void Spawn()
    {
        Instantiate(enemyToSpawn, spawnLocation.position, spawnLocation.rotation);
    }


}
