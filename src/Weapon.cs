/*
 * One of the player's guns, placed under the player's camera. Being enabled means the player owns
 * it, and PlayerController draws one owned weapon at a time by activating its object. The first
 * enable fills the magazine and the reserve unless setMagazineSize is false, as when a save is
 * loaded. While drawn it gets ready for readyTime, then fires (Fire1) a ray from the camera at
 * fireRate, reloads (R, or by itself when the magazine runs dry) from the reserve after reloadTime
 * and toggles the scope (Fire2). showCrosshair is true while it is drawn, ready and not scoped.
 */
using UnityEngine;
using UnityEngine.UI;

public enum WeaponClass
{
    First,
    Second
}

public class Weapon : MonoBehaviour
{
    public static bool showCrosshair;

    public WeaponClass weaponClass;
    public int damage = 20;
    /// <summary>
    /// Seconds between two shots while Fire1 is held.
    /// </summary>
    public float fireRate = 0.15f;
    public float range = 100;
    public float readyTime = 0.5f;
    public float reloadTime = 1.5f;
    public int magazineSize = 30;
    public int maxTotalAmmo = 90;
    public int currentMagazineSize;
    public int totalAmmo;
    /// <summary>
    /// Shots never use up the magazine.
    /// </summary>
    public bool infinityAmmo;
    /// <summary>
    /// When false, the first enable keeps the ammo counts already set, as LoadGame wants.
    /// </summary>
    public bool setMagazineSize = true;
    [HideInInspector]
    public bool init;
    public LayerMask hitMask = ~0;
    /// <summary>
    /// The pickup dropped when another weapon of the same class replaces this one.
    /// </summary>
    public GameObject itemPrefab;
    public AudioClip fireSound;
    public AudioClip reloadSound;
    public AudioClip emptySound;

    private float readyTimer;
    private float fireTimer;
    private float reloadTimer;
    private bool reloading;
    private bool scoped;
    private Image crosshair;

    void OnEnable()
    {
        if (!init)
        {
            if (setMagazineSize)
            {
                currentMagazineSize = magazineSize;
                totalAmmo = maxTotalAmmo;
            }
            init = true;
        }

        readyTimer = readyTime;
        reloading = false;
        scoped = false;
        if (crosshair == null)
        {
            GameObject crosshairObject = GameObject.Find("Crosshair");
            if (crosshairObject != null)
                crosshair = crosshairObject.GetComponent<Image>();
        }
    }

    void OnDisable()
    {
        reloading = false;
        scoped = false;
        SetCrosshair(false);
    }

    void Update()
    {
        // Nothing happens while the game is paused.
        if (Time.timeScale == 0)
            return;

        if (readyTimer > 0) readyTimer -= Time.deltaTime;
        if (fireTimer > 0) fireTimer -= Time.deltaTime;

        if (reloading)
        {
            reloadTimer -= Time.deltaTime;
            if (reloadTimer <= 0)
            {
                int rounds = Mathf.Min(magazineSize - currentMagazineSize, totalAmmo);
                currentMagazineSize += rounds;
                totalAmmo -= rounds;
                reloading = false;
            }
        }
        else if (!IsGettingReady())
        {
            if (Input.GetButtonDown("Fire2"))
                scoped = !scoped;

            if (Input.GetKeyDown(KeyCode.R))
            {
                StartReload();
            }
            else if (Input.GetButton("Fire1") && fireTimer <= 0)
            {
                if (currentMagazineSize > 0)
                {
                    Fire();
                    if (currentMagazineSize == 0)
                        StartReload();
                }
                else
                {
                    fireTimer = fireRate;
                    PlaySound(emptySound);
                }
            }
        }

        SetCrosshair(!IsGettingReady() && !scoped);
    }

    void SetCrosshair(bool show)
    {
        showCrosshair = show;
        if (crosshair != null)
            crosshair.enabled = show;
    }

    /// <summary>
    /// Starts a reload when the magazine has room and the reserve holds rounds.
    /// </summary>
    void StartReload()
    {
        if (currentMagazineSize >= magazineSize || totalAmmo <= 0)
            return;
        reloading = true;
        scoped = false;
        reloadTimer = reloadTime;
        PlaySound(reloadSound);
    }

    /// <summary>
    /// Casts the shot from the camera the weapon sits under: a zombie's body part takes the damage,
    /// any other surface gets DataBank's bullet hole and effect for its tag.
    /// </summary>
    void Fire()
    {
        if (!infinityAmmo)
            currentMagazineSize--;
        fireTimer = fireRate;
        PlaySound(fireSound);

        Transform cameraTransform = transform.parent;
        RaycastHit hit;
        if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, range, hitMask, QueryTriggerInteraction.Ignore))
        {
            Zombie zombie = hit.transform.GetComponentInParent<Zombie>();
            if (zombie != null)
            {
                zombie.DoDamage(hit.transform, damage, hit.point, hit.normal);
                return;
            }

            DataBank.SurfaceType surface = DataBank.singleton.GetSurface(hit.transform.tag);
            if (surface != null)
            {
                Quaternion rotation = Quaternion.LookRotation(hit.normal, Vector3.up);
                GameObject hole = surface.GetRandomBulletHole();
                if (hole != null)
                    Instantiate(hole, hit.point, rotation);
                GameObject effect = surface.GetRandomBulletEffect();
                if (effect != null)
                    Instantiate(effect, hit.point, rotation);
            }
        }
    }

    void PlaySound(AudioClip clip)
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        if (clip != null && audioSource != null)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }

    public bool IsFiring()
    {
        return fireTimer > 0;
    }

    public bool IsGettingReady()
    {
        return readyTimer > 0;
    }

    public bool IsReloading()
    {
        return reloading;
    }

    public bool IsScopeUsed()
    {
        return scoped;
    }
}
