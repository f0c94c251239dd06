// Tests of play: level exit, moving and looking, weapons, pickups, doors, zombies, player death.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// First throws when no door has the name, so a renamed door fails the test at once.
    /// </summary>
    static Door Door(string name) => Object.FindObjectsOfType<Door>().First(d => d.name == name);

    [Fact]
    public void WalkingThroughTheDoorIntoTheExitSavesAndLoadsTheNextLevel()
    {
        using var game = new Game(1);
        Game.Weapon("Pistol").currentMagazineSize = 5;
        game.Run("hold Vertical 1");
        // The closed door stops the forward walk short of z 7.5; only after E opens it do 150 more
        // frames carry the player into the exit.
        game.Frames(100);
        Assert.True(Game.Player.transform.position.z < 7.5f);
        game.Run("press E");
        game.Frames(150);
        Assert.Equal(2, Game.Scene);
        // The save records the level just finished (1) while scene 2 loads, and two more frames
        // let the new level restore the magazine of 5.
        Assert.Equal(1, GameController.LoadSaveData().currentLevel);
        game.Frames(2);
        Assert.Equal(5, Game.Weapon("Pistol").currentMagazineSize);
    }

    [Fact]
    public void TheLastLevelsExitGoesToTheTitleWithoutSaving()
    {
        using var game = new Game(2);
        // On the last level the door is opened directly with Interact, so the walk alone must
        // reach the exit within 250 frames.
        Door("Door").Interact(Vector3.forward);
        game.Run("hold Vertical 1");
        game.Frames(250);
        Assert.Equal(0, Game.Scene);
        Assert.False(GameController.IsSaveDataExists());
    }

    [Fact]
    public void AxesMoveAndTurnThePlayerWithFootstepsFromTheGround()
    {
        using var game = new Game(1);
        game.Run("hold Horizontal -1");
        game.Frames(30);
        // Thirty frames of Horizontal at -1 are expected to move the player about 2 units along
        // negative x, checked to one decimal place.
        Assert.Equal(-2f, Game.Player.transform.position.x, 1);
        Assert.StartsWith("Step", Game.Player.GetComponent<AudioSource>().clip.name);
        // Horizontal is reset to 0 first, so only the mouse turns the player in the next step.
        game.Run("hold Horizontal 0");
        Options.mouseSensitivity = 2;
        game.Run("hold Mouse X 1");
        game.Frames(10);
        // Ten frames of Mouse X at 1 with sensitivity 2 turn the player 40 degrees to the left;
        // eulerAngles gives 0 to 360, so -40 reads as 320.
        Assert.Equal(320f, Game.Player.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void FiringEmptiesTheMagazineAndLeavesHolesThenReloadRefills()
    {
        using var game = new Game(1);
        Game.Player.transform.position = new Vector3(-5, 0, 0);
        // Forty frames pass before firing, as in the other weapon tests, before the shot is taken.
        game.Frames(40);
        game.Run("press Fire1");
        Assert.Equal(11, Game.Weapon("Pistol").currentMagazineSize);
        Assert.NotNull(Game.Find("Bullet Hole(Clone)"));
        Assert.True(Weapon.showCrosshair);
        game.Run("press R");
        game.Frames(100);
        Assert.Equal(12, Game.Weapon("Pistol").currentMagazineSize);
        // The reload refills only the one round fired, so the magazine returns to 12 and the total
        // drops from 48 to 47.
        Assert.Equal(47, Game.Weapon("Pistol").totalAmmo);
    }

    [Fact]
    public void ADryMagazineReloadsByItselfAndAnEmptyOneOnlyClicks()
    {
        using var game = new Game(1);
        var pistol = Game.Weapon("Pistol");
        game.Frames(40);
        pistol.currentMagazineSize = 1;
        pistol.totalAmmo = 2;
        game.Run("press Fire1");
        // Firing the last round starts a reload by itself; the magazine then takes both remaining
        // rounds, leaving 2 and a total of 0.
        Assert.True(pistol.IsReloading());
        game.Frames(100);
        Assert.Equal(2, pistol.currentMagazineSize);
        Assert.Equal(0, pistol.totalAmmo);
        pistol.currentMagazineSize = 0;
        game.Run("press Fire1");
        // With both the magazine and the total at 0, firing does not reload and only plays the
        // empty clip.
        Assert.False(pistol.IsReloading());
        Assert.Equal("Pistol Empty", pistol.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void InfiniteAmmoNeverRunsOutAndTheScopeHidesTheCrosshair()
    {
        using var game = new Game(1);
        var shotgun = Game.Weapon("Shotgun");
        shotgun.enabled = true;
        game.Run("press Alpha1");
        game.Frames(40);
        game.Run("hold Fire1 1");
        game.Frames(60);
        // After 60 frames of holding Fire1, the shotgun's magazine still reads 8, so shots use no
        // ammo.
        Assert.Equal(8, shotgun.currentMagazineSize);
        game.Run("hold Fire1 0");
        game.Run("press Fire2");
        Assert.True(shotgun.IsScopeUsed());
        Assert.False(Weapon.showCrosshair);
        // The scope hides the crosshair both through the static flag and by disabling the
        // crosshair Image.
        Assert.False(Game.Find("Crosshair").GetComponent<UnityEngine.UI.Image>().enabled);
        // Alpha2 selects the pistol, as Alpha1 selected the shotgun.
        game.Run("press Alpha2");
        Assert.Equal("Pistol", Game.Player.GetCurrentWeapon().name);
    }

    [Fact]
    public void TakingTheRifleDrawsItAndTheHintShows()
    {
        using var game = new Game(1);
        Assert.Equal("Take the Rifle", Game.Find("Hint Text").GetComponent<UnityEngine.UI.Text>().text);
        game.Frames(40);
        game.Run("press E");
        Assert.Equal("Rifle", Game.Player.GetCurrentWeapon().name);
        // Taking the rifle draws it at once with a full magazine of 30.
        Assert.Equal(30, Game.Weapon("Rifle").currentMagazineSize);
        game.Frames(1);
        // The item is gone only one frame later, so the object is removed at the end of the frame
        // rather than during Take.
        Assert.Null(Game.Find("Rifle Item"));
    }

    [Fact]
    public void ASwapDropsTheOldWeaponsItemWithoutRefillAndIsRefusedWhileFiring()
    {
        using var game = new Game(1);
        game.Frames(40);
        game.Run("press E");
        var rifle = Game.Weapon("Rifle");
        game.Frames(40);
        game.Run("hold Fire1 1");
        game.Frames(1);
        // With Fire1 held on the rifle, taking the shotgun is refused and the rifle stays drawn.
        Game.Find("Shotgun Item(Clone)").GetComponent<Item>().Take();
        Assert.Equal("Rifle", Game.Player.GetCurrentWeapon().name);
        game.Run("hold Fire1 0");
        game.Frames(20);
        Game.Find("Shotgun Item(Clone)").GetComponent<Item>().Take();
        Assert.Equal("Shotgun", Game.Player.GetCurrentWeapon().name);
        Assert.False(rifle.enabled);
        var dropped = Game.Find("Rifle Item(Clone)").GetComponent<WeaponItem>();
        // The dropped rifle has addAmmo off, so picking it up again must add no rounds.
        Assert.False(dropped.addAmmo);
        int magazine = rifle.currentMagazineSize;
        game.Frames(40);
        dropped.Take();
        Assert.Equal(magazine, rifle.currentMagazineSize);
        // Taking the dropped rifle back keeps its partly used magazine and a total of 90, showing
        // that no refill was given.
        Assert.Equal(90, rifle.totalAmmo);
    }

    [Fact]
    public void AmmoAndFirstAidKitsTopUp()
    {
        using var game = new Game(1);
        var pistol = Game.Weapon("Pistol");
        game.Frames(40);
        pistol.currentMagazineSize = 2;
        pistol.totalAmmo = 10;
        Game.Find("Ammo Box").GetComponent<Item>().Take();
        // The ammo box adds 48 rounds to the pistol's total of 10, giving 58.
        Assert.Equal(58, pistol.totalAmmo);
        var kit = Game.Find("First Aid Kit").GetComponent<Item>();
        kit.Take();
        // At full health the kit is not used up and stays in the scene.
        Assert.NotNull(Game.Find("First Aid Kit"));
        Game.Player.health = 70;
        kit.Take();
        game.Frames(1);
        // At 70 the kit brings health to 100 and is removed one frame later.
        Assert.Equal(100, Game.Player.health);
        Assert.Null(Game.Find("First Aid Kit"));
    }

    [Fact]
    public void OutlinesShowOnlyWithinTenUnits()
    {
        using var game = new Game(1);
        var outline = Game.Find("Rifle Item").GetComponentInChildren<cakeslice.Outline>();
        Assert.True(outline.enabled);
        // Moving the player to z -9 is expected to put the rifle item beyond the outline distance,
        // so the outline turns off within two frames.
        Game.Player.transform.position = new Vector3(0, 0, -9);
        game.Frames(2);
        Assert.False(outline.enabled);
    }

    [Fact]
    public void ItemsMayBeRemovedByChance()
    {
        using var game = new Game(1);
        var prefab = Game.Get<Weapon>().itemPrefab;
        prefab.GetComponent<Item>().canBeNull = true;
        // With canBeNull set, a chance of 0 should make the copy destroy itself and a chance of
        // 100 should keep it; Assert.False on a Unity object is true once it is destroyed.
        prefab.GetComponent<Item>().itemChance = 0;
        var always = Object.Instantiate(prefab);
        prefab.GetComponent<Item>().itemChance = 100;
        var never = Object.Instantiate(prefab);
        game.Frames(2);
        Assert.False(always);
        Assert.True(never);
    }

    [Fact]
    public void DoorsOpenAndCloseWithTheirColliderAndObstacleAndLockedOnesRattle()
    {
        using var game = new Game(1);
        var door = Door("Door");
        // The player stands at z 6.5 so that E reaches the door; 120 frames allow the opening to
        // finish.
        Game.Player.transform.position = new Vector3(0, 0, 6.5f);
        game.Run("press E");
        game.Frames(120);
        Assert.True(door.IsOpened());
        // An open door turns its collider into a trigger so it no longer blocks, and switches off
        // its NavMeshObstacle so agents can path through it.
        Assert.True(door.GetComponent<BoxCollider>().isTrigger);
        Assert.False(door.GetComponent<NavMeshObstacle>().enabled);
        game.Run("press E");
        // Right after E the collider is still a trigger; it becomes solid and the obstacle returns
        // only once the closing has finished.
        Assert.True(door.GetComponent<BoxCollider>().isTrigger);
        game.Frames(120);
        Assert.False(door.IsOpened());
        Assert.False(door.GetComponent<BoxCollider>().isTrigger);
        Assert.True(door.GetComponent<NavMeshObstacle>().enabled);

        var locked = Door("Locked Door");
        locked.Interact(Vector3.forward);
        game.Frames(120);
        Assert.False(locked.IsOpened());
        // A locked door stays shut and plays its locked clip instead of moving.
        Assert.Equal("Door Locked", locked.GetComponent<AudioSource>().clip.name);

        // Setting opened before copying makes the copy begin open, so after one frame its collider
        // is already a trigger and its obstacle is off.
        door.opened = true;
        var preset = Object.Instantiate(door.gameObject).GetComponent<Door>();
        game.Frames(1);
        Assert.True(preset.GetComponent<BoxCollider>().isTrigger);
        Assert.False(preset.GetComponent<NavMeshObstacle>().enabled);
    }
}
