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
        Do("wait 1.04");
        Assert.Equal(0, Engine.sceneIndex);
        Assert.True(Find<Image>("FillBar").fillAmount > 0);
        Do("wait 0.2");
        Assert.Equal(1, Engine.sceneIndex);
    }

    [Fact]
    public void PadsBringPlayersAndTakeThemAway()
    {
        Do("wait 1.5");
        Assert.Contains("text Canvas/ControllerRequired/ControllerRequiredText", Do("show"));
        Game(2);
        string shown = Do("show");
        Assert.Contains("player Blue: Hunter, team Blue, ready no, stunned no, customising no, at (-4.00, 0.00, -4.00), marker Blue", shown);
        Assert.Contains("player Red: Mage, team Red, ready no, stunned no, customising no, at (4.00, 0.00, -4.00), marker Red", shown);
        Assert.DoesNotContain("ControllerRequired", shown);
        Do("pad 2 disconnect", "wait 0.1");
        Assert.DoesNotContain("player Red", Do("show"));
        Do("pad 2 connect", "wait 0.1");
        Assert.Contains("player Red: Mage", Do("show"));
        Assert.Equal(0, Engine.errors);
    }
}
