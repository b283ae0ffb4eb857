using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example's scene anew, with a fixed random seed and empty PlayerPrefs.
/// </summary>
public abstract class SceneTest
{
    static readonly List<string> log = new List<string>();

    static SceneTest()
    {
        Application.logMessageReceived += (message, stackTrace, type) => log.Add(type + ": " + message);
    }

    protected static GameManager Game => GameManager.instance;
    protected static GUIManager Gui => GUIManager.instance;
    protected static IReadOnlyList<string> Log => log;

    /// <summary>Builds the scene and runs its first frame (GameManager.Start sets the game up).</summary>
    protected static void StartGame(bool introWatched = true, bool keepPrefs = false)
    {
        if (!keepPrefs)
            PlayerPrefs.DeleteAll();
        if (introWatched)
            PlayerPrefs.SetInt("IntroCinematicWatched", 1);
        Random.InitState(7);
        log.Clear();
        GameScene.Build();
        Host.Frame();
    }

    /// <summary>Starts the game and runs until the clown has come (5 s after setup).</summary>
    protected static BotClown StartWithClown()
    {
        StartGame();
        Host.Run(5.1f);
        return Game.clown;
    }

    /// <summary>Starts the game and holds the clown still at a spot, facing +z.</summary>
    protected static BotClown HoldClown(Vector3 at)
    {
        BotClown clown = StartWithClown();
        clown.agent.enabled = false;
        clown.transform.position = at;
        clown.transform.rotation = Quaternion.identity;
        return clown;
    }

    protected static void NoExceptions() => Assert.DoesNotContain(log, l => l.StartsWith("Exception"));

    protected static void Click(Button button) => button.OnPointerClick(new PointerEventData());

    protected static void Face(GameObject target)
    {
        Transform cam = Game.myCamera.transform;
        cam.rotation = Quaternion.LookRotation(target.transform.position - cam.position);
    }

    /// <summary>Faces an item, lets the item ray find it and clicks Use.</summary>
    protected static void PickUp(GameObject item)
    {
        Face(item);
        Host.Run(0.3f);
        Click(Gui.btnUse);
    }

    /// <summary>Runs frames until the condition holds, at most the given game time.</summary>
    protected static bool RunUntil(System.Func<bool> condition, float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end; Host.Frame())
            if (condition()) return true;
        return condition();
    }

    protected static void PlacePlayer(Vector3 position) => Game.player.transform.position = position;
}
