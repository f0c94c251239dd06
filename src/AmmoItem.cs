/*
 * Pickup that tops up reserve ammo for each of the player's weapons that is enabled, initialised
 * and not set to infinite ammo.
 */
using UnityEngine;

public class AmmoItem : Item
{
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

    /// <summary>
    /// Does not call base Take, so outlines keep updating, and the pickup object is left in place.
    /// </summary>
    public override void Take()
    {
        var weapons = FindObjectOfType<PlayerController>().GetWeapons();
        for (int i = 0; i < weapons.Length; i++)
        {
            if (weapons[i].enabled)
                if (weapons[i].init)
                    if (!weapons[i].infinityAmmo)
                    {
                        // Reserve is set so that reserve plus magazine equals a full load:
                        // maxTotalAmmo 90, magazineSize 30 and current 10 give 90 + 20 = 110.
                        var ammo = weapons[i].maxTotalAmmo + (weapons[i].magazineSize - weapons[i].currentMagazineSize);
                        if (weapons[i].totalAmmo != ammo)
                        {
                            weapons[i].totalAmmo = ammo;
                            // The sound plays once for each weapon whose reserve actually changed.
                            if (takeSound != null)
                            {
                                PlaySound(takeSound, transform.position);
                            }
                        }
                    }

        }
    }
}
