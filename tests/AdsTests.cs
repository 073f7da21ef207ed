/*
 * Checks the two ad wrappers after FirstScene loads: each refuses to show before it is ready and
 * reports a rewarded video through a ShowResult callback one frame after the show call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests
{
    [Fact]
    public void RewardedVideoReportsFinishedOnALaterFrame()
    {
        World.Fresh();
        Engine.LoadSceneNow("FirstScene");
        World.Frames(1);
        var results = new List<ShowResult>();
        // Before any request, the AdMob wrapper returns false.
        Assert.False(AdMobAds.ins.ShowRewardBasedVideo(r => results.Add(r)));

        AdMobAds.ins.RequestRewardBasedVideo();
        Assert.True(AdMobAds.ins.RewardVideoAvailable);
        Assert.True(AdMobAds.ins.ShowRewardBasedVideo(r => results.Add(r)));
        // The callback does not run during the show call but on the next frame.
        Assert.Empty(results);
        World.Frames(1);
        Assert.Equal(new[] { ShowResult.Finished }, results);
        // Availability stays true after a video has been shown.
        Assert.True(AdMobAds.ins.RewardVideoAvailable);
    }

    [Fact]
    public void UnityAdsPlaysOnceInitializedWithTheGameId()
    {
        World.Fresh();
        Engine.LoadSceneNow("FirstScene");
        var results = new List<ShowResult>();
        // Unity Ads needs one frame to initialize before it can play.
        Assert.False(UnityAds.ins.PlayVideo(r => results.Add(r), true));
        World.Frames(1);
        Assert.True(UnityAds.ins.RewardVideoAvailable());
        Assert.True(UnityAds.ins.PlayVideo(r => results.Add(r), true));
        World.Frames(1);
        Assert.Equal(new[] { ShowResult.Finished }, results);
    }
}
