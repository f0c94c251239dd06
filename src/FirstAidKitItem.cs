/*
 * Health pickup that plays its take sound, adds healthValue to the player and removes itself, and
 * is not used while the player's health is 100 or more.
 */
using UnityEngine;

public class FirstAidKitItem : Item
{
    public int healthValue = 50;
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
        if (player.health >= 100)
            return;
        base.Take();
        player.AddHealth(healthValue);
        Destroy(gameObject);
    }
}
