/*
 * Menu tests click, hover, type and slide menu controls through the Play helpers. They check
 * labels, the game manager's settings, the active arena, music and tooltip text. The last test
 * builds a UnityUGUIDisplay by hand and calls Rebuild directly to see when its mesh and texture
 * reach the canvas renderer.
 */
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void GameModeLabelsDropdownAndPlay()
    {
        Game(1);
        // Five ModeNext clicks step through these labels in order; ModePrevious from Rumble goes
        // back to Bomb.
        foreach (string mode in new[] { "Regular", "Offense", "Defense", "Bomb", "Rumble" })
        {
            Do("click ModeNext");
            Assert.Equal(mode, Label("ModeText"));
        }
        Do("click ModePrevious");
        Assert.Equal("Bomb", Label("ModeText"));
        // Play applies the shown mode, while the dropdown sets it at once; Defense puts five lives
        // on all four score labels.
        Do("click Play");
        Assert.Equal(GameManager._GameMode.Bomb, Gm._myGameMode);
        Do("click Menu", "pick ModeDropdown Defense");
        Assert.Equal(GameManager._GameMode.Defense, Gm._myGameMode);
        for (int i = 1; i <= 4; i++)
        {
            Assert.Equal("Lives : 5", Label("ScoreText" + i));
        }
        // Two Menu clicks close and reopen the menu, whose label now follows the dropdown choice.
        Do("click Menu", "click Menu");
        Assert.Equal("Defense", Label("ModeText"));
    }

    [Fact]
    public void RoundLengthFromButtonsAndSlider()
    {
        // No pads are needed for menu settings.
        Game(0);
        // Buttons step the round by 30 seconds: 60 to 90. Five steps down stop at 30, and
        // twenty-five steps up would reach 780 but stop at 600.
        Do("click TimeNext");
        Assert.Equal(90, Gm._timer);
        Assert.Equal("90", Label("TimerText"));
        for (int i = 0; i < 5; i++)
        {
            Do("click TimePrevious");
        }
        Assert.Equal("30", Label("TimeSetText"));
        for (int i = 0; i < 25; i++)
        {
            Do("click TimeNext");
        }
        Assert.Equal("600", Label("TimeSetText"));
        // Slider position 4 sets 120 seconds on the timer and its label.
        Do("slide TimerSlider 4");
        Assert.Equal(120, Gm._timer);
        Assert.Equal("Time: 120 seconds", Label("TimeText"));
    }

    [Fact]
    public void ClassModeCyclesBothWays()
    {
        Game(0);
        (string, GameManager._ClassMode)[] order = { ("Locked", GameManager._ClassMode.Locked), ("Automatic", GameManager._ClassMode.Automatic), ("All Automatic", GameManager._ClassMode.AllAutomatic), ("Free", GameManager._ClassMode.Free) };
        foreach ((string label, GameManager._ClassMode mode) in order)
        {
            // From the default Free, Next walks Locked, Automatic, All Automatic and back to Free;
            // Previous steps back one.
            Do("click ClassModeNext");
            Assert.Equal(label, Label("ClassModeText"));
            Assert.Equal(mode, Gm._classMode);
        }
        Do("click ClassModePrevious");
        Assert.Equal("All Automatic", Label("ClassModeText"));
        Assert.Equal(GameManager._ClassMode.AllAutomatic, Gm._classMode);
    }

    [Fact]
    public void ArenaChoiceSwitchesArenaFlagsMusicAndLabel()
    {
        Game(0);
        // MapNext activates the second of three arena roots and makes the flags array the village
        // flags instance, so goal lookups follow the arena.
        Do("click MapNext");
        TerrainManager tm = Gm._terrainManager;
        Assert.Equal(new[] { false, true, false }, new[] { tm._terrains[0].activeSelf, tm._terrains[1].activeSelf, tm._terrains[2].activeSelf });
        Assert.Equal("Village", Label("MapText"));
        Assert.Same(tm._villageFlags, tm._flags);
        Assert.Equal("VillageTheme", Gm._audioManager._musicToPlay.name);
        // Stepping back past the first arena wraps to index 9.
        Do("click MapPrevious", "click MapPrevious");
        Assert.Equal(9, tm._terrainIndex);
        Assert.Equal("Temple", Label("MapText"));

        Text text = Find<Text>("MapText");
        // The label helpers read the index set by hand: Next from 3 and Previous from 5 both give
        // Witch, Previous from 6 gives Pirate.
        tm._terrainIndex = 3;
        Gm._uiManager.NextMapText(text);
        Assert.Equal("Witch", text.text);
        tm._terrainIndex = 5;
        Gm._uiManager.PreviousMapText(text);
        Assert.Equal("Witch", text.text);
        tm._terrainIndex = 6;
        Gm._uiManager.PreviousMapText(text);
        Assert.Equal("Pirate", text.text);
    }

    [Fact]
    public void PlayerNamesShowOnNameTags()
    {
        Game(1);
        // A typed name renames player 1's object and tag; a name for unconnected pad 2 changes
        // nothing and raises no engine error.
        Do("type PlayerName1 Alice", "type PlayerName2 Bob", "wait 0.04");
        Assert.Equal("Alice", Gm._players[0].name);
        Assert.Contains("text Alice/NameTag: Alice", Do("show"));
        Assert.Null(Gm._players[1]);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TooltipsShowTheHoveredOptionsHint()
    {
        Game(0);
        Do("hover ModeText");
        // Leaving hides the panel and empties it; an unknown label gives an empty tooltip and no
        // engine error.
        Assert.Contains("Last player to touch the Ball", Do("show"));
        Do("leave ModeText");
        Assert.False(Find<RectTransform>("TooltipPanel").gameObject.activeSelf);
        Assert.Equal("", Gm._uiManager._tooltip.GetComponentInChildren<Text>(true).text);
        Do("click ClassModePrevious", "hover ClassModeText");
        Assert.Contains("Change class\nof all players", Do("show"));
        Find<Text>("ClassModeText").text = "Unknown";
        Do("hover ClassModeText");
        Assert.Equal("", Gm._uiManager._tooltip.GetComponentInChildren<Text>().text);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void MenuPauseAndQuit()
    {
        Game(0);
        // Play can't be clicked while the main menu is hidden; reopening the menu selects Play.
        Do("click Menu");
        Assert.False(Gm._uiManager._mainMenu.gameObject.activeSelf);
        Assert.StartsWith("error", Do("click Play"));
        Do("click Menu");
        Assert.True(Gm._uiManager._mainMenu.gameObject.activeSelf);
        Assert.Equal("Play", EventSystem.current.currentSelectedGameObject.name);
        Do("click Pause");
        Assert.True(Gm._uiManager._igMenu.gameObject.activeSelf);
        Do("click Pause");
        Assert.False(Gm._uiManager._igMenu.gameObject.activeSelf);
        // Quit takes effect within a second.
        Do("click Quit", "wait 1");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void UiMeshDisplayPushesItsMeshAndFallsBackToTheMaterialTexture()
    {
        Game(0);
        UnityUGUIDisplay display = new GameObject("Display", typeof(RectTransform), typeof(UnityUGUIDisplay)).GetComponent<UnityUGUIDisplay>();
        // After one frame the canvas renderer holds the shared mesh.
        display.sharedMesh = new Mesh();
        Do("wait 0.02");
        Assert.Same(display.sharedMesh, display.canvasRenderer.mesh);

        Mesh next = new Mesh();
        display.sharedMesh = next;
        // A new mesh is pushed only by an unculled PreRender rebuild; culled or Layout rebuilds
        // keep the old one.
        display.canvasRenderer.cull = true;
        display.Rebuild(CanvasUpdate.PreRender);
        Assert.NotSame(next, display.canvasRenderer.mesh);
        display.canvasRenderer.cull = false;
        display.Rebuild(CanvasUpdate.Layout);
        Assert.NotSame(next, display.canvasRenderer.mesh);
        display.Rebuild(CanvasUpdate.PreRender);
        Assert.Same(next, display.canvasRenderer.mesh);

        // With no texture of its own the display reports the material's texture. Setting one marks
        // the material dirty; after a rebuild, setting the same texture again leaves it clean.
        display.material = new Material("Atlas") { mainTexture = new Texture() };
        Assert.Same(display.material.mainTexture, display.mainTexture);
        Texture texture = new Texture();
        display.Rebuild(CanvasUpdate.PreRender);
        display.texture = texture;
        Assert.Same(texture, display.mainTexture);
        Assert.True(display.materialDirty);
        display.Rebuild(CanvasUpdate.PreRender);
        display.texture = texture;
        Assert.False(display.materialDirty);
    }
}
