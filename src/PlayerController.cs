/*
 * The player. It walks by the Horizontal and Vertical axes along its facing, kept on the ground by
 * a ray down, with footsteps from DataBank by the ground's tag. The weapons under its camera are
 * owned when enabled, and the drawn one is the one whose object is active; keys 1 and 2 draw the
 * First and Second weapon. The interact key (E) casts a ray from the camera that opens doors and
 * takes items, whose hint shows in the HUD's "Hint Text". Escape pauses through the scene's menu.
 * ReceiveDamage shows a DamageIndicator and, at 0 health, stops the player and opens the menu.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public int health = 100;
    public float speed = 4;
    public float interactDistance = 2.5f;
    /// <summary>
    /// Seconds of walking between two footstep sounds.
    /// </summary>
    public float stepInterval = 0.5f;
    public LayerMask groundMask = ~0;
    public Transform cameraTransform;
    public GameObject damageIndicator;
    /// <summary>
    /// The HUD object that damage indicators are placed under.
    /// </summary>
    public Transform hud;

    private AudioSource audioSource;
    private MainMenu mainMenu;
    private Text hintText;
    private float stepTimer;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        mainMenu = FindObjectOfType<MainMenu>();
        GameObject hintObject = GameObject.Find("Hint Text");
        if (hintObject != null)
            hintText = hintObject.GetComponent<Text>();

        if (GameController.gameIsLoadingFromSave)
        {
            GameController.LoadGame();
            GameController.gameIsLoadingFromSave = false;
        }
        else
        {
            Weapon first = GetWeapons().FirstOrDefault(x => x.enabled);
            if (first != null)
                SwitchWeapon(first.weaponClass);
        }
    }

    void Update()
    {
        // Nothing happens while the game is paused.
        if (Time.timeScale == 0)
            return;

        Move();
        Interact();

        if (Input.GetKeyDown(KeyCode.Alpha1))
            SwitchWeapon(WeaponClass.First);
        if (Input.GetKeyDown(KeyCode.Alpha2))
            SwitchWeapon(WeaponClass.Second);
        if (Input.GetKeyDown(KeyCode.Escape))
            mainMenu.Pause();
    }

    /// <summary>
    /// A step is taken only when nothing solid stands in the way, so closed doors and walls stop
    /// the player while open doors, being triggers, let it pass.
    /// </summary>
    void Move()
    {
        Vector3 move = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
        if (move.magnitude > 1)
            move = move.normalized;
        Vector3 step = move * speed * Time.deltaTime;
        if (step.magnitude == 0)
            return;

        RaycastHit hit;
        if (!Physics.Raycast(transform.position + Vector3.up, step, out hit, step.magnitude + 0.3f, groundMask, QueryTriggerInteraction.Ignore))
            transform.position += step;

        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 3f, groundMask, QueryTriggerInteraction.Ignore))
        {
            transform.position = hit.point;
            stepTimer += Time.deltaTime;
            if (stepTimer >= stepInterval)
            {
                stepTimer = 0;
                DataBank.SurfaceType surface = DataBank.singleton.GetSurface(hit.transform.tag);
                AudioClip clip = surface != null ? surface.GetRandomFootstepSound() : null;
                if (clip != null)
                {
                    audioSource.clip = clip;
                    audioSource.Play();
                }
            }
        }
    }

    void Interact()
    {
        Item item = null;
        Door door = null;
        RaycastHit hit;
        if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, interactDistance, ~0, QueryTriggerInteraction.Collide))
        {
            item = hit.transform.GetComponentInParent<Item>();
            door = hit.transform.GetComponentInParent<Door>();
        }

        if (hintText != null)
            hintText.text = item != null ? item.hintText : "";

        if (Input.GetKeyDown(KeyCode.E))
        {
            if (door != null)
                door.Interact(cameraTransform.forward);
            if (item != null)
                item.Take();
        }
    }

    /// <summary>
    /// Every weapon under the player, owned or not, in hierarchy order, which the save relies on.
    /// </summary>
    public Weapon[] GetWeapons()
    {
        return GetComponentsInChildren<Weapon>(true);
    }

    Weapon GetOwnedWeapon(WeaponClass weaponClass)
    {
        return GetWeapons().FirstOrDefault(x => x.enabled && x.weaponClass == weaponClass);
    }

    public Weapon GetFirstWeapon()
    {
        return GetOwnedWeapon(WeaponClass.First);
    }

    public Weapon GetSecondWeapon()
    {
        return GetOwnedWeapon(WeaponClass.Second);
    }

    public Weapon GetCurrentWeapon()
    {
        return GetWeapons().FirstOrDefault(x => x.enabled && x.gameObject.activeSelf);
    }

    public int GetCurrentWeaponIndex()
    {
        return Array.IndexOf(GetWeapons(), GetCurrentWeapon());
    }

    /// <summary>
    /// Draws the owned weapon of the class and puts every other one away; without one, nothing
    /// changes.
    /// </summary>
    public void SwitchWeapon(WeaponClass weaponClass)
    {
        Weapon weapon = GetOwnedWeapon(weaponClass);
        if (weapon == null)
            return;
        foreach (Weapon w in GetWeapons())
            w.gameObject.SetActive(w == weapon);
    }

    public void AddHealth(int value)
    {
        health = Mathf.Min(100, health + value);
    }

    /// <summary>
    /// The point on the ground under the player, or its position when there is no ground.
    /// </summary>
    public Vector3 GetGroundedPosition()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 3f, groundMask, QueryTriggerInteraction.Ignore))
            return hit.point;
        return transform.position;
    }

    public void ReceiveDamage(Transform source, float damage)
    {
        if (health <= 0)
            return;
        health = Mathf.Max(0, health - Mathf.RoundToInt(damage));

        if (damageIndicator != null)
        {
            GameObject indicator = Instantiate(damageIndicator, hud);
            indicator.GetComponent<DamageIndicator>().SetTarget(source, transform);
        }

        if (health == 0)
        {
            // Dead: controls and the drawn weapon stop, and the menu offers Load or Start.
            enabled = false;
            Weapon weapon = GetCurrentWeapon();
            if (weapon != null)
                weapon.gameObject.SetActive(false);
            mainMenu.Pause();
        }
    }
}
