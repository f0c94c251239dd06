/*
 * Weapon pickup that enables the player's weapon whose GameObject name equals weaponName. It
 * disables the enabled weapon of the same class and drops that weapon's item prefab here, then
 * switches to the new weapon and removes this pickup. Ammo can be refilled as AmmoItem does.
 */
using System.Linq;
using UnityEngine;

public class WeaponItem : Item
{
    public string weaponName = "";
    public bool addAmmo = true;
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override void Take()
    {
        var player = FindObjectOfType<PlayerController>();
        var curWeapon = player.GetCurrentWeapon();
        // The pickup is refused while the current weapon is firing, getting ready, reloading or
        // scoped, before any sound plays.
        if (curWeapon != null)
            if (curWeapon.IsFiring() || curWeapon.IsGettingReady() || curWeapon.IsReloading() || curWeapon.IsScopeUsed())
                return;

        base.Take();

        if (player != null)
        {
            var weapons = player.GetWeapons();
            // Null when no weapon has that name. The sound has then already played, but nothing is
            // swapped and the pickup stays.
            var w = (from x in weapons where x.gameObject.name == weaponName select x).FirstOrDefault();
            GameObject prefab = null;
            for (int i = 0; i < weapons.Length; i++)
            {
                // Only the first other enabled weapon of the new weapon's class is replaced and its
                // item prefab remembered.
                if (w != null && weapons[i] != w && weapons[i].weaponClass == w.weaponClass && weapons[i].enabled)
                {
                    prefab = weapons[i].itemPrefab;
                    weapons[i].enabled = false;
                    break;
                }
            }
            if (prefab != null)
            {
                var go = Instantiate(prefab, transform.position, transform.rotation);
                var it = go.GetComponent<WeaponItem>();
                // The dropped item gets no ammo refill, so swapping back and forth cannot restore
                // ammo.
                it.addAmmo = false;
            }
            if (w != null)
            {
                w.enabled = true;
                if (addAmmo)
                {
                    if (w.init)
                        if (!w.infinityAmmo)
                        {
                            // Same refill as AmmoItem: reserve plus magazine equals maxTotalAmmo
                            // plus a full magazine.
                            w.totalAmmo = w.maxTotalAmmo + (w.magazineSize - w.currentMagazineSize);
                        }
                }
                player.SwitchWeapon(w.weaponClass);
                Destroy(gameObject);
            }
        }
    }
}
