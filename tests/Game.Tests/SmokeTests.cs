/*
 * Starts a fresh game and checks it opens on the start screen listing four buttons.
 */
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void TheGameStartsAtTheStartScreen()
    {
        Start();
        Assert.Equal(MenuFlow.Screen.Start, MenuFlow.Instance.GetCurrentScreen());
        Assert.Contains("buttons: Play, Bombs, Settings, Gift", host.Show());
    }
}
