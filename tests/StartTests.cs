/*
 * Start tests cover the loading scene and its bar, error replies to bad lines, and pads adding and
 * removing players. They also cover the ready countdown and round end, the round's sounds and
 * music, and going back to loading with Escape. Times follow the default 60-second round.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void LoadingScreenFillsItsBarThenOpensTheGame()
    {
        Do("wait 0.02");
        Assert.Contains("image Canvas/FillBar:  fill 0.00", Do("show"));
        // Loading still shows at 1.06 s with the bar begun, and hands over to scene 1 by 1.26 s.
        Do("wait 1.04");
        Assert.Equal(0, Engine.sceneIndex);
        Assert.True(Find<Image>("FillBar").fillAmount > 0);
        Do("wait 0.2");
        Assert.Equal(1, Engine.sceneIndex);
    }

    [Fact]
    public void UnknownOrMalformedLinesGiveAnErrorAndPlayGoesOn()
    {
        // An unknown word, an out-of-range pad, an unknown button, a non-number, a bare command
        // and a missing object each get an error reply, and loading still reaches scene 1.
        foreach (string line in new[] { "jump", "pad 9 connect", "pad 1 press Z", "wait soon", "key", "click Nothing", "hover Nothing" })
        {
            Assert.StartsWith("error: ", Do(line));
        }
        Do("wait 1.5");
        Assert.Equal(1, Engine.sceneIndex);
    }

    [Fact]
    public void PadsBringPlayersAndTakeThemAway()
    {
        Do("wait 1.5");
        // With no pad connected the controller-required message shows; two pads spawn Blue at x =
        // -4 and Red at x = 4.
        Assert.Contains("text Canvas/ControllerRequired/ControllerRequiredText", Do("show"));
        Game(2);
        string shown = Do("show");
        Assert.Contains("player Blue: Hunter, team Blue, ready no, stunned no, customising no, at (-4.00, 0.00, -4.00), marker Blue", shown);
        Assert.Contains("player Red: Mage, team Red, ready no, stunned no, customising no, at (4.00, 0.00, -4.00), marker Red", shown);
        Assert.DoesNotContain("ControllerRequired", shown);
        // Disconnecting removes Red, and reconnecting brings it back.
        Do("pad 2 disconnect", "wait 0.1");
        Assert.DoesNotContain("player Red", Do("show"));
        Do("pad 2 connect", "wait 0.1");
        Assert.Contains("player Red: Mage", Do("show"));
        Gm.SetClass(0);
        Assert.Equal(PlayerControls._Class.Hunter, Player(0)._myClass);
        Assert.Equal(0, Engine.errors);
    }
}

public class RoundTests : Play
{
    [Fact]
    public void AllReadyStartsTheCountdownTheRoundAndItsEnd()
    {
        Game(2);
        Do("click Play");
        // One ready player starts no countdown; with both ready it shows 3, and another Y leaves
        // Blue ready.
        Tap("Y", 1);
        Assert.True(Player(0)._isReady);
        Assert.False(Find<SpriteRenderer>("ReadyButton").gameObject.activeSelf);
        Do("wait 1");
        Assert.False(Gm._isTimerStarted);
        Tap("Y", 2);
        Assert.Contains("image Canvas/StartTimerPanel/StartTimerSprite: 3", Do("show"));
        Tap("Y", 1);
        Assert.True(Player(0)._isReady);
        // The countdown steps each second; at zero the round runs and the ball is released.
        Do("wait 1");
        Assert.Contains("StartTimerSprite: 2", Do("show"));
        Do("wait 1");
        Assert.Contains("StartTimerSprite: 1", Do("show"));
        Do("wait 1");
        string running = Do("show");
        Assert.Contains("round running", running);
        Assert.DoesNotContain("StartTimerPanel", running);
        Assert.False(Gm._ball.GetComponent<Rigidbody>().isKinematic);
        Do("wait 1");
        Assert.Contains("text Canvas/Hud/TimerText: 59", Do("show"));
        // 1 + 59 seconds use up the 60-second round: the mode returns to Menu, recap and menu
        // show, and every ready flag is cleared.
        Do("wait 59");
        string ended = Do("show");
        Assert.Contains("mode Menu, class mode Free, timer 0, round stopped", ended);
        Assert.Contains("text Canvas/Hud/TimerText: 0", ended);
        Assert.Contains("text Canvas/ScoreRecap/Title", ended);
        Assert.Contains("text Canvas/MainMenu/ModeText", ended);
        Assert.Contains("ready no", ended);
        Assert.DoesNotContain("ready yes", ended);
    }

    [Fact]
    public void SoundsAndMusicFollowTheRound()
    {
        Game(1);
        Do("click Play");
        Tap("Y", 1);
        Assert.Contains("audio AudioManager/SoundSource: StartGame, pitch 1.00", Do("show"));
        // Music starts after the 3-second countdown. At 30 s the time-left sound plays and the
        // music speeds to 1.10. At 55 s the end chrono plays, and at 60 s the end sound plays with
        // the music stopped.
        Do("wait 3");
        Assert.Contains("audio AudioManager/MusicSource: CastleTheme, pitch 1.00", Do("show"));
        Do("wait 30");
        string lastHalfMinute = Do("show");
        Assert.Contains("audio AudioManager/SoundSource: TimeLeft", lastHalfMinute);
        Assert.Contains("audio AudioManager/MusicSource: CastleTheme, pitch 1.10", lastHalfMinute);
        Do("wait 25");
        Assert.Contains("audio AudioManager/SoundSource: BombEndChrono", Do("show"));
        Do("wait 5");
        string ended = Do("show");
        Assert.Contains("audio AudioManager/SoundSource: EndOfGame", ended);
        Assert.DoesNotContain("MusicSource", ended);
    }

    [Fact]
    public void EscapeGoesBackToLoadingAndBackReloadsTheGame()
    {
        Game(1);
        // Escape loads the loading scene, which returns to the game in 1.5 s and respawns the
        // connected pad's player.
        Do("key Escape", "wait 0.02");
        Assert.Equal(0, Engine.sceneIndex);
        Do("wait 1.5");
        Assert.Equal(1, Engine.sceneIndex);
        Do("wait 0.1");
        Assert.Contains("player Blue: Hunter", Do("show"));
        // Holding Y readies; pressing and releasing Back unreadies without removing the player.
        Do("pad 1 press Y", "wait 0.1");
        Assert.True(Player(0)._isReady);
        Do("pad 1 press Back", "wait 0.02", "pad 1 release Back", "wait 0.1");
        Assert.False(Player(0)._isReady);
        Assert.Contains("player Blue: Hunter", Do("show"));
    }
}
