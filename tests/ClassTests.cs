/*
 * Drives a game by tapping pad buttons and checks how a player's class is picked and customised:
 * shoulders and D-pad switch the class before the round, the locked class mode keeps it once the
 * round starts, and customisation choices are stored per class and come back with the class.
 */
using UnityEngine;
using Xunit;

public class ClassTests : Play
{
    /// <summary>
    /// Each class's model is a clone named after the class, and the speed force must be 100 times
    /// the rigid body's mass, e.g. Warrior's 5 gives 500.
    /// </summary>
    static void Expect(PlayerControls player, PlayerControls._Class playerClass, float mass)
    {
        Assert.Equal(playerClass, player._myClass);
        Assert.Equal(playerClass.ToString() + "(Clone)", player._myModel.name);
        Assert.Equal(mass, player._myRigidBody.mass);
        Assert.Equal(mass * 100, player._mySpeedForce);
    }

    [Fact]
    public void ShouldersAndDPadChangeTheClassBeforeTheRound()
    {
        Game(1);
        PlayerControls blue = Player(0);
        Tap("LeftShoulder", 1);
        Expect(blue, PlayerControls._Class.Warrior, 5);
        Tap("RightShoulder", 1);
        Expect(blue, PlayerControls._Class.Hunter, 3);
        Tap("Right", 1);
        Expect(blue, PlayerControls._Class.Mage, 2);
        Tap("Left", 1);
        Expect(blue, PlayerControls._Class.Rogue, 5);
        // Only the Rogue model carries a trail, tinted blue for this player; it is gone after the
        // switch to Warrior.
        TrailRenderer trail = blue.GetComponentInChildren<TrailRenderer>();
        Assert.Equal(Color.blue, trail.startColor);
        Tap("Down", 1);
        Expect(blue, PlayerControls._Class.Warrior, 5);
        Assert.Null(blue.GetComponentInChildren<TrailRenderer>());
        Tap("Up", 1);
        Expect(blue, PlayerControls._Class.Hunter, 3);
        // A single Class-tagged object shows each switch replaced the old model instead of adding
        // one.
        Assert.Single(GameObject.FindGameObjectsWithTag("Class"));
    }

    [Fact]
    public void LockedModeKeepsTheClassOnceTheRoundStarts()
    {
        Game(1);
        Do("click ClassModeNext", "click Play");
        Ready(1);
        Tap("LeftShoulder", 1);
        // Hunter is the class a player starts with, so staying Hunter shows these taps were
        // ignored.
        Expect(Player(0), PlayerControls._Class.Hunter, 3);
        Tap("Down", 1);
        Expect(Player(0), PlayerControls._Class.Hunter, 3);
    }

    [Fact]
    public void CustomisationChangesTheLookAndKeepsItPerClass()
    {
        Game(1);
        PlayerControls blue = Player(0);
        Tap("Start", 1);
        Assert.True(blue._isCustomizing);
        Assert.True(blue._charCamera.gameObject.activeSelf);
        Assert.True(blue._myRigidBody.isKinematic);
        Tap("Up", 1);
        Tap("Down", 1);
        Tap("Down", 1);
        Tap("Left", 1);
        Tap("Right", 1);
        // While customising, the D-pad edits the look rather than the class, and the choices land
        // in Gm's SaveCustomizedSkin under Hunter.
        Assert.Equal(new[] { 1, 2, 1, 1 }, Gm.GetComponent<SaveCustomizedSkin>()._hunterSkin);
        CharacterCustomisation look = blue.GetComponentInChildren<CharacterCustomisation>();
        Assert.True(look._heads[1].activeSelf);
        Assert.False(look._heads[0].activeSelf);
        Assert.Equal("HunterSkin3", look._bodyRenderer.sharedMaterial.name);
        Assert.True(look._rightHandWeapons[1].activeSelf && look._leftHandWeapons[1].activeSelf);
        Assert.Equal(PlayerControls._Class.Hunter, blue._myClass);
        Tap("Start", 1);
        Assert.False(blue._isCustomizing);
        Assert.False(blue._charCamera.gameObject.activeSelf);
        Assert.False(blue._myRigidBody.isKinematic);

        // Switching away and back rebuilds the model, which must show the saved Hunter head and
        // skin again.
        Tap("RightShoulder", 1);
        Assert.True(blue.GetComponentInChildren<CharacterCustomisation>()._heads[0].activeSelf);
        Tap("LeftShoulder", 1);
        look = blue.GetComponentInChildren<CharacterCustomisation>();
        Assert.True(look._heads[1].activeSelf);
        Assert.Equal("HunterSkin3", look._bodyRenderer.sharedMaterial.name);

        Tap("Start", 1);
        // Changing class while customising ends customisation, and the new model brings no camera.
        Tap("LeftShoulder", 1);
        Assert.False(blue._isCustomizing);
        Assert.Null(blue.GetComponentInChildren<Camera>());
        Assert.False(blue._myRigidBody.isKinematic);
    }
}
