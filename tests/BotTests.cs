/*
 * Drives the game's two bots, the clown and the dino, through whole frames of the engine host and
 * checks their states, speeds, animations and effects on the game. Each test sets the scene up
 * through SceneTest helpers, places the player by position, advances game time with Host.Run,
 * Host.Frame or RunUntil, and then asserts on the bots' public fields and on the shared static
 * Game, GameScene and Gui. The geometry assumes the clown looks along +z: the sight and sensing
 * tests put the player ahead at higher z and behind at lower z.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The clown and the dino: what they do, then the rules they rest on.</summary>
public class BotTests : SceneTest
{
    [Fact]
    public void ClownWalksItsRoutineBroomsWhereAPointSaysAndTakesANewRoutine()
    {
        StartGame();
        // Every hallway routine is edited, because the clown's routine is picked at random.
        // Whichever one it takes then has a brooming point at index 1 and, at index 2, a point
        // with an Animation component that should play "Open".
        foreach (Routine routine in GameScene.Hallway.allRoutinesForSector)
        {
            routine.points[1].animationNameOnClownExit = ClownAnimState.brooming;
            routine.points[2].animationNameStart = "Open";
            routine.points[2].gameObject.AddComponent<Animation>();
        }
        Host.Run(5.1f);
        BotClown clown = Game.clown;
        Point second = clown.currentRoutine.points[1];
        // On its indoor walk the clown moves at 1.9. The later checks give 0.3 while brooming and
        // 2.5 outside on the street.
        Assert.Equal(1.9f, clown.agent.speed);

        Assert.True(RunUntil(() => clown.currentPoint == 1 && clown.clownLogicState == StateOfClown.inPoint, 10f));
        // Arrival means standing within 0.3 m of the point's transform, not just that currentPoint
        // has advanced.
        Assert.True(Vector3.Distance(second.transform.position, clown.transform.position) < 0.3f);
        Assert.True(clown.broom.activeSelf);
        Assert.Equal(0.3f, clown.agent.speed);
        Assert.Equal((int)ClownAnimState.brooming, clown.anim.GetInteger("AnimState"));

        Assert.True(RunUntil(() => clown.currentPoint == 2 && clown.clownLogicState == StateOfClown.inPoint, 10f));
        Assert.True(clown.currentRoutine.points[2].GetComponent<Animation>().IsPlaying("Open"));
        // Another 0.9 s later the clown must still be held at point 2 and not yet walking on.
        Host.Run(0.9f);
        Assert.Equal(StateOfClown.inPoint, clown.clownLogicState);

        // After its hallway routine the clown changes sector to the street and has put the broom
        // away.
        Assert.True(RunUntil(() => clown.currentSektor == GameScene.Street, 30f));
        Assert.False(clown.broom.activeSelf);
        // Through the door onto the street, the clown walks at the outside speed.
        Assert.True(RunUntil(() => clown.transform.position.z > -40f, 30f));
        Assert.Equal(2.5f, clown.agent.speed);
        NoExceptions();
    }

    /// <summary>
    /// The clown stands at z -70 and the player at -62, 8 m straight ahead. Seeing the player
    /// starts a chase at speed 2.3 with the pendrek shown.
    /// </summary>
    [Fact]
    public void ClownChasesAPlayerItSeesAndSearchesWhenSightIsLost()
    {
        BotClown clown = HoldClown(new Vector3(0, 0, -70));
        PlacePlayer(new Vector3(0, 1, -62));
        Host.Run(0.12f);

        Assert.Equal(StateOfClown.inChase, clown.clownLogicState);
        Assert.Equal(2.3f, clown.agent.speed);
        Assert.True(clown.pendrek.activeSelf);

        // Sight is lost at a time where the 16 s search, measured in float game time, comes out
        // just under 16 s unless the wait resumes no earlier than the game measures it.
        PlacePlayer(new Vector3(0, 1, -50));
        Host.Run(0.1f);
        Assert.Equal(StateOfClown.inChaseDontSee, clown.clownLogicState);

        // 30 s leaves room for the 16 s search and the walk back. The clown must end in inMove on
        // a routine that belongs to its current sector.
        Assert.True(RunUntil(() => clown.clownLogicState == StateOfClown.inMove, 30f));
        Assert.Contains(clown.currentRoutine, clown.currentSektor.allRoutinesForSector);
        NoExceptions();
    }

    /// <summary>
    /// Offsets from the clown at (0, 0, -70): (5, 0, 5) is 45° off +z and is seen, while (8, 0, 1)
    /// is about 83° off and is not. 20 m straight ahead is not seen either.
    /// </summary>
    [Fact]
    public void SightHasAConeWallsAZoneNeverSeenAndHiding()
    {
        BotClown clown = HoldClown(new Vector3(0, 0, -70));
        PlacePlayer(new Vector3(5, 1, -65));
        Assert.True(clown.GetMeEnemyInFront());
        PlacePlayer(new Vector3(8, 1, -69));
        Assert.False(clown.GetMeEnemyInFront());
        PlacePlayer(new Vector3(0, 1, -50));
        Assert.False(clown.GetMeEnemyInFront());

        // Here the player is only 4 m ahead, yet the clown must not see them from this spot.
        clown.transform.position = new Vector3(20, 0, -8);
        PlacePlayer(new Vector3(20, 1, -4));
        Assert.False(clown.GetMeEnemyInFront());

        clown.transform.position = new Vector3(0, 0, -70);
        PlacePlayer(new Vector3(0, 1, -65));
        // Once the player is hidden, even 5 m straight ahead is unseen.
        clown.HideUnhide(true);
        Assert.False(clown.GetMeEnemyInFront());
    }

    /// <summary>
    /// Behind means lower z. At 4 m behind the clown keeps walking, and at 2 m it reacts; either
    /// chase state passes.
    /// </summary>
    [Fact]
    public void ClownSensesAPlayerCloseBehindOnly()
    {
        BotClown clown = HoldClown(new Vector3(0, 0, -70));
        PlacePlayer(new Vector3(0, 1, -74));
        Host.Run(0.2f);
        Assert.Equal(StateOfClown.inMove, clown.clownLogicState);

        PlacePlayer(new Vector3(0, 1, -72));
        Host.Run(0.2f);
        Assert.Contains(clown.clownLogicState, new[] { StateOfClown.inChase, StateOfClown.inChaseDontSee });
    }

    /// <summary>
    /// Distances are measured flat. At -68.7 the player is 1.3 m away and at -68.9 1.1 m away,
    /// either side of the 1.2 m reach. At height 2 they are only 0.5 m away flat but must stay
    /// uncaught. gameIsRuning turning false marks the catch.
    /// </summary>
    [Fact]
    public void CatchReachIsOnePointTwoMetresAndNotThroughAFloor()
    {
        BotClown clown = HoldClown(new Vector3(0, 0, -70));
        PlacePlayer(new Vector3(0, 1, -65));
        Host.Run(0.1f);
        Assert.Equal(StateOfClown.inChase, clown.clownLogicState);

        PlacePlayer(new Vector3(0, 1, -68.7f));
        Host.Run(0.1f);
        Assert.True(Game.gameIsRuning);
        PlacePlayer(new Vector3(0, 2, -69.5f));
        Host.Run(0.1f);
        Assert.True(Game.gameIsRuning);

        PlacePlayer(new Vector3(0, 1, -68.9f));
        Host.Run(0.1f);
        Assert.False(Game.gameIsRuning);
    }

    /// <summary>
    /// The player is put 1.5 m ahead of the spot, flat, and 1 up. That is beyond the usual 1.2 m,
    /// yet one frame on the unreachable spot must end the game.
    /// </summary>
    [Fact]
    public void OnAnUnreachableSpotTheReachIsOnePointSevenMetres()
    {
        BotClown clown = HoldClown(new Vector3(0, 0, -70));
        PlacePlayer(new Vector3(0, 1, -65));
        Host.Run(0.1f);
        NotAccesible place = GameScene.StreetSpot.GetComponent<NotAccesible>();
        clown.notAccesible = place;
        clown.transform.position = place.mySpot.position;
        PlacePlayer(place.mySpot.position + new Vector3(0, 1, 1.5f));
        Host.Frame();

        Assert.False(Game.gameIsRuning);
    }

    [Fact]
    public void LittleBearSeeingThePlayerCallsTheClown()
    {
        BotClown clown = StartWithClown();
        Transform bear = GameScene.Bear.transform;
        // The player is put 5 m in front of the bear and 0.7 up, inside its view.
        PlacePlayer(bear.position + bear.forward * 5 + Vector3.up * 0.7f);
        Host.Run(0.4f);

        Assert.Equal(StateOfClown.inAlarm, clown.clownLogicState);
        Assert.True(bear.GetComponentInChildren<Animator>().GetBool("Die"));

        // The second half starts over with the clown waiting at its first point. An alert raised
        // from the street must turn the bear's "link" child off but leave the clown walking its
        // routine.
        clown = StartWithClown();
        Assert.True(RunUntil(() => clown.currentPoint == 1 && clown.clownLogicState == StateOfClown.inPoint, 10f));
        Game.AlertMe(GameScene.Street, GameScene.Bear.gameObject);
        Assert.False(GameScene.Bear.transform.Find("link").gameObject.activeSelf);
        Assert.NotEqual(StateOfClown.inAlarm, clown.clownLogicState);
        Assert.True(RunUntil(() => clown.currentPoint == 2, 10f));
    }

    [Fact]
    public void HidingSwapsThePlayerForTheHidingCameraWithoutStackingHandlers()
    {
        BotClown clown = HoldClown(new Vector3(0, 0, -70));
        HideMe wardrobe = GameScene.Wardrobe.GetComponent<HideMe>();
        // Hiding swaps the player object for the hiding camera and hides the use button. A player
        // placed 5 m ahead is then not seen.
        wardrobe.OnHideMe();
        Assert.True(wardrobe.HidingCamera.activeSelf);
        Assert.False(Game.player.activeSelf);
        Assert.False(Gui.btnUse.gameObject.activeSelf);
        PlacePlayer(new Vector3(0, 1, -65));
        Assert.False(clown.GetMeEnemyInFront());

        // A restart brings the player back and turns the hiding camera off.
        Game.RestartGame();
        Assert.True(Game.player.activeSelf);
        Assert.False(wardrobe.HidingCamera.activeSelf);

        wardrobe.OnHideMe();
        wardrobe.UnhideMe();
        Assert.True(Game.player.activeSelf);
        Assert.True(clown.GetMeEnemyInFront());
        // After a full hide and unhide, a use button switched off by hand must still be off after
        // a restart.
        Gui.btnUse.gameObject.SetActive(false);
        Game.RestartGame();
        Assert.False(Gui.btnUse.gameObject.activeSelf);
    }

    [Fact]
    public void ClownOpensDoorsCountsVisitsAndFollowsThePlayersSector()
    {
        BotClown clown = StartWithClown();
        // Placed 1 m below the door, the clown plays openDoor for one frame with its destination
        // set to where it stands. 0.1 s later it heads for its target point again.
        clown.transform.position = GameScene.Door.transform.position - Vector3.up;
        Host.Frame();
        Assert.Equal((int)ClownAnimState.openDoor, clown.anim.GetInteger("AnimState"));
        Assert.Equal(clown.transform.position, clown.agent.destination);
        Host.Run(0.1f);
        Assert.Equal(clown.targetPoint.transform.position, clown.agent.destination);

        // Stepping to (7, 0, -65) for one frame counts a visit, so the street's difficulty becomes
        // 1.
        clown.transform.position = new Vector3(7, 0, -65);
        Host.Frame();
        Assert.Equal(1, GameScene.Street.difficulty);

        StartWithClown();
        // With the player on the street, the clown is still in the hallway after 1.9 s but has
        // moved to the street by 2.1 s.
        PlacePlayer(GameScene.Street.transform.position);
        Host.Run(1.9f);
        Assert.Equal(GameScene.Hallway, Game.clown.currentSektor);
        Host.Run(0.2f);
        Assert.Equal(GameScene.Street, Game.clown.currentSektor);
    }

    [Fact]
    public void PlayerOutOfReachMakesTheChasingClownWaitOnItsSpot()
    {
        // The chase starts 4 m apart. The agent is switched on so the clown can walk to the
        // player's unreachable spot.
        BotClown clown = HoldClown(new Vector3(0, 0, -30));
        PlacePlayer(new Vector3(0, 1, -26));
        Host.Run(0.1f);
        Assert.Equal(StateOfClown.inChase, clown.clownLogicState);
        clown.agent.enabled = true;

        PlacePlayer(GameScene.StreetSpot.transform.position);
        Vector3 spot = GameScene.StreetSpot.GetComponent<NotAccesible>().mySpot.position;
        Assert.True(RunUntil(() => Vector3.Distance(clown.transform.position, spot) < 0.2f, 10f));
        // The clown must hold within 0.2 m of the spot for 5 s, then go back to its routine
        // without catching the player.
        Host.Run(5f);
        Assert.True(Vector3.Distance(clown.transform.position, spot) < 0.2f);
        Assert.True(RunUntil(() => clown.clownLogicState == StateOfClown.inMove, 30f));
        Assert.True(Game.gameIsRuning);
        NoExceptions();
    }

    [Fact]
    public void StairsGroundAndWalkingSounds()
    {
        BotClown clown = StartWithClown();
        clown.StairsUp();
        Assert.Equal((int)ClownAnimState.stairsUp, clown.anim.GetInteger("AnimState"));
        clown.StairsDown();
        Assert.Equal((int)ClownAnimState.stairsDown, clown.anim.GetInteger("AnimState"));
        clown.Wait();
        Assert.Equal((int)ClownAnimState.idleWthroughWindow, clown.anim.GetInteger("AnimState"));
        clown.FlatGround();
        Assert.Equal((int)ClownAnimState.walk, clown.anim.GetInteger("AnimState"));

        var heard = new System.Collections.Generic.List<Ground>();
        clown.onClownChangedWalkingSound += g => heard.Add(g);
        // Each enter is reported, even a repeat of the same ground, and an exit is not. Two grass
        // enters and one exit give two events.
        clown.ChangeSoundEnter(Ground.grass);
        clown.ChangeSoundEnter(Ground.grass);
        clown.ChangeSoundExit(Ground.grass);
        Assert.Equal(new[] { Ground.grass, Ground.grass }, heard);
    }

    [Fact]
    public void DinoPatrolsFromTheNearestPointAndBitesThePlayerItCatches()
    {
        StartWithClown();
        BotDino dino = Game.dino;
        Assert.Equal(0, dino.currentPoint);
        Assert.Equal(StateOfClown.inMove, dino.dinoState);
        Assert.True(RunUntil(() => dino.currentPoint == 1, 10f));

        // With the agent off and the rotation reset to face +z, the dino stays put for the sight
        // check on a player 4 m ahead.
        dino.agent.enabled = false;
        dino.transform.rotation = Quaternion.identity;
        PlacePlayer(dino.transform.position + new Vector3(0, 1, 4));
        Host.Run(0.1f);
        Assert.Equal(StateOfClown.inChase, dino.dinoState);
        dino.agent.enabled = true;
        Host.Run(2f);
        // Within 2 s the dino reaches the player and bites: it plays the bite animation, leftLives
        // is 5 and the blood screen shows.
        Assert.Equal((int)DinoAnim.bitte, dino.anim.GetInteger("AnimState"));
        Assert.Equal(5, Game.leftLives);
        Assert.True(Gui.imgBloodScreen.gameObject.activeSelf);

        // More than 5 s after the bite the dino must walk over 2 m from where it bit, with its end
        // camera off.
        Host.Run(5.1f);
        Vector3 bitAt = dino.transform.position;
        Assert.True(RunUntil(() => Vector3.Distance(bitAt, dino.transform.position) > 2f, 10f));
        Assert.False(dino.camForEnd.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void RandomPicksReachTheLastSectorAndRoutine()
    {
        var spawnRoutines = new System.Collections.Generic.HashSet<int>();
        // Seeds 1 to 8 are each set before the 5.1 s in which the clown takes its first routine.
        // Together they must reach every hallway routine.
        for (int seed = 1; seed <= 8; seed++)
        {
            StartGame();
            Random.InitState(seed);
            Host.Run(5.1f);
            spawnRoutines.Add(System.Array.IndexOf(GameScene.Hallway.allRoutinesForSector, Game.clown.currentRoutine));
        }
        Assert.Equal(GameScene.Hallway.allRoutinesForSector.Length, spawnRoutines.Count);

        var sectors = new System.Collections.Generic.HashSet<Sektor>();
        var routines = new System.Collections.Generic.HashSet<Routine>();
        // With the player in no room and the clown at z -75, 30 random picks must reach both
        // sectors. The last routine of each is checked because it is the end of the range that
        // must still come up.
        Game.ChangePlayerSector(Room.none);
        Game.clown.transform.position = new Vector3(0, 0, -75);
        for (int i = 0; i < 30; i++)
        {
            Game.SetRandomRoutine();
            sectors.Add(Game.clown.currentSektor);
            routines.Add(Game.clown.currentRoutine);
        }
        Assert.Equal(2, sectors.Count);
        Assert.Contains(GameScene.Hallway.allRoutinesForSector.Last(), routines);
        Assert.Contains(GameScene.Street.allRoutinesForSector.Last(), routines);
    }
}
