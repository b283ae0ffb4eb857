using UnityEngine;
using Xunit;

/// <summary>Start and game flow: jobs 1 to 8.</summary>
public class GameFlowTests : SceneTest
{
    [Fact]
    public void StartSetsUpThePlayerMusicLivesAndIntro()
    {
        StartGame(introWatched: false);

        Assert.Equal(GameObject.Find("SpawnPosition").transform.position, Game.player.transform.position);
        Assert.NotNull(Game.myCamera);
        Assert.NotNull(Game.itemCamera);
        Assert.NotNull(Game.arm);
        Assert.Equal("For better experience use headphones", Gui.lblMessage.text);
        Assert.True(AudioManager.instance.backgroundSource.isPlaying);
        Assert.Equal("HELLO IT Level theme (outdoors)", AudioManager.instance.backgroundSource.clip.name);
        Assert.Equal(6, Game.leftLives);
        Assert.True(Game.cinematicTrigger.GetComponent<Animation>().IsPlaying("Intro"));
        Assert.False(Game.pHelper.controller.m_canMove);
        NoExceptions();
    }
}
