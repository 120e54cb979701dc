/*
 * Drives the main menu as a player would: it waits out the logo intro until the Play button
 * appears, opens the mode choice, then backs out and checks that Exit raises Application.quitting.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void IntroEndsOnStartScreenPlayOpensModesAndExitQuits()
    {
        Load("MainMenu");
        Assert.True(Shown("LogoIntro") && !Shown("Play"));
        Until(() => Shown("Play") && !Shown("LogoIntro"), 10f);

        Do("click Play");
        Assert.True(Shown("Story") && Shown("Endless") && !Shown("StartScreen"));

        bool quit = false;
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Do("click Back");
        Do("click Exit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
