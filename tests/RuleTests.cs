// GameController's tasks and save, the UI helpers, Options' range, and the small helpers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Counts each time the object becomes enabled, so a test can tell that a child was switched off
/// and back on.
/// </summary>
public class EnableCounter : MonoBehaviour
{
    public int count;
    void OnEnable() { count++; }
}

public class RuleTests
{
    /// <summary>
    /// AsyncUpdate runs its step once per frame while the condition holds, then runs the finish
    /// callback; a task whose condition is false at once logs nothing.
    /// </summary>
    [Fact]
    public void AsyncUpdateStepsWhileTheConditionHoldsThenFinishesAndChainsNextFrame()
    {
        using var game = new Game(1);
        var log = new List<string>();
        int n = 0;
        GameController.AsyncUpdate(() => false, () => log.Add("never"));
        GameController.AsyncUpdate(() => n < 2, () => { n++; log.Add("step" + n); }, () =>
        {
            log.Add("end");
            GameController.AsyncUpdate(() => true, () => log.Add("chained"));
        });
        // After one frame only the first step has run.
        game.Frames(1);
        Assert.Equal(new[] { "step1" }, log);
        // Over three more frames: step2 on the first, end on the second when n reaches 2, and the
        // task added inside the finish callback runs on the third, not on the frame it was added.
        game.Frames(3);
        Assert.Equal(new[] { "step1", "step2", "end", "chained" }, log);
    }

    [Fact]
    public void TheSaveKeepsLevelHealthAmmoAndEmptySlots()
    {
        using var game = new Game(1);
        // Health 55 is saved with the first level; the first slot saves as -1 because it is empty,
        // and the pistol entry keeps its 12-round magazine.
        Game.Player.health = 55;
        GameController.SaveGame();
        var data = GameController.LoadSaveData();
        Assert.Equal(1, data.currentLevel);
        Assert.Equal(55, data.health);
        Assert.Equal(-1, data.firstWeapon);
        Assert.Equal(0, data.secondWeapon);
        Assert.Equal(0, data.currentWeapon);
        Assert.Equal(12, data.weapons[0].ammoMagazine);
        // Health and pistol ammo are changed so that LoadGame must restore them: health goes back
        // to 55, the pistol's total to 48, and the rifle stays disabled.
        Game.Player.health = 10;
        Game.Weapon("Pistol").totalAmmo = 1;
        GameController.LoadGame();
        Assert.Equal(55, Game.Player.health);
        Assert.Equal(48, Game.Weapon("Pistol").totalAmmo);
        Assert.False(Game.Weapon("Rifle").enabled);
        // After deletion the save no longer exists, and loading its data returns null instead of
        // stale values.
        GameController.DeleteSave();
        Assert.False(GameController.IsSaveDataExists());
        Assert.Null(GameController.LoadSaveData());
    }

    [Fact]
    public void ASavedSensitivityAboveOneSurvivesTheSlidersRange()
    {
        using var game = new Game();
        // The preference is written before Host.Start so that Options reads 2 when it starts.
        PlayerPrefs.SetFloat("Options.MouseSensitivity", 2);
        game.Host.Start(0);
        game.Run("click Button Options");
        Assert.Equal(2f, Game.Find("Mouse Sensitivity Slider").GetComponent<Slider>().value);
        // The slider shows 2 from the save, yet moving it to 0 stores 0.1, so 0.1 is the lowest
        // sensitivity set through the slider.
        game.Run("set Mouse Sensitivity Slider 0");
        Assert.Equal(0.1f, Options.mouseSensitivity);
    }

    [Fact]
    public void UIAnimationClosesAndOpensThePanelBlockingInputMeanwhile()
    {
        using var game = new Game();
        var panel = Game.Find("Panel");
        // While Close plays, the EventSystem's object is switched off, so UI input is blocked
        // until the animation ends.
        game.Run("anim Panel Close");
        game.Frames(1);
        Assert.False(Game.Get<EventSystem>().gameObject.activeSelf);
        game.Frames(120);
        Assert.False(panel.activeSelf);
        Assert.True(Game.Get<EventSystem>().gameObject.activeSelf);
        // Open activates the panel at once; once it finishes, the panel's alpha is back at 1.
        game.Run("anim Panel Open");
        Assert.True(panel.activeSelf);
        game.Frames(120);
        Assert.False(panel.GetComponent<UIAnimation>().IsPlaying());
        Assert.Equal(1f, panel.GetComponent<Image>().color.a);

        // With Root pointed at a separate backdrop and Refresh called, Close still plays after the
        // panel is moved and the clip's positions are changed, and the backdrop's alpha follows
        // the panel's.
        var animation = panel.GetComponent<UIAnimation>();
        var backdrop = new GameObject("Backdrop", typeof(Image));
        animation.Root = backdrop.transform;
        animation.Refresh();
        panel.transform.position = new Vector3(1000, 0, 0);
        animation.Clips[1].AnimateFrom = new Vector3(0, -40, 0);
        animation.Clips[1].AnimateTo = new Vector3(0, 40, 0);
        animation.Animate("Close");
        game.Frames(1);
        Assert.True(animation.IsPlaying());
        Assert.Equal(panel.GetComponent<Image>().color.a, backdrop.GetComponent<Image>().color.a);
    }

    [Fact]
    public void DragWindowFollowsThePointer()
    {
        using var game = new Game();
        game.Run("click Button Options");
        // Drags add up: 10,20 then 5,0 leave the window at 15,20, and an unknown name returns a
        // message instead of failing.
        Assert.Equal("Options at (10.0, 20.0)", game.Run("drag Options 10 20"));
        Assert.Equal("Options at (15.0, 20.0)", game.Run("drag Options 5 0"));
        Assert.Equal("No shown draggable named Nothing", game.Run("drag Nothing 1 1"));
    }

    [Fact]
    public void DemoReactivatorSwitchesItsChildrenOffAndOnRepeatedly()
    {
        using var game = new Game();
        var counter = Game.Find("Demo Child").AddComponent<EnableCounter>();
        int before = counter.count;
        // A little over 180 frames is enough for at least one off-and-on cycle.
        game.Frames(3 * 60 + 2);
        int once = counter.count;
        Assert.True(once > before);
        game.Frames(3 * 60);
        // The next 180 frames add the same number of enables as the first window did (once minus
        // before), so the switching keeps repeating.
        Assert.Equal(2 * once - before, counter.count);
    }

    [Fact]
    public void MouseLookClampKeepsTheSignOfTheRemainder()
    {
        var look = new GameObject("Look").AddComponent<MouseLook>();
        // 370 wraps to 10 and -370 to -10, so the wrap keeps the sign; 100 lies outside -80..80
        // and is clamped to 80.
        Assert.Equal(10f, look.ClampAngle(370, -360, 360));
        Assert.Equal(-10f, look.ClampAngle(-370, -360, 360));
        Assert.Equal(80f, look.ClampAngle(100, -80, 80));
    }

    [Fact]
    public void RemapExtrapolatesOutsideTheSourceRange()
    {
        // 5 is halfway through 0..10, so it maps to 150; 15 is not clamped and extrapolates to
        // 250.
        Assert.Equal(150f, 5f.Remap(0, 10, 100, 200));
        Assert.Equal(250f, 15f.Remap(0, 10, 100, 200));
    }

    [Fact]
    public void UnityExtensionsTestLayersFindInactiveChildrenAndShuffle()
    {
        using var game = new Game(1);
        LayerMask mask = LayerMask.GetMask("Player", "Enemy");
        // Contains tests the layer's bit, so the player layer is found in the mask and the
        // body-part layer is not.
        Assert.True(mask.Contains(Host.PlayerLayer));
        Assert.False(mask.Contains(Host.BodyPartLayer));
        var pause = Game.Find("Menu").transform.FindInactive("Pause Root");
        Assert.NotNull(pause);
        Assert.False(pause.activeSelf);
        var items = new[] { 1, 2, 3, 4, 5 };
        // A seeded shuffle only reorders the items, so sorting gives back exactly 1 to 5.
        new System.Random(3).Shuffle(items);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, items.OrderBy(x => x));
    }
}
