/*
 * Scatters zombie prefabs over random navmesh points around the spawner that are reachable from
 * the player and outside every SafeZone-tagged renderer's bounds, and keeps them in a list. About
 * four times a second it activates only the calm zombies near the player by both straight-line and
 * path distance, deactivating the rest. Spawn sets the player reference and path buffer that the
 * distance check uses, and each zombie's onDie removes it from the list.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class ZombieSpawner : MonoBehaviour
{
    public bool spawnAtStart;
    public float radius = 100;
    public int maxZombies = 500;
    public float activeDistance = 50;
    public GameObject[] zombies;
    /// <summary>
    /// Random tries per spawn slot before RandomPoint gives up.
    /// </summary>
    public int samplesCount = 30;

    private PlayerController playerController;
    private List<Zombie> spawnedZombies = new List<Zombie>();
    private float checkTime;

    private GameObject[] safeZones;
    private NavMeshPath navMeshPath;

    void Start()
    {
        if(spawnAtStart)
            Spawn();
    }

    public int Spawn()
    {
        playerController = FindObjectOfType<PlayerController>();
        navMeshPath = new NavMeshPath();
        safeZones = GameObject.FindGameObjectsWithTag("SafeZone");
        int result = 0;
        if (zombies.Length > 0)
        {
            // maxZombies counts attempts, not zombies; a slot whose point fails sampling or cannot
            // be reached from the player is skipped, and the return value counts successes.
            for (int i = 0; i < maxZombies; i++)
            {
                Vector3 point;
                if (RandomPoint(transform.position, radius, out point))
                {
                    NavMesh.CalculatePath(playerController.GetGroundedPosition(), point, -1, navMeshPath);
                    if (navMeshPath.status == NavMeshPathStatus.PathComplete)
                    {
                        int n = Random.Range(0, zombies.Length);
                        Quaternion rot = Quaternion.Euler(0, Random.Range(0, 360), 0);
                        GameObject zombie = Instantiate(zombies[n], point, rot);
                        zombie.GetComponent<Zombie>().onDie += ZombieSpawner_onDie;
                        spawnedZombies.Add(zombie.GetComponent<Zombie>());
                        result++;
                    }
                }
            }
        }

        // Runs at once so distant zombies are deactivated right after spawning rather than at the
        // first timed check.
        CheckZombieDistance();
        return result;
    }

    private void ZombieSpawner_onDie(Zombie zombie)
    {
        spawnedZombies.Remove(zombie);
    }

    /// <summary>
    /// Tries up to samplesCount random points in a sphere of range around center, snapping each to
    /// navmesh within 1 unit, and takes the first outside every safe zone; false with a zero vector
    /// if all fail.
    /// </summary>
    bool RandomPoint(Vector3 center, float range, out Vector3 result)
    {
        for (int i = 0; i < samplesCount; i++)
        {
            NavMeshHit hit;
            if (NavMesh.SamplePosition(center + Random.insideUnitSphere * range, out hit, 1.0f, -1))
            {
                result = hit.position;
                bool invalidPos = false;
                for (int j = 0; j < safeZones.Length; j++)
                {
                    // Safe zones are tested by their Renderer's axis-aligned bounds, so each needs
                    // a Renderer.
                    if (safeZones[j].GetComponent<Renderer>().bounds.Contains(result))
                    {
                        invalidPos = true;
                        break;
                    }
                }

                if (!invalidPos)
                    return true;
            }
        }
        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Aggressive and disabled (dead) zombies are skipped, so a chase is never frozen. A calm one
    /// stays active only within activeDistance both in a straight line and along a complete path
    /// from the player; e.g. with 50, one 30 units away but 70 by path is hidden.
    /// </summary>
    public void CheckZombieDistance()
    {
        foreach (Zombie zombie in spawnedZombies)
        {
            if (zombie.enabled && !zombie.IsAggressive())
            {
                if (Vector3.Distance(zombie.transform.position, playerController.transform.position) > activeDistance)
                {
                    if (zombie.gameObject.activeSelf)
                        zombie.gameObject.SetActive(false);
                    continue;
                }

                NavMesh.CalculatePath(playerController.GetGroundedPosition(), zombie.transform.position, -1, navMeshPath);
                if (navMeshPath.status != NavMeshPathStatus.PathComplete)
                {
                    if (zombie.gameObject.activeSelf)
                        zombie.gameObject.SetActive(false);
                }
                else
                {
                    if (GetPathRemainingDistance(navMeshPath) > activeDistance)
                    {
                        if (zombie.gameObject.activeSelf)
                            zombie.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (!zombie.gameObject.activeSelf)
                            zombie.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sums the segments between corners; fewer than two corners give 0.
    /// </summary>
    public float GetPathRemainingDistance(NavMeshPath path)
    {
        float dist = 0;
        for (int i = 0; i < path.corners.Length - 1; i++)
        {
            dist += Vector3.Distance(path.corners[i], path.corners[i + 1]);
        }
        return dist;
    }

    void Update()
    {
        // Throttles the distance check to about every quarter second.
        if (checkTime < 0.25)
        {
            checkTime += Time.deltaTime;
            return;
        }
        checkTime = 0;

        CheckZombieDistance();
    }

    public List<Zombie> GetZombies()
    {
        return spawnedZombies;
    }

    /// <summary>
    /// Draws a translucent yellow marker at the spawner; when selected, a wire sphere shows the
    /// spawn radius.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 0, 0.25f);
        Gizmos.DrawSphere(transform.position, 1);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 1f, 0, 0.25f);
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
