/*
 * Goes through the main menu as a player would, with the gamepad stick and A button and with mouse
 * enter, exit and down on named objects. Each check reads a listener's lamp, sprite renderer or
 * animator, and the listener properties look the objects up again on every read.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 3: the menu, the book and the start of a round.</summary>
public class MenuTests
{
    static TelephoneListener Telephone { get { return Play.Find<TelephoneListener>(); } }
    static BookListener Book { get { return Play.Find<BookListener>(); } }

    [Fact]
    public void StickPicksTelephoneOrBookAndAConfirms()
    {
        Play.Launch();
        // A full left tilt picks the telephone and a tilt of 0.8 to the right picks the book, each
        // pick switching the other lamp off. A then opens the book on Page1.
        Play.Do("joystick 0 Pad", "wait 1.1", "axis controller_0_leftStickX -1", "wait 0.04", "axis controller_0_leftStickX 0");
        Assert.True(Telephone.lamp.activeSelf);
        Play.Do("axis controller_0_leftStickX 0.8", "wait 0.04", "axis controller_0_leftStickX 0");
        Assert.True(Book.lamp.activeSelf);
        Assert.False(Telephone.lamp.activeSelf);

        Play.Press(0, "aButton");
        Assert.True(Book.renderer.enabled);
        Assert.Equal("Page1", Book.renderer.sprite.name);

        Play.Do("mouse exit Book", "mouse enter Telephone", "mouse down Telephone");
        Assert.True(Telephone.lamp.activeSelf);
        Assert.True(Telephone.anim.GetCurrentAnimatorStateInfo(0).IsName("Clicked"));
    }

    [Fact]
    public void AWithNothingPickedDoesNothing()
    {
        Play.Launch();
        // A tilt of 0.2 picks nothing, so A neither opens the book nor starts the round, even 1.5
        // seconds later.
        Play.Do("joystick 0 Pad", "wait 1.1", "axis controller_0_leftStickX 0.2", "wait 0.04");
        Play.Press(0, "aButton");
        Play.Do("axis controller_0_leftStickX 0", "wait 1.5");

        Assert.NotNull(Object.FindObjectOfType<MenuManager>());
        Assert.False(Book.renderer.enabled);
        Assert.False(Telephone.lamp.activeSelf || Book.lamp.activeSelf);
    }

    [Fact]
    public void BookOpensShowsPagesInTurnAndCloses()
    {
        Play.Launch();
        Play.Do("mouse enter Book");
        Assert.True(Book.lamp.activeSelf);
        Assert.Contains("IsOpen", Book.anim.ToString());

        var seen = "";
        // Four clicks cycle Page1, Page2, Page3 and back to Page1. Leaving the book closes it, and
        // reopening starts at Page1 again.
        for (int i = 0; i < 4; i++)
        {
            Play.Do("mouse down Book");
            seen += Book.renderer.sprite.name + " ";
        }
        Assert.Equal("Page1 Page2 Page3 Page1 ", seen);

        Play.Do("mouse exit Book");
        Assert.False(Book.lamp.activeSelf);
        Assert.False(Book.renderer.enabled);
        Assert.DoesNotContain("IsOpen", Book.anim.ToString());
        Play.Do("mouse enter Book", "mouse down Book");
        Assert.Equal("Page1", Book.renderer.sprite.name);
    }

    [Fact]
    public void TelephoneLoadsTheRoundAfterItsDelayAndFurtherClicksDoNotRestartIt()
    {
        Play.Launch();
        // The menu still stands 0.96 seconds after the first click and is gone by 1.06. A restart
        // from the second click at 0.5 would have pushed loading past 1.46.
        Play.Do("mouse down Telephone", "wait 0.5", "mouse down Telephone", "wait 0.46");
        Assert.NotNull(Object.FindObjectOfType<MenuManager>());
        Play.Do("wait 0.1");
        Assert.Null(Object.FindObjectOfType<MenuManager>());
        Assert.NotNull(Object.FindObjectOfType<Timeline>());
    }
}
