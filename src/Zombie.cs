/*
 * Drives one undead enemy with a state machine split on the aggression flag. While calm it wanders
 * to random nearby navmesh points and plays idle sounds; once it sees the player, or is told to by
 * MakeAggressive, it waits out a reaction delay, then chases the player's grounded position and
 * attacks within stopping distance. Animation_onEnded reacts to finished animations by clearing
 * hit states, rerolling attack variants and hurting the player. DoDamage maps a hit collider to a
 * BodyPart and either plays a hit reaction and alerts nearby zombies, or severs limbs, alerts and
 * kills, starting the ragdoll and a TimedDestructor whose destruction raises onDie.
 */
using UnityEngine;
using UnityEngine.AI;

public class Zombie : MonoBehaviour
{
    /// <summary>
    /// Per-limb hit data matched by collider; children form a tree walked both by the GetBodyPart
    /// lookup and by Dismember, which severs child parts flagged dismember together with their
    /// parent.
    /// </summary>
    [System.Serializable]
    public class BodyPart
    {
        public Collider collider;
        public GameObject geometry;
        public BodyPart[] children;
        /// <summary>
        /// Multiplier applied to raw damage before it comes off the zombie's overall health, e.g.
        /// 30 damage on a part with factor 2 removes 60.
        /// </summary>
        public float damageFactor = 1;
        public bool dismember = true;
        /// <summary>
        /// Limb health only drops once overall health is at or below zero; reaching zero here with
        /// a hit of at least 25 severs the limb.
        /// </summary>
        public float health = 100;
        /// <summary>
        /// Prefix of the hit trigger; DoDamage appends "_1" or "_2".
        /// </summary>
        public string hitAnimName = "";
        /// <summary>
        /// Compared with "Head" to decide whether a severing death stays silent.
        /// </summary>
        public string name = "";
    }

    /// <summary>
    /// Raised with the dying zombie so listeners such as the spawner can drop it from their lists.
    /// </summary>
    public delegate void OnDieEvent(Zombie zombie);

    /// <summary>
    /// Passed to the animator as "Run Type" when a chase starts.
    /// </summary>
    public int zombieType;

    public float health = 100;
    public float damage = 2;
    /// <summary>
    /// A player this far or farther is not seen, and Alarm uses it as the radius for alerting
    /// others.
    /// </summary>
    public float seeDistance = 10;
    /// <summary>
    /// Seconds the zombie stands still after spotting the player before it starts chasing.
    /// </summary>
    public float reactionTime = 2;
    public LayerMask seeMask;

    /// <summary>
    /// Pause after a clip from a sound set ends before another clip from that set is chosen.
    /// </summary>
    private float soundInterval = 0.4f;
    public BodyPart[] bodyParts;
    public AudioClip[] idleSounds;
    public AudioClip[] aggressiveSounds;
    public AudioClip[] hurtSounds;
    public AudioClip[] deathSounds;
    public AudioClip[] attackSounds;
    public AudioClip[] dismemberSounds;

    private NavMeshAgent navMeshAgent;
    private CapsuleCollider capsuleCollider;
    private Animator animator;
    private AudioSource audioSource;
    private bool isDead;

    private PlayerController playerController;
    /// <summary>
    /// Counts up to reactionTime while the player is noticed; MakeAggressive starts it halfway.
    /// </summary>
    private float reactionTimer;
    private int attackVariant;
    private bool aggression;
    /// <summary>
    /// Set by MakeAggressive so the zombie reacts without seeing the player itself.
    /// </summary>
    private bool startAggression;
    private float soundTimer;
    private float idleTimer;
    /// <summary>
    /// Random idle pause drawn from idleTimeMin to idleTimeMax; zero means a new one must be drawn.
    /// </summary>
    private float idleTime;
    private float idleTimeMin = 1f;
    private float idleTimeMax = 5f;
    /// <summary>
    /// Last grounded player position a path was issued for, so the chase repaths only when the
    /// player moves.
    /// </summary>
    private Vector3 lastPlayerPos = Vector3.zero;
    private float playerDist = Mathf.Infinity;


    /// <summary>
    /// Captured in Start because wandering overwrites stoppingDistance and speed, and the chase
    /// restores them from these.
    /// </summary>
    private float stopDist;
    private float speed;

    private NavMeshPath path;

    public event OnDieEvent onDie;

    void Start()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        playerController = FindObjectOfType<PlayerController>();
        // Rigidbodies start kinematic so the animator, not physics, moves the skeleton until
        // death.
        ActivateRagdoll(transform, false);

        // onDie fires when the TimedDestructor removes the body, which Kill only enables, so
        // listeners hear of it after the death itself.
        GetComponent<TimedDestructor>().onDestroy += Zombie_OnDestroy;

        path = new NavMeshPath();

        stopDist = navMeshAgent.stoppingDistance;
        speed = navMeshAgent.speed;
    }

    private void Zombie_OnDestroy()
    {
        onDie?.Invoke(this);
    }

    /// <summary>
    /// Casts a ray from the zombie's pivot along the direction between points two units above each,
    /// and is true only if the first non-trigger hit in layerMask within dist + 1 is t itself, so
    /// any blocker in between hides it. With checkDist, dist must also be under seeDistance; e.g. a
    /// player 12 units away with seeDistance 10 fails even in plain view.
    /// </summary>
    bool CheckTransformIsNear(Transform t, LayerMask layerMask, float dist, bool checkDist = true)
    {
        Vector3 dir = (t.position + Vector3.up * 2) - (transform.position + Vector3.up * 2);

        RaycastHit hit;
        bool isHit = Physics.Raycast(transform.position, dir, out hit, dist + 1f, layerMask, QueryTriggerInteraction.Ignore);

        if (checkDist)
        {
            return dist < seeDistance && isHit && hit.transform == t;
        }
        else
        {
            return isHit && hit.transform == t;
        }
    }

    void Update()
    {
        // Straight-line distance used as the ray length; the chase later switches to path
        // distance.
        float targetDist = Vector3.Distance(transform.position, playerController.transform.position);

        if (!aggression)
        {
            // Either an outside alert or a clear line of sight to an enabled player runs the
            // reaction countdown, with the agent halted and the rest of Update skipped meanwhile.
            if (playerController.enabled && (startAggression || CheckTransformIsNear(playerController.transform, seeMask, targetDist)))
            {
                navMeshAgent.isStopped = true;

                // With reactionTime 2 the zombie freezes about two seconds before chasing.
                if (reactionTimer < reactionTime)
                {
                    reactionTimer += Time.deltaTime;
                    return;
                }
                else
                {
                    // startAggression is never cleared, so after a dropped chase an alerted zombie
                    // re-enters this countdown without needing sight.
                    aggression = true;
                    return;
                }
            }

            // Clears chase animations left over when aggression was dropped.
            if (animator.GetBool("Attack"))
            {
                animator.SetBool("Attack", false);
            }

            if (animator.GetBool("Run"))
            {
                animator.SetBool("Run", false);
            }

            // Not walking: count up through a random idle pause, then try one wander step.
            if (!animator.GetBool("Walk"))
            {
                if (idleTime == 0) idleTime = Random.Range(idleTimeMin, idleTimeMax);
                if (idleTimer < idleTime)
                {
                    idleTimer += Time.deltaTime;
                }
                else
                {
                    idleTime = 0;
                    idleTimer = 0;
                    // Target lies up to 3 units off on each horizontal axis at the same height.
                    Vector3 newPos = new Vector3(transform.position.x + Random.Range(-3f, 3f), transform.position.y, transform.position.z + Random.Range(-3f, 3f));
                    navMeshAgent.CalculatePath(newPos, path);
                    // Only a complete path is taken; an unreachable point leaves the zombie
                    // standing, and a fresh pause is drawn next frame since the timers were reset.
                    if (path.status == NavMeshPathStatus.PathComplete)
                    {
                        // Slow speed and short stopping distance for wandering; the chase restores
                        // both from stopDist and speed.
                        navMeshAgent.speed = 0.25f;
                        navMeshAgent.isStopped = false;
                        navMeshAgent.stoppingDistance = 0.2f;
                        navMeshAgent.destination = newPos;
                        navMeshAgent.SetPath(path);
                        animator.SetBool("Walk", true);
                    }
                    else
                    {
                        navMeshAgent.isStopped = true;
                    }
                }
            }
            else
            {
                // Walking: arrival ends the walk so the next idle pause begins.
                if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                {
                    navMeshAgent.isStopped = true;
                    animator.SetBool("Walk", false);
                }
            }

            // A clip from outside the idle set is replaced at once, an idle clip is followed by a
            // soundInterval pause after it ends, and each new clip needs the ray to reach the
            // player, here at double range and without the seeDistance limit.
            if (idleSounds.Length > 0)
            {
                AudioClip currentClip = audioSource.clip; bool isIdle = false;
                for (int i = 0; i < idleSounds.Length; i++)
                    if (idleSounds[i] == currentClip)
                    {
                        isIdle = true;
                        break;
                    }
                if (!isIdle)
                {
                    if (CheckTransformIsNear(playerController.transform, seeMask, targetDist * 2f, false))
                    {
                        int n = Random.Range(0, idleSounds.Length);
                        audioSource.clip = idleSounds[n];
                        audioSource.Play();
                    }
                }
                else
                {
                    if (!audioSource.isPlaying)
                    {
                        if (soundTimer < soundInterval)
                        {
                            soundTimer += Time.deltaTime;
                        }
                        else
                        {
                            soundTimer = 0;
                            if (CheckTransformIsNear(playerController.transform, seeMask, targetDist * 2f, false))
                            {
                                int n = Random.Range(0, idleSounds.Length);
                                audioSource.clip = idleSounds[n];
                                audioSource.Play();
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // During a hit reaction the agent stops and the animation's root motion moves the
            // body; otherwise the agent steers.
            if (!animator.GetBool("Taking Hit"))
            {
                navMeshAgent.isStopped = false;
                animator.applyRootMotion = false;
            }
            else
            {
                navMeshAgent.isStopped = true;
                animator.applyRootMotion = true;
            }

            // Repaths only when the player's grounded position changed since the last path was
            // issued.
            if (lastPlayerPos != playerController.GetGroundedPosition())
            {
                navMeshAgent.stoppingDistance = stopDist;
                // Each repath draws a speed within one unit of the original, e.g. 3.5 gives 2.5 to
                // 4.5, so chasers spread out.
                navMeshAgent.speed = Random.Range(speed - 1f, speed + 1f);
                navMeshAgent.destination = playerController.GetGroundedPosition();
                navMeshAgent.CalculatePath(playerController.GetGroundedPosition(), path);
                navMeshAgent.SetPath(path);
                lastPlayerPos = playerController.GetGroundedPosition();
            }

            // remainingDistance follows the path, so a player just behind a wall can still count
            // as far away.
            playerDist = navMeshAgent.remainingDistance;

            if (playerDist > navMeshAgent.stoppingDistance)
            {
                // A partial or invalid path drops the chase and resets the countdown, sending the
                // zombie back to the calm branch next frame.
                if (navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete)
                {
                    aggression = false;
                    reactionTimer = 0;
                    // Cleared so the next chase repaths even if the player has not moved.
                    lastPlayerPos = Vector3.zero;

                    if (animator.GetBool("Attack"))
                    {
                        animator.SetBool("Attack", false);
                    }

                    if (animator.GetBool("Run"))
                    {
                        animator.SetBool("Run", false);
                    }
                }
                else
                {
                    if (animator.GetBool("Attack"))
                    {
                        animator.SetBool("Attack", false);
                    }

                    if (!animator.GetBool("Run"))
                    {
                        animator.SetBool("Run", true);
                        animator.SetInteger("Run Type", zombieType);
                    }
                }
            }
            else
            {
                Vector3 dir = (playerController.GetGroundedPosition() + Vector3.up * 2) - (transform.position + Vector3.up * 2);

                // The straight-line distance must also be within stopping distance, so reaching
                // the end of a path that stops short of the player does not start an attack.
                if (Vector3.Distance(transform.position, playerController.GetGroundedPosition()) <= navMeshAgent.stoppingDistance && path.status == NavMeshPathStatus.PathComplete)
                {
                    if (animator.GetBool("Run"))
                    {
                        animator.SetBool("Run", false);
                    }

                    if (!animator.GetBool("Attack"))
                    {
                        // One of six attack animations, 0 to 5, since the integer upper bound is
                        // exclusive; rerolled as each attack ends.
                        attackVariant = Random.Range(0, 6);
                        animator.SetBool("Attack", true);
                        animator.SetInteger("Attack Variant", attackVariant);
                    }

                    // Turns only about the vertical axis, easing toward the player by ten times
                    // the frame time each frame.
                    Quaternion rot = Quaternion.LookRotation(dir.normalized, Vector3.up);
                    rot = Quaternion.Euler(0, rot.eulerAngles.y, 0);
                    transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 10);
                }
            }

            // Aggressive sounds follow the idle pattern without a sight check, and no new clip
            // starts during a hit reaction.
            if (aggressiveSounds.Length > 0)
            {
                if (animator.GetBool("Attack") || animator.GetBool("Run"))
                {
                    if (!animator.GetBool("Taking Hit"))
                    {
                        AudioClip currentClip = audioSource.clip; bool isAggressiveClip = false;
                        for (int i = 0; i < aggressiveSounds.Length; i++)
                            if (aggressiveSounds[i] == currentClip)
                            {
                                isAggressiveClip = true;
                                break;
                            }
                        if (!isAggressiveClip)
                        {
                            int n = Random.Range(0, aggressiveSounds.Length);
                            audioSource.clip = aggressiveSounds[n];
                            audioSource.Play();
                        } 
                        else
                        {
                            if (!audioSource.isPlaying)
                            {
                                if (soundTimer < soundInterval)
                                {
                                    soundTimer += Time.deltaTime;
                                }
                                else
                                {
                                    soundTimer = 0;
                                    int n = Random.Range(0, aggressiveSounds.Length);
                                    audioSource.clip = aggressiveSounds[n];
                                    audioSource.Play();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts on the name of an animation that has just ended.
    /// </summary>
    void Animation_onEnded(string animName)
    {
        if(animName == "Taking Hit")
        {
            // Clearing this lets Update hand movement back to the agent.
            animator.SetBool("Taking Hit", false);
        }

        if(animName == "Attack")
        {
            attackVariant = Random.Range(0, 6);
            animator.SetInteger("Attack Variant", attackVariant);
        }

        // Damage lands at the hit moment only if the agent is still within stopping distance;
        // sound and damage both sit inside the attackSounds check, so they occur together and only
        // when clips are assigned.
        if(animName == "Attack Hit")
        {
            if(attackSounds.Length > 0)
            {
                if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                {
                    int n = Random.Range(0, attackSounds.Length);
                    PlaySound(attackSounds[n], transform.position + Vector3.up * 1.5f);
                    playerController.ReceiveDamage(transform, damage);
                }
            }
        }
    }

    /// <summary>
    /// Recursively sets every Rigidbody under root, root included, to physics-driven when active is
    /// true and kinematic otherwise.
    /// </summary>
    void ActivateRagdoll(Transform root, bool active)
    {
        if (root.GetComponent<Rigidbody>() != null)
        {
            root.GetComponent<Rigidbody>().isKinematic = !active;
        }

        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i).GetComponent<Rigidbody>() != null)
            {
                root.GetChild(i).GetComponent<Rigidbody>().isKinematic = !active;
            }
            ActivateRagdoll(root.GetChild(i), active);
        }
    }

    /// <summary>
    /// Depth-first search of the BodyPart tree for the part whose collider is on search's
    /// GameObject; the match goes out through bodyPart, which stops each level once set, and stays
    /// null if none matches.
    /// </summary>
    void GetBodyPart(Transform search, BodyPart[] arr, ref BodyPart bodyPart)
    {
        if (bodyPart != null)
            return;

        for (int i = 0; i < arr.Length; i++ )
        {
            if (bodyPart != null)
                break;

            BodyPart b = arr[i];
            if (b.collider != null && b.collider.gameObject == search.gameObject)
            {
                bodyPart = b;
                break;
            }
            GetBodyPart(search, b.children, ref bodyPart);
        }
    }

    public bool IsAggressive()
    {
        return aggression;
    }

    /// <summary>
    /// Only the first call acts: ragdoll on; this script, agent, capsule and animator off; and the
    /// TimedDestructor started, whose later destruction raises onDie.
    /// </summary>
    public void Kill()
    {
        if (isDead)
            return;
        isDead = true;

        health = 0;
        ActivateRagdoll(transform, true);
        enabled = false;
        if (navMeshAgent != null) navMeshAgent.enabled = false;
        if (capsuleCollider != null) capsuleCollider.enabled = false;
        animator.applyRootMotion = false;
        animator.enabled = false;
        GetComponent<TimedDestructor>().enabled = true;
    }

    /// <summary>
    /// Destroys the limb's mesh, disables its collider and strips its joint and Rigidbody, then
    /// recurses into children flagged dismember. Null geometry marks a part already severed, so a
    /// repeat call returns at once.
    /// </summary>
    void Dismember(BodyPart bodyPart)
    {
        if (bodyPart.geometry == null)
            return;

        Destroy(bodyPart.geometry);
        bodyPart.geometry = null;
        if (bodyPart.collider != null)
        {
            bodyPart.collider.enabled = false;
            if (bodyPart.collider.GetComponent<Joint>() != null)
                Destroy(bodyPart.collider.GetComponent<Joint>());
            Destroy(bodyPart.collider.GetComponent<Rigidbody>());
        }

        for(int i = 0; i < bodyPart.children.Length; i++)
        {
            if(bodyPart.children[i].dismember)
                Dismember(bodyPart.children[i]);
        }
    }

    /// <summary>
    /// Lets the zombie react without line of sight and halves the wait; with reactionTime 2 it
    /// chases after about one second.
    /// </summary>
    public void MakeAggressive()
    {
        startAggression = true;
        reactionTimer = reactionTime * 0.5f;
    }

    /// <summary>
    /// Alerts other active zombies on the Enemy layer within seeDistance that pass the same ray
    /// test from this one; a dead zombie alerts no one.
    /// </summary>
    void Alarm()
    {
        if (isDead)
            return;

        Collider[] hitColliders = Physics.OverlapSphere(transform.position, seeDistance, LayerMask.GetMask("Enemy"), QueryTriggerInteraction.Ignore);
        foreach (Collider col in hitColliders)
        {
            Zombie zombie = col.GetComponent<Zombie>();
            if (zombie != null && zombie != this && zombie.gameObject.activeSelf)
            {
                float distance = Vector3.Distance(transform.position, zombie.transform.position);
                if (CheckTransformIsNear(zombie.transform, seeMask, distance, true))
                {
                    zombie.MakeAggressive();
                }
            }
        }
    }

    /// <summary>
    /// Plays a one-off clip from a temporary object at position, fully 3D with linear falloff from
    /// 1 to 15 units, destroyed after the clip's length so the sound does not use this zombie's own
    /// AudioSource.
    /// </summary>
    public void PlaySound(AudioClip clip, Vector3 position)
    {
        GameObject audioObject = new GameObject("TempAudio");
        audioObject.transform.position = position;

        AudioSource audioSource = audioObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.spatialBlend = 1.0f; 
        audioSource.minDistance = 1f;
        audioSource.maxDistance = 15f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.Play();

        Destroy(audioObject, clip.length);
    }

    /// <summary>
    /// Hits on colliders not listed in bodyParts are ignored. Overall health takes damage times the
    /// part's factor while positive; once at zero, later hits on the corpse still enter the death
    /// branch and can sever limbs.
    /// </summary>
    public void DoDamage(Transform root, int damage, Vector3 point, Vector3 normal)
    {
        BodyPart bodyPart = null;
        GetBodyPart(root, bodyParts, ref bodyPart);
        if (bodyPart != null)
        {
            if(health > 0)
            {
                health -= damage * bodyPart.damageFactor;
                // The killing blow zeroes the struck part's health, so a hit of 25 or more severs
                // it at once.
                if (health <= 0)
                    bodyPart.health = 0;
            }

            if(health <= 0)
            {
                bool hasDismember = false;
                if (bodyPart.dismember)
                {
                    // Hits over 25 wear a part down; e.g. 40-point hits on a 100-health arm leave
                    // 60, then 20, and the third severs it. A hit of exactly 25 severs only a part
                    // already at zero.
                    if (damage > 25 && bodyPart.health > 0)
                        bodyPart.health -= damage;
                    
                    if(bodyPart.health <= 0 && damage >= 25)
                    {
                        Dismember(bodyPart);
                        hasDismember = true;
                        if (dismemberSounds.Length > 0)
                        {
                            int n = Random.Range(0, dismemberSounds.Length);
                            PlaySound(dismemberSounds[n], point);
                        }

                        if(bodyPart.collider != null)
                        {
                            // Spawns a random effect from the surface tagged "BodyPart" and the
                            // blood splash, parented to the stump and turned 90 degrees about its
                            // Y axis.
                            GameObject bulletEffect = DataBank.singleton.GetSurface("BodyPart").GetRandomBulletEffect();
                            if(bulletEffect != null)
                            {
                                GameObject effect = Instantiate(bulletEffect, bodyPart.collider.transform.position, bodyPart.collider.transform.rotation, bodyPart.collider.transform);
                                effect.transform.rotation = bodyPart.collider.transform.rotation * Quaternion.Euler(0, -90, 0);

                                GameObject bloodSplash = Instantiate(DataBank.singleton.bloodSplash, bodyPart.collider.transform.position, bodyPart.collider.transform.rotation, bodyPart.collider.transform);
                                bloodSplash.transform.rotation = bodyPart.collider.transform.rotation * Quaternion.Euler(0, -90, 0);
                            }
                        }
                    }
                }

                // The death sound plays once, but a severed head instead silences the zombie by
                // disabling its AudioSource.
                if (!isDead)
                {
                    if (bodyPart.name != "Head")
                    {
                        if (deathSounds.Length > 0)
                        {
                            int n = Random.Range(0, deathSounds.Length);
                            audioSource.clip = deathSounds[n];
                            audioSource.Play();
                        }
                    }
                    else
                    {
                        if (!hasDismember)
                        {
                            if (deathSounds.Length > 0)
                            {
                                int n = Random.Range(0, deathSounds.Length);
                                audioSource.clip = deathSounds[n];
                                audioSource.Play();
                            }
                        }
                        else
                        {
                            audioSource.enabled = false;
                        }
                    }
                }

                // Alarm runs before Kill because it returns early once isDead is set.
                Alarm();
                Kill();
            }
            else
            {
                // The integer upper bound is exclusive, so the trigger is hitAnimName plus "_1" or
                // "_2".
                int variant = Random.Range(1, 3);
                animator.SetTrigger(bodyPart.hitAnimName + "_" + variant);
                // Stays true until Animation_onEnded receives "Taking Hit", holding the agent
                // still in between.
                animator.SetBool("Taking Hit", true);
                MakeAggressive();
                Alarm();

                if (hurtSounds.Length > 0)
                {
                    int n = Random.Range(0, hurtSounds.Length);
                    audioSource.clip = hurtSounds[n];
                    audioSource.Play();
                }
            }
        }
    }
}
