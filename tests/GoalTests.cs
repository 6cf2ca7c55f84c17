/*
 * Goal and scoring tests, plus a recap group, drive the game through the Play helpers. Each test
 * connects pads, picks a mode, places players by writing their positions, presses buttons or runs
 * the ball with the stick, then checks goal state, scores, labels and the "show" dump. AtGoal
 * claims, joins or leaves a goal by standing nine units out on that goal's side. Shoot resets
 * everyone and runs the ball into a goal. Tests that shoot twice wait a second between shots so
 * the post-goal hold has ended. Sides fixes the goal index order that Goal, AtGoal and Shoot
 * share.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GoalTests : Play
{
    /// <summary>
    /// Goal index to direction: 0 is +x, 1 is -x, 2 is +z, 3 is -z. The same index picks the flag
    /// in Goal, and index 0 is asserted as Castle/Goal1.
    /// </summary>
    static readonly Vector3[] Sides = { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };

    /// <summary>
    /// Reads the current arena's flag array, so after a map change it looks at that arena's goals.
    /// </summary>
    static TerrainTrigger Goal(int goal) => Gm._terrainManager._flags[goal].GetComponent<TerrainTrigger>();

    // The player stands in the goal's claim zone and taps a button.
    static void AtGoal(int slot, int goal, string button)
    {
        // The 0.01 per slot offset keeps players from overlapping: slot 1 at goal 0 lands at
        // (9.01, 0, 0), the position the join assert reads back. Pads count from 1, hence slot +
        // 1.
        Gm._players[slot].transform.position = Sides[goal] * 9 + Vector3.right * 0.01f * slot;
        Tap(button, slot + 1);
    }

    // The player runs the ball from the middle of the arena toward the goal, until the ball is
    // held after a goal or a second and a half has passed.
    static void Shoot(int slot, int goal)
    {
        Vector3 side = Sides[goal];
        // Every spawned player, shooter included, goes back to its spawn so nobody blocks the run;
        // empty slots are skipped.
        for (int other = 0; other < 4; other++)
        {
            if (Gm._players[other] != null)
            {
                Gm._players[other].transform.position = Gm._playerSpawns[other].transform.position;
            }
        }
        // Ball five units out and half a unit up, shooter two units behind it on the same axis, so
        // pushing along that axis drives the ball toward the goal.
        Gm._ball.transform.position = side * 5 + new Vector3(0, 0.5f, 0);
        Gm._players[slot].transform.position = side * 3;
        // Stick values are the side's x and z; goal 1, for example, pushes x to -1 and z to 0.
        Do("pad " + (slot + 1) + " stick " + side.x + " " + side.z);
        // A kinematic ball marks the post-goal hold; without a goal the run just stops after 1.5
        // seconds and the caller's asserts decide.
        Until(() => Gm._ball.GetComponent<Rigidbody>().isKinematic, 1.5f);
        // Centring the stick keeps the shooter from drifting into later steps.
        Do("pad " + (slot + 1) + " stick 0 0");
    }

    /// <summary>
    /// Pads are connected first, then the mode is set through the menu dropdown.
    /// </summary>
    static void Mode(string mode, int pads)
    {
        Game(pads);
        Do("pick ModeDropdown " + mode);
    }

    [Fact]
    public void ClaimJoinLeaveAndRelease()
    {
        Mode("Offense", 2);
        // Slot 0's X claims goal 0 for Blue: light, flag material and text turn blue, while other
        // goals keep their Claim Goal prompt.
        AtGoal(0, 0, "X");
        Assert.True(Goal(0)._isClaimed);
        string shown = Do("show");
        Assert.Contains("goal Castle/Goal1: claimed yes, owner Blue, light Blue on, doors shut", shown);
        Assert.Contains("text Castle/Goal1/Tutorial: Join Blue", shown);
        Assert.Contains("text Castle/Goal2/Tutorial: Claim Goal", shown);
        Assert.Equal(Color.blue, Goal(0).GetComponentInChildren<MeshRenderer>().sharedMaterial.color);
        Assert.Equal(Color.blue, Goal(0).GetComponentInChildren<TextMesh>().color);
        // An owner's X at a second goal leaves that goal unclaimed.
        AtGoal(0, 2, "X");
        Assert.False(Goal(2)._isClaimed);
        // Red's X at Blue's goal joins Blue's team and marker; once on a team, X at a free goal
        // claims nothing.
        AtGoal(1, 0, "X");
        Assert.Contains("team Blue, ready no, stunned no, customising no, at (9.01, 0.00, 0.00), marker Blue", Do("show"));
        AtGoal(1, 1, "X");
        Assert.False(Goal(1)._isClaimed);
        // B at Red's own spot returns it to Red without freeing Blue's goal; the same player's B
        // at goal 0 then frees it and turns it white.
        AtGoal(1, 1, "B");
        Assert.Contains("player Red: Mage, team Red", Do("show"));
        Assert.True(Goal(0)._isClaimed);
        AtGoal(1, 0, "B");
        Assert.False(Goal(0)._isClaimed);
        Assert.Contains("goal Castle/Goal1: claimed no, owner none, light White off", Do("show"));
        Assert.Equal(Color.white, Goal(0).GetComponentInChildren<MeshRenderer>().sharedMaterial.color);
    }

    [Fact]
    public void ReadinessOpensClaimedGoalsOnlyAndEndsClaiming()
    {
        Mode("Offense", 2);
        AtGoal(0, 0, "X");
        // Readiness opens only the claimed goal; unclaimed ones stay shut and can no longer be
        // claimed.
        Ready(2);
        Assert.Contains("goal Castle/Goal1: claimed yes, owner Blue, light Blue on, doors open", Do("show"));
        Assert.Contains("goal Castle/Goal2: claimed no, owner none, light White off, doors shut", Do("show"));
        AtGoal(1, 1, "X");
        Assert.False(Goal(1)._isClaimed);
        // A shot into the shut goal scores nothing, and the ball stays short of x = -11.
        Shoot(1, 1);
        Assert.Equal(new[] { 0, 0 }, new[] { Gm._scores[0], Gm._scores[1] });
        Assert.True(Gm._ball.transform.position.x > -11);
    }

    [Fact]
    public void RumbleScoresTheLastToucherLightsTheGoalAndResetsTheBall()
    {
        Mode("Rumble", 2);
        Ready(2);
        Do("wait 1");
        // Index 2 is +z, Castle/Goal3; Blue touched last, so slot 0 gets the point, its class
        // tally and a blue goal light.
        Shoot(0, 2);
        Assert.Equal(1, Gm._scores[0]);
        Assert.Equal("Blue : 1", Label("ScoreText1"));
        Assert.Equal(1, Gm._scoresPerClass[0].x);
        Assert.Contains("goal Castle/Goal3: claimed no, owner none, light Blue off, doors open", Do("show"));
        Assert.Contains("audio AudioManager/SoundSource: Goal", Do("show"));
        Assert.True(Goal(2).GetComponentInChildren<GoalTrigger>().GetComponentInChildren<ParticleSystem>().isPlaying);
        // Straight after the goal the ball is parked at (0, 5, 0).
        Assert.Equal(new Vector3(0, 5, 0).ToString(), Gm._ball.transform.position.ToString());
        // Hold trace: at 0.9 s the ball is still kinematic and the timer unchanged; by 1.1 s the
        // light is white and the ball free; a second later the timer is exactly one lower.
        float timer = Gm._timer;
        Do("wait 0.9");
        Assert.True(Gm._ball.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(timer, Gm._timer);
        Do("wait 0.2");
        Assert.Contains("light White off", Do("show"));
        Assert.False(Gm._ball.GetComponent<Rigidbody>().isKinematic);
        Do("wait 1");
        Assert.Equal(timer - 1, Gm._timer);
    }

    [Fact]
    public void OffenseGivesTheOwnerThreeForItsTeamAndOneForOthers()
    {
        Mode("Offense", 2);
        AtGoal(0, 0, "X");
        Ready(2);
        // Blue into its own claimed goal gives Blue 3. After the hold, Red into that goal gives
        // the owner 1 more, 3 + 1 = 4, and Red nothing.
        Shoot(0, 0);
        Assert.Equal(3, Gm._scores[0]);
        Do("wait 1");
        Shoot(1, 0);
        Assert.Equal(4, Gm._scores[0]);
        Assert.Equal(0, Gm._scores[1]);
        Assert.Equal("Blue : 4", Label("ScoreText1"));
        Assert.Equal(2, Gm._scoresPerClass[0].x);
    }

    [Fact]
    public void DefenseCountsLivesAndEndsAtZero()
    {
        Mode("Defense", 2);
        AtGoal(0, 0, "X");
        AtGoal(1, 1, "X");
        Ready(2);
        // Defense starts all four slots, used or not, at five lives.
        Assert.Equal(new[] { 5, 5, 5, 5 }, Gm._scores);
        Assert.Equal("Lives : 5", Label("ScoreText2"));
        // Trace: Red into Blue's goal takes Blue from 5 to 4. Blue into Red's goal leaves Blue at
        // 5 and Red at 4. Four own goals by Red take Red from 4 to 0.
        Shoot(1, 0);
        Assert.Equal(new[] { 4, 5 }, new[] { Gm._scores[0], Gm._scores[1] });
        Assert.Equal("Blue's Lives : 4", Label("ScoreText1"));
        Do("wait 1");
        Shoot(0, 1);
        Assert.Equal(new[] { 5, 4 }, new[] { Gm._scores[0], Gm._scores[1] });
        for (int i = 0; i < 4; i++)
        {
            Do("wait 1");
            Shoot(1, 1);
        }
        Assert.Equal(0, Gm._scores[1]);
        // At zero lives the round ends within 2.1 seconds and the mode returns to Menu.
        Do("wait 2.1");
        Assert.False(Gm._isGameStarted);
        Assert.Equal(GameManager._GameMode.Menu, Gm._myGameMode);
    }

    [Fact]
    public void BombGivesEverySlotAPointAndMovesTheGoal()
    {
        Mode("Bomb", 1);
        Ready(1);
        // Bomb rounds last 15 seconds; the single claimed flag is the open goal, lit red.
        Assert.Equal(15, Gm._timer, 0);
        int open = System.Array.FindIndex(Gm._terrainManager._flags, flag => flag.GetComponent<TerrainTrigger>()._isClaimed);
        Assert.Equal(Color.red, Goal(open).GetComponentInChildren<MeshRenderer>().sharedMaterial.color);
        // The two-second wait lowers the timer before the shot, so the goal's reset back to 15
        // shows.
        Do("wait 2");
        Shoot(0, open);
        // One goal gives all four slots a point, and exactly one goal stays claimed.
        Assert.Equal(new[] { 1, 1, 1, 1 }, Gm._scores);
        Assert.Equal("Score : 1", Label("ScoreText3"));
        Assert.Equal(15, Gm._timer);
        Assert.Single(System.Array.FindAll(Gm._terrainManager._flags, flag => flag.GetComponent<TerrainTrigger>()._isClaimed));
    }

    [Fact]
    public void RandomRumbleCountsOnlyTheOpenGoal()
    {
        Mode("RandomRumble", 1);
        Ready(1);
        int open = System.Array.FindIndex(Gm._terrainManager._flags, flag => flag.GetComponent<TerrainTrigger>()._isClaimed);
        // (open + 1) % 4 picks another goal, wrapping 3 to 0; only the open goal counts.
        Shoot(0, (open + 1) % 4);
        Assert.Equal(0, Gm._scores[0]);
        Do("wait 1");
        Shoot(0, open);
        Assert.Equal(1, Gm._scores[0]);
        Assert.Equal("Blue : 1", Label("ScoreText1"));
        Assert.Contains("audio AudioManager/SoundSource: Goal", Do("show"));
    }

    [Fact]
    public void RegularRewardsOthersForAnOwnGoal()
    {
        Mode("Regular", 3);
        // Slots 0 and 2 hold goal 0. Red scoring there gets 1, and Blue's own goal there also goes
        // to Red, making 2, while the owners stay at 0.
        AtGoal(0, 0, "X");
        AtGoal(2, 0, "X");
        Ready(3);
        Shoot(1, 0);
        Assert.Equal(new[] { 0, 1, 0 }, new[] { Gm._scores[0], Gm._scores[1], Gm._scores[2] });
        Assert.Equal("Score : 1", Label("ScoreText2"));
        Do("wait 1");
        Shoot(0, 0);
        Assert.Equal(new[] { 0, 2, 0 }, new[] { Gm._scores[0], Gm._scores[1], Gm._scores[2] });
        Assert.Equal("Score : 2", Label("ScoreText2"));
    }

    [Fact]
    public void AutomaticClassModesChangeClassesOnScoring()
    {
        Game(2);
        // Two ClassModeNext clicks from the default Free select Automatic; after the goal both
        // players are Mages. After one more click, to All Automatic, the next goal makes both
        // Rogues.
        Do("click ClassModeNext", "click ClassModeNext", "click Play");
        Ready(2);
        Shoot(0, 2);
        Assert.Equal(PlayerControls._Class.Mage, Player(0)._myClass);
        Assert.Equal(PlayerControls._Class.Mage, Player(1)._myClass);
        // The first Menu click opens the menu and the second closes it after the class mode
        // change.
        Do("click Menu", "click ClassModeNext", "click Menu");
        Do("wait 1");
        Shoot(0, 2);
        Assert.Equal(PlayerControls._Class.Rogue, Player(0)._myClass);
        Assert.Equal(PlayerControls._Class.Rogue, Player(1)._myClass);
    }
}

public class RecapTests : Play
{
    /// <summary>
    /// Paths have two parts, object name then parent name; the first object matching both is read.
    /// </summary>
    static string Text(string path) => Engine.objects.Find(go => go.name == path.Split('/')[1] && go.transform.parent.name == path.Split('/')[0]).GetComponent<Text>().text;

    [Fact]
    public void LiveRankingAndEndRecapWithHeldButtons()
    {
        Game(3);
        // TimePrevious shortens the default 60-second round to 30, which the 40-second wait below
        // covers.
        Do("pick ModeDropdown Offense", "click TimePrevious");
        // Blue and Green hold the +x goal and Red the -x goal; with two teams the third ranking
        // row stays hidden.
        Gm._players[0].transform.position = new Vector3(9, 0, 0);
        Tap("X", 1);
        Gm._players[2].transform.position = new Vector3(9, 0, 1);
        Tap("X", 3);
        Gm._players[1].transform.position = new Vector3(-9, 0, 0);
        Tap("X", 2);
        RectTransform[] rows = Gm._uiManager._liveScoreRecap._players;
        Assert.False(rows[2].gameObject.activeSelf);
        Ready(3);
        Gm._players[1].transform.position = new Vector3(-3, 0, 0);
        Gm._ball.transform.position = new Vector3(-5, 0.5f, 0);
        // Red runs the ball into its own goal for 3 Offense points and moves to the top row.
        Do("pad 2 stick -1 0", "wait 1.2", "pad 2 stick 0 0");
        Assert.Equal(0, rows[1].GetSiblingIndex());
        Assert.Equal("3", Text("LiveScoreRecapRow2/Score"));

        // Restart is refused while its label counts down, and the labels tick once a second. At
        // zero Restart is selected and closes the recap.
        Until(() => Gm._uiManager._scoreRecap.gameObject.activeSelf, 40);
        Assert.Equal("3", Text("ScoreRecapRow2/Score"));
        // Red's goal is tallied under Mage, its starting class.
        Assert.Equal("1", Text("ScoreRecapRow2/Mage"));
        Assert.Equal("0", Text("ScoreRecapRow1/Score"));
        Assert.Equal("Restart (3...)", Text("Restart/RestartLabel"));
        Assert.StartsWith("error", Do("click Restart"));
        Do("wait 1");
        Assert.Equal("Quit (2..)", Gm._uiManager._scoreRecap._quit.GetComponentInChildren<Text>().text);
        Do("wait 1");
        Assert.Equal("Restart (1.)", Text("Restart/RestartLabel"));
        Do("wait 1");
        Assert.Equal("Restart", Text("Restart/RestartLabel"));
        Assert.Equal("Restart", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        Do("click Restart");
        Assert.False(Gm._uiManager._scoreRecap.gameObject.activeSelf);
    }

    [Fact]
    public void LeaderLightAndMarkerFollowTheTopRow()
    {
        Game(1);
        Do("pick ModeDropdown Offense", "click TimePrevious");
        Gm._players[0].transform.position = new Vector3(9, 0, 0);
        Tap("X", 1);
        Ready(1);
        Light light = Find<Light>("LeaderLight");
        Material marker = Find<MeshRenderer>("LeaderMarker").sharedMaterial;
        // With no points the light is black and the marker half-alpha white. Blue's 3-point goal
        // makes both blue, and after the 30-second round ends they go back.
        Assert.Equal(Color.black, light.color);
        Assert.Equal(new Color(1, 1, 1, 0.5f), marker.color);
        Gm._players[0].transform.position = new Vector3(3, 0, 0);
        Gm._ball.transform.position = new Vector3(5, 0.5f, 0);
        Do("pad 1 stick 1 0", "wait 1.2", "pad 1 stick 0 0");
        Assert.Equal(Color.blue, light.color);
        Assert.Equal(new Color(0, 0, 1, 0.5f), marker.color);
        Do("wait 32");
        Assert.Equal(Color.black, light.color);
        Assert.Equal(new Color(1, 1, 1, 0.5f), marker.color);
    }

    [Fact]
    public void VolcanoBlastsTheBallAndPlayers()
    {
        Game(1);
        // Eight MapNext clicks from the default arena reach the Volcano.
        for (int i = 0; i < 8; i++)
        {
            Do("click MapNext");
        }
        Assert.Equal("Volcano", Label("MapText"));
        ParticleSystem blast = Find<ParticleSystem>("VolcanoExplosion");
        // A ball at (0, 2, 6) is thrown upward within 0.6 s; a player at (0, 0, 5) is pushed
        // toward -z within a frame.
        Gm._ball.transform.position = new Vector3(0, 2, 6);
        Do("wait 0.6");
        Assert.True(blast.isPlaying);
        Assert.True(Gm._ball.GetComponent<Rigidbody>().velocity.y > 2);
        Gm._players[0].transform.position = new Vector3(0, 0, 5);
        Do("wait 0.02");
        Assert.True(Gm._players[0].GetComponent<Rigidbody>().velocity.z < -2);
    }

    [Fact]
    public void ScoringBannerNamesTheScorerForASecond()
    {
        Game(1);
        // The score is written directly and the coroutine started by hand, so the banner reads 2.
        Gm._scores[0] = 2;
        Gm._uiManager.StartCoroutine(Gm._uiManager.DisplayScoringPlayer(0));
        Assert.Contains("text Canvas/ScoringBanner/ScoringPlayer: Blue SCORES 2 !", Do("show"));
        Assert.Equal(Color.blue, Find<Image>("ScoringBanner").color);
        Assert.Contains("audio AudioManager/SoundSource: Goal", Do("show"));
        // The banner is gone after about a second.
        Do("wait 1.02");
        Assert.DoesNotContain("ScoringBanner", Do("show"));
        // Picking Defense resets scores to five lives, so the same call now reports lives.
        Do("pick ModeDropdown Defense");
        Gm._uiManager.StartCoroutine(Gm._uiManager.DisplayScoringPlayer(0));
        Assert.Equal("Blue HAS 5 LIVES LEFT !", Gm._uiManager._scoringPlayer.text);
    }
}
