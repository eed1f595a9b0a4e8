/*
 * Runs the game without a server and drives it through host commands, whose replies are screen
 * text that begins with the list of active canvases. The tests check screen changes, the
 * one-second gate on escape, that a failing command gets a one-line reply, muting, score and
 * record kept in PlayerPrefs, timed alerts and the ad call.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs that need no server: start, menus, sound, score and record, alerts.</summary>
public class OfflineJobTests : GameTest
{
    [Fact]
    public void StartShowsTheMainMenuAndEscapeQuitsThereOrReturnsToIt()
    {
        StartGame();
        Assert.StartsWith("canvases: pMainMenu\n", host.Run("look"));

        host.Run("click HUDCanvasManager.OpenScreen 3");
        // More than a second passes first, so the next escape is accepted. From screen 3 it
        // returns to the main menu, menu 0, without quitting.
        host.Run("wait 1.1");
        Assert.StartsWith("canvases: pMainMenu\n", host.Run("key escape"));
        Assert.Equal(0, HUDCanvasManager.instance.currentMenu);
        Assert.False(Engine.quit);

        // Escape acts again only after another second has built up.
        host.Run("click HUDCanvasManager.OpenScreen 1");
        // This escape comes right after the last accepted one, so it is ignored and menu 1 stays
        // open.
        host.Run("key escape");
        Assert.Equal(1, HUDCanvasManager.instance.currentMenu);
        host.Run("wait 1.1");
        Assert.StartsWith("canvases: pMainMenu\n", host.Run("key escape"));
        Assert.Equal(0, HUDCanvasManager.instance.currentMenu);

        host.Run("wait 1.1");
        // On the main menu an accepted escape sets Engine.quit instead of changing screens.
        host.Run("key escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ACommandThatFailsIsAnsweredInOneLineAndTheGameGoesOn()
    {
        StartGame();
        // A failing command is answered as "could not do", the command, a colon and the
        // exception's message.
        Assert.Equal("could not do drag e2 e4: Sequence contains no elements\n", host.Run("drag e2 e4"));
        Assert.StartsWith("could not do select two: ", host.Run("select two"));
        Assert.StartsWith("could not do click HUDCanvasManager.OpenScreen x: ", host.Run("click HUDCanvasManager.OpenScreen x"));
        // The script's own exception behind a button: no player yet to give up for.
        Assert.Equal("could not do click HUDCanvasManager.Giveup: Object reference not set to an instance of an object.\n",
            host.Run("click HUDCanvasManager.Giveup"));
        // After the failures the screen is unchanged, and the next command still works.
        Assert.Equal("canvases: pMainMenu\n", host.Run("look"));
        Assert.StartsWith("canvases: pChooseGun\n", host.Run("click HUDCanvasManager.OpenScreen 1"));
    }

    [Fact]
    public void OpenScreenMovesBetweenTheScreensAndCreditsShowAndClose()
    {
        StartGame();
        // Each screen turns on its own canvas and off only those its case names.
        Assert.StartsWith("canvases: pChooseGun\n", host.Run("click HUDCanvasManager.OpenScreen 1"));
        // Screen 3 adds pOptions and leaves pChooseGun on, which shows that a screen turns off
        // only the canvases it names.
        Assert.StartsWith("canvases: pOptions, pChooseGun\n", host.Run("click HUDCanvasManager.OpenScreen 3"));
        Assert.StartsWith("canvases: pChooseGun, hudCredits\n", host.Run("click HUDCanvasManager.OpenScreen 4"));
        Assert.StartsWith("canvases: pChooseGun, controlls\n", host.Run("click HUDCanvasManager.OpenScreen 5"));
        Assert.StartsWith("canvases: pChooseGun, controlls, lobbyRoom\n", host.Run("click HUDCanvasManager.OpenScreen 6"));
        Assert.Equal(6, HUDCanvasManager.instance.currentMenu);
        // The credits canvas can be shown and closed while menu 6 stays current.
        Assert.Contains("hudCredits", host.Run("click HUDCanvasManager.ShowHudCredits"));
        Assert.DoesNotContain("hudCredits", host.Run("click HUDCanvasManager.ClosehudCredits"));
        // Escape is ignored on the lobby.
        host.Run("wait 1.1");
        host.Run("key escape");
        Assert.Equal(6, HUDCanvasManager.instance.currentMenu);
    }

    [Fact]
    public void MutingSwapsTheIconStopsTheMusicAndSilencesSounds()
    {
        StartGame();
        host.Run("click HUDCanvasManager.OpenScreen 3");
        // PlayMusic starts the music, which the screen reports as "sound: music".
        Assert.Contains("sound: music", host.Run("click HUDCanvasManager.PlayMusic"));
        // A sound is skipped while the music keeps the source busy.
        HUDCanvasManager.instance.PlayAudio(HUDCanvasManager.instance.buttonSound);
        Assert.Contains("sound: music", host.Run("look"));

        // The first SetNoSound mutes: the icon becomes nosound, the music stops, and later
        // PlayMusic and PlayAudio calls make no sound.
        string muted = host.Run("click GameManager.SetNoSound");
        Assert.Contains("btnSound [nosound]", muted);
        Assert.DoesNotContain("sound: ", muted);
        Assert.DoesNotContain("sound: ", host.Run("click HUDCanvasManager.PlayMusic"));
        HUDCanvasManager.instance.PlayAudio(HUDCanvasManager.instance.buttonSound);
        Assert.DoesNotContain("sound: ", host.Run("look"));

        // The second call unmutes and swaps the icon back, but the music starts again only when
        // PlayMusic is clicked.
        string unmuted = host.Run("click GameManager.SetNoSound");
        Assert.Contains("btnSound [sound]", unmuted);
        Assert.DoesNotContain("sound: ", unmuted);
        Assert.Contains("sound: music", host.Run("click HUDCanvasManager.PlayMusic"));
        // A second PlayMusic click while music plays stops it again.
        Assert.DoesNotContain("sound: ", host.Run("click HUDCanvasManager.PlayMusic"));
    }

    [Fact]
    public void ScoreAndRecordAreKeptAndAlertsAndLoadingImageShowAndClear()
    {
        StartGame();
        Assert.Equal(0, PlayerPrefs.GetInt("record"));
        // Each AddScore adds 10, so two calls show "20".
        host.Run("click GameManager.AddScore");
        host.Run("click GameManager.AddScore");
        Assert.Equal("20", HUDCanvasManager.instance.txtScore.text);
        host.Run("click HUDCanvasManager.UpdateKills");
        // Record stores the score, and the record too because 20 is above the stored 0.
        host.Run("click HUDCanvasManager.Record");
        Assert.Equal(20, PlayerPrefs.GetInt("score"));
        Assert.Equal(20, PlayerPrefs.GetInt("record"));
        // A lower score keeps the record.
        GameManager.instance.score = 10;
        host.Run("click HUDCanvasManager.Record");
        Assert.Equal(20, PlayerPrefs.GetInt("record"));

        // AddProduct stores its argument as a PlayerPrefs key.
        host.Run("click HUDCanvasManager.AddProduct removeAds");
        Assert.True(PlayerPrefs.HasKey("removeAds"));

        Assert.Contains("loadingImg", host.Run("click HUDCanvasManager.ShowLoadingImg"));
        Assert.DoesNotContain("loadingImg", host.Run("click HUDCanvasManager.CloseLoadingImg"));

        // Joining without a typed name shows an alert instead of joining.
        Assert.Contains("alertDialogText: Please enter your name", host.Run("click NetworkManager2.EmitJoinRoom"));
        // The alert is still up at 3.8 s and is gone by 4.1 s.
        Assert.Contains("alertDialogText", host.Run("wait 3.8"));
        Assert.DoesNotContain("alertDialogText", host.Run("wait 0.3"));
    }

    [Fact]
    public void ShowAdvertisementShowsThePlacementThroughTheAdService()
    {
        StartGame();
        // The call initialises the ad service and shows the "Banner" placement.
        host.Run("click UnityADSManager.ShowAdvertisement");
        Assert.True(UnityEngine.Advertisements.Advertisement.isInitialized);
        Assert.Equal("Banner", UnityEngine.Advertisements.Advertisement.lastShown);
    }
}
