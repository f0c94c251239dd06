/*
 * Spawn marker that, after an optional chance roll, creates one random prefab from the list
 * matching weaponClass at its position, then removes itself.
 */
using UnityEngine;

public class RandomWeaponItem : MonoBehaviour
{
    public WeaponClass weaponClass;
    [Range(0, 100)]
    public int itemChance = 80;
    public bool canBeNull;
    public GameObject[] firstWeapons;
    public GameObject[] secondWeapons;
    // Start is called before the first frame update
    void Start()
    {
        bool result = true;
        // Same roll as on pickups: with itemChance 80, 81 of 101 outcomes spawn a weapon.
        if (canBeNull && Random.Range(0, 101) > itemChance)
        {
            result = false;
        }
        if (result)
        {
            if (weaponClass == WeaponClass.First)
            {
                if (firstWeapons.Length > 0)
                {
                    var rnd = Random.Range(0, firstWeapons.Length);
                    // Uses a fixed rotation, ignoring the marker's own rotation.
                    Instantiate(firstWeapons[rnd], transform.position, Quaternion.Euler(0f, -55.005f, -90f));
                }
            }
            if (weaponClass == WeaponClass.Second)
            {
                if (secondWeapons.Length > 0)
                {
                    var rnd = Random.Range(0, secondWeapons.Length);
                    Instantiate(secondWeapons[rnd], transform.position, Quaternion.Euler(0f, -55.005f, -90f));
                }
            }
        }
        // The marker is removed in every case, including a failed roll or an empty list.
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
