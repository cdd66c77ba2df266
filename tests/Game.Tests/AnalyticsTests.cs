/*
 * Checks what the game prints toward its analytics and ad bridges when the app loses focus,
 * regains it or quits, and that a failed banner is retried.
 */
using UnityEngine;
using Xunit;

public class AnalyticsTests : GameTest
{
    [Fact]
    public void SystemEventsFollowFocusAndQuit()
    {
        StartGame();
        Run("pause");
        Assert.True(Engine.Printed.Exists(line => line.EndsWith(".logAnalyticsEventAppBackground()")));
        Run("resume");
        Assert.True(Engine.Printed.Exists(line => line.EndsWith(".logAnalyticsEventAppForeground()")));
        Assert.True(Printed("ads: getShowDMOBanner()"));
        Engine.Quit();
        Assert.True(Engine.Printed.Exists(line => line.EndsWith(".logAnalyticsEventAppQuit()")));
    }

    [Fact]
    public void AFailedBannerIsShownAgainHalfASecondLater()
    {
        StartGame();
        BurstlyBinding.FailNextBanner = true;
        Run("resume");
        // Right after resume the failed banner is not shown again yet; 0.6 s later it is.
        Assert.False(Printed("ads: getShowBanner(MenuBanner, false)"));
        Run("wait 0.6");
        Assert.True(Printed("ads: getShowBanner(MenuBanner, false)"));
    }
}
