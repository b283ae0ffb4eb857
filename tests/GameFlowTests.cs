/*
 * Tests of start-up, the intro, the clown's arrival, the crow, catches, ground deaths, victory,
 * notifications and walking speed. Each test rebuilds the scene through SceneTest, advances game
 * time with Host.Run and then reads GameManager, GUIManager and scene objects. Many checks come in
 * pairs of run times that bracket a delay, such as 4.9 s and 5.1 s around a five-second wait. The
 * steps inside a test must keep their order.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Start and game flow: setup, the intro, the crow, catches, the end of a game and the speed of the player.</summary>
public class GameFlowTests : SceneTest
{
    [Fact]
    public void StartSetsUpThePlayerMusicLivesAndIntro()
    {
        // With the intro not yet marked as watched, the cinematic plays and the player cannot
        // move.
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

    [Fact]
    public void AfterTheIntroTheClownComesOnAHallwayRoutine()
    {
        StartGame(introWatched: false);
        // 10.02 s is past the end of the intro, so the test expects the watched flag to be saved
        // and movement to be allowed again.
        Host.Run(10.02f);
        Assert.Equal(1, PlayerPrefs.GetInt("IntroCinematicWatched"));
        Assert.True(Game.pHelper.controller.m_canMove);
        // The clown is still absent 4.9 s after the intro and present 0.2 s later, which puts its
        // arrival about 5 s after the intro ends.
        Host.Run(4.9f);
        Assert.Null(Game.clown);

        Host.Run(0.2f);
        Assert.Equal(Room.One_Hallway, Game.clown.currentSektor.room);
        Assert.Contains(Game.clown.currentRoutine, GameScene.Hallway.allRoutinesForSector);
        Assert.True(Inventory.instance.canChangeItemsList);

        // keepPrefs keeps IntroCinematicWatched at 1, so the second start skips the intro and the
        // clown comes 5.1 s after setup.
        StartGame(keepPrefs: true);
        Assert.False(Game.cinematicTrigger.GetComponent<Animation>().IsPlaying("Intro"));
        Host.Run(5.1f);
        Assert.NotNull(Game.clown);
        NoExceptions();
    }

    [Fact]
    public void CrowSitsOnTheMostVisitedSectorWithThePoster()
    {
        StartGame();
        // One raise puts Hallway ahead of the other sectors; without it, the tie goes to Street,
        // as the next test shows.
        GameScene.Hallway.IncreaseDifficulty();
        Host.Run(5.1f);

        Crow crow = Object.FindObjectOfType<Crow>();
        Assert.Equal(GameScene.Hallway.crowSpot.position, crow.transform.position);
        // The crow's first child is expected to be the poster object, whose name starts with
        // posteri_34.
        Assert.StartsWith("posteri_34", crow.transform.GetChild(0).name);
    }

    [Fact]
    public void CrowTakesTheLaterSectorOnATieAndSkipsSectorsWithoutASpot()
    {
        StartGame();
        Host.Run(5.1f);
        Assert.Equal(GameScene.Street.crowSpot.position, Object.FindObjectOfType<Crow>().transform.position);

        StartGame();
        // Street has no crow spot but is raised above Hallway, yet the crow still goes to Hallway,
        // so sectors without a spot are skipped.
        GameScene.Street.crowSpot = null;
        GameScene.Street.IncreaseDifficulty();
        Host.Run(5.1f);
        Assert.Equal(GameScene.Hallway.crowSpot.position, Object.FindObjectOfType<Crow>().transform.position);
    }

    [Fact]
    public void CatchTakesALifeAndRestartsTheRound()
    {
        // The clown stands at z -65 facing +z, and the player is placed 1 m in front of it.
        BotClown clown = HoldClown(new Vector3(0, 0, -65));
        // The flag is set ahead of the catch so the restart can be shown to clear it.
        GameScene.Hallway.sectorChangedAndWaiting = true;
        PlacePlayer(new Vector3(0, 1, -64));
        Host.Run(0.1f);

        Assert.True(Gui.imgBloodScreen.gameObject.activeSelf);
        Assert.Equal((int)ClownAnimState.grabPlayer, clown.anim.GetInteger("AnimState"));
        Assert.Equal(5, Game.leftLives);
        Assert.False(Game.gameIsRuning);

        // 5.1 s covers the restart delay after a catch, which puts the player at
        // SpawnPositionRestart and sends the clown back on a Hallway routine.
        Host.Run(5.1f);
        Assert.Equal(GameObject.Find("SpawnPositionRestart").transform.position, Game.player.transform.position);
        Assert.True(Game.gameIsRuning);
        Assert.False(Gui.imgBloodScreen.gameObject.activeSelf);
        Assert.Equal(StateOfClown.inMove, clown.clownLogicState);
        Assert.Equal(GameScene.Hallway, clown.currentSektor);
        Assert.Contains(clown.currentRoutine, GameScene.Hallway.allRoutinesForSector);
        Assert.False(GameScene.Hallway.sectorChangedAndWaiting);
        Assert.False(GameScene.Hallway.changedLook.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void LastLifeEndsInTheFailedScreen()
    {
        HoldClown(new Vector3(0, 0, -65));
        // With one life left, the same catch takes the count to 0 and ends the game instead of
        // restarting it.
        Game.leftLives = 1;
        PlacePlayer(new Vector3(0, 1, -64));
        Host.Run(5.2f);

        Assert.Equal(0, Game.leftLives);
        Assert.True(Gui.pnlFailed.activeSelf);
        Assert.False(Game.gameIsRuning);
        Assert.Equal(GameState.fromFiveLives, Constants.FROM_GAME);
    }

    [Fact]
    public void GroundDeathShowsTheGroundCameraAndRestarts()
    {
        StartWithClown();
        // Standing on the cliff counts as a ground death within a single frame; it costs a life
        // the same way a catch does.
        PlacePlayer(GameScene.Cliff.transform.position);
        Host.Frame();

        Assert.Equal(5, Game.leftLives);
        Assert.True(Game.pHelper.camGround.activeSelf);
        Assert.True(Game.pHelper.camGround.GetComponent<Animation>().IsPlaying("CamDeath"));
        Assert.True(Gui.imgBloodScreen.gameObject.activeSelf);

        Host.Run(5.1f);
        Assert.False(Game.pHelper.camGround.activeSelf);
        Assert.Equal(GameObject.Find("SpawnPositionRestart").transform.position, Game.player.transform.position);
        Assert.True(Game.gameIsRuning);
        NoExceptions();
    }

    [Fact]
    public void VictoryFadesInThenShowsTheVictoryScreen()
    {
        StartWithClown();
        Game.Victory();
        // At 1.04 s the victory image is about half faded in (alpha 0.45 to 0.55), so the fade
        // takes roughly 2 s. The panel appears only after the fade.
        Host.Run(1.04f);
        Assert.InRange(Gui.imgVictory.color.a, 0.45f, 0.55f);
        Assert.False(Gui.pnlVictory.activeSelf);

        Host.Run(1.1f);
        Assert.Equal(1f, Gui.imgVictory.color.a);
        Assert.Equal("Congratulation You found Charlie!", Gui.lblMessage.text);
        Assert.Equal("WinningScreen", AudioManager.instance.backgroundSource.clip.name);
        Assert.True(Gui.pnlVictory.activeSelf);
    }

    [Fact]
    public void NotificationHidesAfterFiveSeconds()
    {
        StartGame();
        Game.Notification("Hello");
        Text label = GameObject.Find("lblNotification").GetComponent<Text>();
        Assert.Equal("Hello", label.text);
        // 4.9 s and 5.1 s bracket the five-second hide time.
        Host.Run(4.9f);
        Assert.True(label.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.False(label.gameObject.activeSelf);
    }

    [Fact]
    public void SectorsAndWindowsSetThePlayersSpeed()
    {
        StartGame();
        Host.Run(0.1f);
        PlayerHelper helper = Game.pHelper;
        Assert.Equal(helper.speedInside, helper.controller.m_WalkSpeed);

        PlacePlayer(GameScene.Street.transform.position);
        Host.Run(0.1f);
        Assert.Equal(helper.speedOutside, helper.controller.m_WalkSpeed);
        Host.SetAxis("Vertical", 1);
        // One second at full Vertical input should move the player speedOutside units along +z.
        // For example, a speed of 5 moves the player from z to z+5, checked to two decimals.
        Host.Run(1f);
        Host.SetAxis("Vertical", 0);
        Assert.Equal(GameScene.Street.transform.position.z + helper.speedOutside, Game.player.transform.position.z, 2);

        // A window change sets the speed at once, without running any frames.
        Game.ChangeEnviromentWindow(Enviroment.inside);
        Assert.Equal(helper.speedInside, helper.controller.m_WalkSpeed);
    }
}
