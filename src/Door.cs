/*
 * Swings a hinged door open or shut when interacted with, plays a matching sound and a handle
 * wiggle, and keeps its collider and NavMesh obstacle in step with its state. Start may make an
 * unlocked door begin open and picks its swing side at random. Interact picks the swing direction
 * from the caller's vector, plays a sound, animates the handle, then calls OpenDoor. Each
 * animation is a condition, step and finish triple queued on GameController.AsyncUpdate, and
 * isDoorOpening blocks new interactions until the last finish callback clears it.
 */
using UnityEngine;
using UnityEngine.AI;

public class Door : MonoBehaviour
{
    public bool opened;
    public bool openedIsRandom = true;
    public bool locked;
    /// <summary>
    /// Sign of the open swing, 1 or -1, set by Interact and used as the Z angle multiplier, so the
    /// door turns to 90 or -90 degrees.
    /// </summary>
    int openDir = 1;
    public AudioClip openSound;
    public AudioClip closeSound;
    public AudioClip lockedSound;
    GameObject handle;
    bool isDoorOpening;
    AudioSource audioSource;
    NavMeshObstacle navMeshObstacle;
    BoxCollider collider;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        collider = GetComponent<BoxCollider>();
        navMeshObstacle = GetComponent<NavMeshObstacle>();
        handle = transform.Find("Handle").gameObject;

        // Locked doors always start closed, whatever the inspector value of opened.
        if (!locked)
        {
            if (openedIsRandom)
            {
                opened = Random.Range(0, 2) == 1;
            }
            // An open door becomes a trigger and its obstacle stops carving the NavMesh, so
            // players and agents can pass through.
            collider.isTrigger = opened;
            navMeshObstacle.enabled = !opened;
        }
        else
            opened = false;

        if (opened)
        {
            int side = Random.Range(0, 2) == 1 ? 1 : -1;
            transform.localRotation = Quaternion.Euler(-90f, 0f, 90f * side);
        }
    }

    void Update()
    {
    }

    public bool IsOpened()
    {
        return opened;
    }

    public void Interact(Vector3 direction)
    {
        if (isDoorOpening)
            return;

        openDir = -1;

        // The sum of the components picks the side; for example (0.5, 0, -1) sums to -0.5, which
        // leaves openDir at -1.
        if (direction.x + direction.y + direction.z > 0)
            openDir = 1;

        isDoorOpening = true;
        handle.transform.localRotation *= Quaternion.Euler(1f, 0, 0);

        if (!locked)
        {
            if (!opened)
            {
                audioSource.clip = openSound;
                audioSource.Play();
            }
            else
            {
                audioSource.clip = closeSound;
                audioSource.Play();
            }
        }
        else
        {
            audioSource.clip = lockedSound;
            audioSource.Play();
        }

        // Closed doors, locked ones included, first tilt the handle to -20 degrees and back before
        // OpenDoor runs; each Slerp stops once it is within 0.5 degrees of its target, so the
        // rotation is not snapped exactly.
        if (!opened)
            GameController.AsyncUpdate(
                () => Quaternion.Angle(handle.transform.localRotation, Quaternion.Euler(-20f, 0, 0)) > 0.5f,
                () => handle.transform.localRotation = Quaternion.Slerp(handle.transform.localRotation, Quaternion.Euler(-20f, 0, 0), Time.deltaTime * 15f),
                () =>
                {
                    GameController.AsyncUpdate(
                        () => Quaternion.Angle(handle.transform.localRotation, Quaternion.Euler(0, 0, 0)) > 0.5f,
                         () => handle.transform.localRotation = Quaternion.Slerp(handle.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 15f),
                        () => { OpenDoor(); });
                });
        else
            OpenDoor();
    }

    void OpenDoor()
    {
        if (!locked)
        {
            if (!opened)
            {
                // The door is made passable before the swing starts, while on closing the solid
                // collider and the obstacle come back only after the swing has ended.
                collider.isTrigger = true;
                navMeshObstacle.enabled = false;

                GameController.AsyncUpdate(
                    () => Quaternion.Angle(transform.localRotation, Quaternion.Euler(-90f, 0, 90f * openDir)) > 0.5f,
                    () => transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(-90f, 0, 90f * openDir), Time.deltaTime * 10f),
                    () => { isDoorOpening = false; opened = true; });
            }
            else
            {
                GameController.AsyncUpdate(
                    () => Quaternion.Angle(transform.localRotation, Quaternion.Euler(-90f, 0, 0)) > 0.5f,
                     () => transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(-90f, 0, 0), Time.deltaTime * 12f),
                    () => { isDoorOpening = false; opened = false; collider.isTrigger = false; navMeshObstacle.enabled = true; });
            }
        }
        else
            isDoorOpening = false;
    }
}
