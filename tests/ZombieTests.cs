// Tests of zombies and the player's death, and the damage, dismember and spawn rules.
using System.Linq;
using UnityEngine;
using Xunit;

public class ZombieTests
{
    /// <summary>
    /// Looked up again through Game.Get on every use.
    /// </summary>
    static ZombieSpawner Spawner => Game.Get<ZombieSpawner>();

    /// <summary>
    /// Takes the first zombie in the spawner's list, moves it and turns it 180° about Y so it faces
    /// -z.
    /// </summary>
    static Zombie Place(Vector3 position)
    {
        var zombie = Spawner.GetZombies()[0];
        zombie.transform.position = position;
        zombie.transform.rotation = Quaternion.Euler(0, 180, 0);
        return zombie;
    }

    /// <summary>
    /// Finds a direct child of the zombie by name, such as Head, Left Arm or Torso.
    /// </summary>
    static Transform Part(Zombie zombie, string name) => zombie.transform.Find(name);

    [Fact]
    public void AZombieShotDeadLosesItsHeadAndIsRemovedAfterTheDelay()
    {
        using var game = new Game(1);
        // Level 1 starts with five zombies.
        Assert.Equal(5, Spawner.GetZombies().Count);
        var zombie = Place(new Vector3(0, 0, 5));
        game.Frames(40);
        game.Run("press Fire1");
        Assert.Equal(50f, zombie.health);
        game.Frames(10);
        game.Run("press Fire1");
        Assert.True(zombie.health <= 0);
        Assert.False(zombie.enabled);
        Assert.Null(Part(zombie, "Head").Find("Head Mesh"));
        // After about five seconds the dead zombie leaves the spawner's list and is destroyed,
        // which makes the Unity object test false.
        game.Frames(5 * 60 + 5);
        Assert.Equal(4, Spawner.GetZombies().Count);
        Assert.False(zombie);
    }

    [Fact]
    public void BodyPartsScaleDamageAndSeverOnlyPastTheThresholds()
    {
        using var game = new Game(1);
        var zombie = Place(new Vector3(0, 0, 20));
        var arm = Part(zombie, "Left Arm");
        // The torso hit of 80 then takes health from 80 to exactly 0, while the arm hit of 40 is
        // scaled before it is applied.
        zombie.DoDamage(arm, 40, arm.position, Vector3.up);
        Assert.Equal(80f, zombie.health);
        zombie.DoDamage(Part(zombie, "Torso"), 80, arm.position, Vector3.up);
        Assert.Equal(0f, zombie.health);
        // Hits still count after death: two more arm hits leave the mesh in place, and the third
        // severs it on the next frame, disabling its collider and leaving no Rigidbody on the arm.
        zombie.DoDamage(arm, 40, arm.position, Vector3.up);
        zombie.DoDamage(arm, 40, arm.position, Vector3.up);
        Assert.NotNull(arm.Find("Left Arm Mesh"));
        zombie.DoDamage(arm, 40, arm.position, Vector3.up);
        game.Frames(1);
        Assert.Null(arm.Find("Left Arm Mesh"));
        Assert.False(arm.GetComponent<Collider>().enabled);
        Assert.Null(arm.GetComponent<Rigidbody>());

        var torso = Part(zombie, "Torso");
        // A torso hit of 100 never removes the torso mesh.
        zombie.DoDamage(torso, 100, torso.position, Vector3.up);
        game.Frames(1);
        Assert.NotNull(torso.Find("Torso Mesh"));
    }

    [Fact]
    public void AnAlertedZombieChasesAndHitsThePlayerWithAnIndicator()
    {
        using var game = new Game(1);
        var zombie = Place(new Vector3(0, 0, 3));
        game.Frames(2);
        zombie.MakeAggressive();
        game.Frames(4 * 60);
        Assert.True(zombie.IsAggressive());
        Assert.True(Game.Player.health < 100);
        Assert.NotNull(Game.Find("Damage Indicator(Clone)"));
        // Each hit spawns a damage indicator under UI Root.
        Assert.Equal("UI Root", Game.Find("Damage Indicator(Clone)").transform.parent.name);
    }

    [Fact]
    public void ANearZombieSeesThePlayerAndAShotOneAlarmsItsNeighbour()
    {
        using var game = new Game(1);
        var zombies = Spawner.GetZombies();
        // All zombies start far off at x = -25, then four are placed as pairs.
        for (int i = 0; i < zombies.Count; i++) zombies[i].transform.position = new Vector3(-25, 0, 40 - i * 10);
        zombies[0].transform.position = new Vector3(0, 0, 8);
        zombies[1].transform.position = new Vector3(0, 0, 11);
        zombies[2].transform.position = new Vector3(4, 0, 30);
        zombies[3].transform.position = new Vector3(4, 0, 34);
        game.Frames(3 * 60);
        // The zombie at distance 8 turns aggressive on its own; the one at 11 does not.
        Assert.True(zombies[0].IsAggressive());
        Assert.False(zombies[1].IsAggressive());
        Assert.False(zombies[3].IsAggressive());
        var torso = Part(zombies[2], "Torso");
        // Damaging zombie 2 at z = 30 alarms zombie 3 four units away, but not zombie 4 left at
        // (-25, 0, 0).
        zombies[2].DoDamage(torso, 10, torso.position, Vector3.up);
        game.Frames(2 * 60);
        Assert.True(zombies[3].IsAggressive());
        Assert.False(zombies[4].IsAggressive());
    }

    [Fact]
    public void ThePlayerDiesAtZeroHealthAndTheMenuOpens()
    {
        using var game = new Game(1);
        // 150 damage clamps health at 0, disables the player, drops the weapon and pauses time.
        Game.Player.ReceiveDamage(Spawner.GetZombies()[0].transform, 150);
        Assert.Equal(0, Game.Player.health);
        Assert.False(Game.Player.enabled);
        Assert.Null(Game.Player.GetCurrentWeapon());
        Assert.Equal(0f, Time.timeScale);
        // Start restores full health and normal time within two frames.
        game.Run("click Button Start");
        game.Frames(2);
        Assert.Equal(100, Game.Player.health);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SpawnedZombiesKeepOutOfSafeZonesAndOnlyNearOnesStayActive()
    {
        using var game = new Game(1);
        // A zombie placed far away is deactivated, and it becomes active again once it is moved
        // near.
        var far = Place(new Vector3(25, 0, 44));
        game.Frames(20);
        Assert.False(far.gameObject.activeSelf);
        far.transform.position = new Vector3(0, 0, 20);
        game.Frames(20);
        Assert.True(far.gameObject.activeSelf);
        var zone = GameObject.FindGameObjectsWithTag("SafeZone")[0];
        zone.transform.position = new Vector3(0, 0, 20);
        // A zone 14 wide covering z = 20 blocks every spawn; narrowed to 6, spawns succeed, and
        // none of the zombies past the first five lies inside its bounds.
        zone.transform.localScale = new Vector3(14, 4, 30);
        Assert.Equal(0, Spawner.Spawn());
        zone.transform.localScale = new Vector3(6, 4, 30);
        Assert.True(Spawner.Spawn() > 0);
        Assert.All(Spawner.GetZombies().Skip(5), z => Assert.False(zone.GetComponent<Renderer>().bounds.Contains(z.transform.position)));
        // Spawning still succeeds with the player raised 1.5 units.
        Game.Player.transform.position += Vector3.up * 1.5f;
        Assert.True(Spawner.Spawn() > 0);
    }
}
