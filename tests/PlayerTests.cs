/*
 * Player tests steer pads through the Play helpers. They check movement, the animator, rigidbodies
 * and each class's A-button ability: the Hunter's charged arrow and its stun, the Mage's blast,
 * the Rogue's dash and the Warrior's growth. Body and Place reach a slot's rigidbody and set its
 * ground position.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : Play
{
    static Rigidbody Body(int slot) => Gm._players[slot].GetComponent<Rigidbody>();

    static void Place(int slot, float x, float z) => Gm._players[slot].transform.position = new Vector3(x, 0, z);

    [Fact]
    public void LeftStickMovesAndTurnsThePlayer()
    {
        Game(1);
        PlayerControls blue = Player(0);
        Do("pad 1 stick 1 0", "wait 1");
        // Full right stick moves and turns Blue toward +x and runs the animator; two seconds at
        // rest stop the run.
        Assert.True(blue.transform.position.x > 0);
        Assert.True(blue.transform.forward.x > 0.99f);
        Assert.True(blue._myAnimator.GetBool("isRunning"));
        Assert.True(blue._myAnimator.GetFloat("mySpeed") > 0.1f);
        Do("pad 1 stick 0 0", "wait 2");
        Assert.False(blue._myAnimator.GetBool("isRunning"));
        float x = blue.transform.position.x;
        // A 0.1 stick leaves x unchanged to two decimals.
        Do("pad 1 stick 0.1 0", "wait 1");
        Assert.Equal(x, blue.transform.position.x, 2);
        // Four seconds of full stick end with x between 9 and 10 on the ground, where the constant
        // force is off; at y = 3 it turns on within a frame.
        Do("pad 1 stick 1 0", "wait 4", "pad 1 stick 0 0");
        Assert.InRange(blue.transform.position.x, 9, 10);
        Assert.Equal(0, blue.transform.position.y, 1);
        Assert.False(blue._constantForce.enabled);
        blue.transform.position = new Vector3(0, 3, 0);
        Do("wait 0.02");
        Assert.True(blue._constantForce.enabled);
    }

    [Fact]
    public void HunterAimsChargesAndFiresAnArrowThatStuns()
    {
        Game(2);
        PlayerControls blue = Player(0), red = Player(1);
        // A brief push turns Blue toward Red, and a second lets it settle before aiming.
        Do("pad 1 stick 1 0", "wait 0.02", "pad 1 stick 0 0", "wait 1");
        Do("pad 1 press A", "wait 0.1");
        Assert.True(blue._myAnimator.GetBool("isSpecialHunter"));
        Assert.True(blue._huntTarget.enabled);
        Assert.Equal(Color.blue, blue._huntTarget.startColor);
        // Held A charges the arrow mass to 3 by 0.4 s and 5 by 1.9 s. Release fires a 2.5-scale
        // blue arrow at height 1 and drops the mass to 2.
        Do("wait 0.3");
        Assert.Equal(3, blue._arrowMass);
        Do("wait 1.5");
        Assert.Equal(5, blue._arrowMass);
        Assert.Equal(1f, blue._huntTarget.startWidth, 3);
        Do("pad 1 release A", "wait 0.02");
        Arrow shot = Object.FindObjectOfType<Arrow>();
        Assert.Equal(2.5f, shot.transform.localScale.x, 3);
        Assert.Equal(Color.blue, shot.GetComponentInChildren<TrailRenderer>().endColor);
        Assert.Equal(1f, shot.transform.position.y, 1);
        Assert.Equal(2, blue._arrowMass);
        // The arrow stuns Red within half a second; a second later the stun is over and the arrow
        // gone.
        Do("wait 0.5");
        Assert.True(red._isStun);
        Assert.True(red._stunedFX.isPlaying);
        Do("wait 1");
        Assert.False(red._isStun);
        Assert.Null(Object.FindObjectOfType<Arrow>());
    }

    [Fact]
    public void StunnedPlayerCannotMove()
    {
        Game(2);
        // Stun set by hand: Red stays at x = 4 for 0.5 s and moves again within 1.1 s.
        Player(1)._isStun = true;
        Player(1).StartCoroutine("Stuned");
        Do("pad 2 stick -1 0", "wait 0.5");
        Assert.Equal(4, Player(1).transform.position.x, 2);
        Do("wait 0.6");
        Assert.True(Player(1).transform.position.x < 4);
    }

    [Fact]
    public void ArrowHittingTheBallMakesTheShooterItsLastToucher()
    {
        Game(2);
        // LeftShoulder switches Red from Mage to Hunter.
        Tap("LeftShoulder", 2);
        Assert.Equal(PlayerControls._Class.Hunter, Player(1)._myClass);
        Place(1, 4, 0);
        Do("pad 2 stick -1 0", "wait 0.02", "pad 2 stick 0 0", "wait 0.5");
        // Aiming from different spots gives aim lines with different ends; Red's arrow is the one
        // that touches the ball.
        Do("pad 1 press A", "pad 2 press A", "wait 0.1");
        Assert.NotEqual(Player(0)._huntTarget.positions[1], Player(1)._huntTarget.positions[1]);
        Do("pad 1 release A", "pad 2 release A", "wait 0.5");
        Assert.Equal(XInputDotNetPure.PlayerIndex.Two, Gm._ball.GetComponent<BallTouch>()._touchedBy);
    }

    [Fact]
    public void MageBlastPushesOthersAndClaimsTheBallAgainWhileHeld()
    {
        Game(2);
        Do("click Play");
        Ready(2);
        Do("wait 1.3");
        Place(1, 1.2f, 0);
        Place(0, 1.2f, 2.5f);
        // Red's blast claims the ball, pushes Blue toward +z, knocks the ball toward -x and
        // rumbles the pad fully for under 0.2 s. While held the voice plays; release stops it and
        // clears the special flag.
        Do("pad 2 press A", "wait 0.02");
        Assert.Equal(XInputDotNetPure.PlayerIndex.Two, Gm._ball.GetComponent<BallTouch>()._touchedBy);
        Assert.True(Body(0).velocity.z > 0);
        Assert.True(Gm._ball.GetComponent<Rigidbody>().velocity.x < 0);
        Assert.Equal(1f, XInputDotNetPure.GamePad.Vibration(1, 0));
        Do("wait 0.2");
        Assert.Equal(0f, XInputDotNetPure.GamePad.Vibration(1, 0));
        AudioSource voice = Player(1)._myModel.GetComponent<AudioSource>();
        Do("wait 0.4");
        Assert.True(voice.isPlaying);
        Do("pad 2 release A", "wait 0.02");
        Assert.False(voice.isPlaying);
        Assert.False(Player(1)._myAnimator.GetBool("isSpecialMage"));
    }

    [Fact]
    public void RogueDashesForwardAgainWhileHeld()
    {
        Game(3);
        Rigidbody green = Body(2);
        // Held A keeps Green above 8 on z through 0.3 s; half a second after release it is below
        // 2.
        Do("pad 3 press A", "wait 0.02");
        Assert.True(green.velocity.z > 8);
        Do("wait 0.3");
        Assert.True(green.velocity.z > 8);
        Do("pad 3 release A", "wait 0.5");
        Assert.True(green.velocity.z < 2);
    }

    [Fact]
    public void WarriorGrowsClaimsTheBallAndPullsWhileHeld()
    {
        Game(4);
        PlayerControls yellow = Player(3);
        // Yellow at (2, 0, 1) grows to scale 1.5 and mass 10, claims the ball, pulls it toward +x
        // and drives Red back; release restores scale 1 and mass 5.
        Place(3, 2, 1);
        Do("pad 4 press A", "wait 0.02");
        Assert.Equal(1.5f, yellow.transform.localScale.x);
        Assert.Equal(10, Body(3).mass);
        Assert.Equal(XInputDotNetPure.PlayerIndex.Four, Gm._ball.GetComponent<BallTouch>()._touchedBy);
        Do("wait 0.1");
        Assert.True(Gm._ball.transform.position.x > 0.1f);
        Assert.True(Body(1).velocity.x < 0 || Player(1).transform.position.x < 4);
        Do("pad 4 release A", "wait 0.02");
        Assert.Equal(1f, yellow.transform.localScale.x);
        Assert.Equal(5, Body(3).mass);
    }
}
