using System.Collections;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    // T2: the Start button of the TESTLoginFlow level runs LoginFlowSetup.GServeStart(GameStart) through the
    // ngserv stand-in (online check, version check, Facebook login with its dialog answered "Login", friend list,
    // profile load, offers) to the end of its steps.
    [Fact]
    public void LoginFlowRunsToTheEndWithThePlayerLoggedInAndTheProfileLoaded()
    {
        Game.Start("TESTLoginFlow");
        Game.Input("click Start");

        Assert.True(Game.Until(() => CNGSLoginFlow.IsFinished() || Device.DescribeGUI().Contains("Login to Facebook")));
        if (!CNGSLoginFlow.IsFinished())
            Game.Input("click Login");

        Assert.True(Game.Until(() => LoginFlowSetup.gameState == LoginFlowSetup.GameState.InGame));
        Assert.True(CNGSLoginFlow.IsFinished());
        Assert.True(CNGS.LocalUser.IsAuthenticated((int)CNGSConst.SocialNetworkType.FACEBOOK));
        Assert.NotEqual(string.Empty, CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.FACEBOOK));

        ArrayList collections = new ArrayList();
        CNGS.ProfileManager.GetAllRegisteredCollections(collections);
        Assert.NotEmpty(collections);
        foreach (int collectionType in collections)
            Assert.NotEqual(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA,
                CNGS.ProfileManager.GetGameData(collectionType, CProfileManager.GameDataSource.GDS_MEMORY).getDataSaveStatus());
    }
}
