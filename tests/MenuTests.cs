// Tests of the menus: title Start and Load, Options, Quit, Pause and Resume, music.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartDeletesTheSaveAndLoadsLevelOne()
    {
        using var game = new Game(1);
        // The save is written first, so the final assertion shows that Start removes an existing
        // save rather than merely not making one.
        GameController.SaveGame();
        game.Run("press Escape");
        game.Run("click Button Start");
        Assert.Equal(1, Game.Scene);
        Assert.False(GameController.IsSaveDataExists());
    }

    [Fact]
    public void LoadIsDisabledAndDimmedWithoutASave()
    {
        using var game = new Game();
        Assert.Equal("Button Load is disabled", game.Run("click Button Load"));
        // The label is the button's first child; its alpha of 0.25 is the dimmed look checked
        // here.
        Assert.Equal(0.25f, Game.Find("Button Load").transform.GetChild(0).GetComponent<Text>().color.a);
    }

    [Fact]
    public void LoadBringsBackTheSavedLevelHealthAndAmmo()
    {
        using var game = new Game(1);
        Game.Player.health = 40;
        Game.Weapon("Pistol").currentMagazineSize = 3;
        // Saving with 1 records level 1 as done, so Load below is expected to open scene 2, the
        // level after it.
        GameController.SaveGame(1);
        game.Host.Start(0);
        // The title scene needs two frames to load before its Load button can be found.
        game.Frames(2);
        game.Run("click Button Load");
        game.Frames(2);
        Assert.Equal(2, Game.Scene);
        Assert.Equal(40, Game.Player.health);
        Assert.Equal(3, Game.Weapon("Pistol").currentMagazineSize);
        // The total of 48 is the pistol's untouched starting total: changing the magazine to 3
        // left totalAmmo alone, and the save brings both back.
        Assert.Equal(48, Game.Weapon("Pistol").totalAmmo);
        // The flag must be cleared once the load is done, so a later scene start does not restore
        // the save again.
        Assert.False(GameController.gameIsLoadingFromSave);
    }

    [Fact]
    public void OptionsApplyAtOnceAreKeptAndClose()
    {
        using var game = new Game();
        game.Run("click Button Options");
        game.Run("set Mouse Sensitivity Slider 2.5");
        game.Run("set Sound Volume Slider 0.4");
        game.Run("set Graphics Dropdown 2");
        // Each control applies at once, with no Apply step: sensitivity, listener volume and
        // quality level change as soon as they are set.
        Assert.Equal(2.5f, Options.mouseSensitivity);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("Options.MouseSensitivity"));
        // Asking for 9 leaves the sensitivity at 3, because the slider clamps to its maxValue, so
        // 3 is the slider's upper end.
        game.Run("set Mouse Sensitivity Slider 9");
        Assert.Equal(3f, Options.mouseSensitivity);
        game.Run("click Close Button");
        Assert.Null(Game.Find("Options"));
    }

    [Fact]
    public void KeptOptionsApplyWhenASceneStarts()
    {
        using var game = new Game();
        // Preferences are written before Start, and one frame after the click lets the new scene's
        // startup read them.
        PlayerPrefs.SetFloat("Options.MouseSensitivity", 2.5f);
        PlayerPrefs.SetFloat("Options.SoundVolume", 0.4f);
        game.Run("click Button Start");
        game.Frames(1);
        Assert.Equal(2.5f, Options.mouseSensitivity);
        Assert.Equal(0.4f, AudioListener.volume);
    }

    [Fact]
    public void QuitOnTheTitleQuitsAtOnce()
    {
        using var game = new Game();
        game.Run("click Button Quit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void QuitInPlayAsksFirstAndMenuReturnsToTheTitle()
    {
        using var game = new Game(1);
        game.Run("press Escape");
        // In play, Quit opens a prompt instead of quitting; No closes it, and the Menu button
        // returns to the title without setting QuitRequested.
        game.Run("click Button Quit");
        Assert.NotNull(Game.Find("Quit Prompt"));
        game.Run("click No Button");
        Assert.Null(Game.Find("Quit Prompt"));
        game.Run("click Button Quit");
        game.Run("click Menu Button");
        Assert.Equal(0, Game.Scene);
        Assert.False(EngineHost.QuitRequested);
    }

    [Fact]
    public void EscapePausesAndResumeResumes()
    {
        using var game = new Game(1);
        game.Run("press Escape");
        // Pausing stops game time through a timeScale of 0 and pauses all audio through the
        // listener.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.NotNull(Game.Find("Pause Root"));
        game.Run("click Button Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Game.Find("Pause Root"));
        // Resume must bring the crosshair back as well as restore the time scale.
        Assert.NotNull(Game.Find("Crosshair"));
    }

    [Fact]
    public void MusicPlaysAcrossLoadsAndFadesUnderTheMenu()
    {
        using var game = new Game();
        var music = Game.Get<AudioPlayer>().GetComponent<AudioSource>();
        // The music is expected to fade to a stop within ten frames while Options is open, and to
        // start again within ten frames after it closes.
        Assert.True(music.isPlaying);
        game.Run("click Button Options");
        game.Frames(10);
        Assert.False(music.isPlaying);
        game.Run("click Close Button");
        game.Frames(10);
        Assert.True(music.isPlaying);
        game.Run("click Button Start");
        game.Frames(30);
        // After the new level loads, only one AudioPlayer is left, and the source taken on the
        // title is still playing, so the player made on the title is the one that carried over.
        Assert.Single(Object.FindObjectsOfType<AudioPlayer>());
        Assert.Equal(0.3f, Game.Get<AudioPlayer>().defaultVolume);
        Assert.True(music.isPlaying);
    }
}
