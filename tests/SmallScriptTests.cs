/*
 * Tests of small scene scripts: the little bear walking Bezier paths, parent and child lights, a
 * light trigger, keys in locks, the key-hole view turned by touch, and nails that are pulled off.
 * Path checks compare positions on the ground plane against each curve's point at a parameter,
 * where the parameter is elapsed time over 45 s. Touch and key input come from Host, followed by
 * frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Small scripts: the little bear, lights, keys, the key-hole view and nails.</summary>
public class SmallScriptTests : SceneTest
{
    /// <summary>
    /// Rebuilt on each access from the children of the bear's path container, one curve per child.
    /// </summary>
    static BezierCurve[] Paths => Enumerable.Range(0, GameScene.Bear.pathContainer.childCount)
        .Select(i => GameScene.Bear.pathContainer.GetChild(i).GetComponent<BezierCurve>()).ToArray();

    /// <summary>
    /// Drops the height, since the bear walks at y 0.3 above its curves.
    /// </summary>
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

    /// <summary>
    /// True when any path's point at t lies within 0.05 m of the position on the ground. For
    /// example, 9 s of a 45 s walk gives t = 0.2.
    /// </summary>
    static bool OnAPath(Vector3 at, float t) => Paths.Any(p => Vector3.Distance(Flat(p.GetPointAt(t)), Flat(at)) < 0.05f);

    [Fact]
    public void LittleBearWalksAPathOverFortyFiveSecondsAndKeyOneRestartsIt()
    {
        StartGame();
        Transform bear = GameScene.Bear.transform;
        Host.Run(9f);

        Assert.True(OnAPath(bear.position, 9f / 45));
        Assert.Equal(0.3f, bear.position.y, 3);
        BezierCurve path = Paths.First(p => Vector3.Distance(Flat(p.GetPointAt(9f / 45)), Flat(bear.position)) < 0.05f);
        Vector3 ahead = (Flat(path.GetPointAt(9f / 45 + 0.01f)) - Flat(bear.position)).normalized;
        // The bear must face along its path, checked against the direction to the point 0.01
        // further on.
        Assert.True(Vector3.Dot(bear.forward, ahead) > 0.99f);

        // Key 1 puts the bear back at the start of a path.
        Host.PressKey(KeyCode.Alpha1);
        Host.Frame();
        Assert.True(OnAPath(bear.position, 0));

        // After 41.9 s more, the bear is expected 0.02 s into a path, still at height 0.3.
        Host.Run(41.9f);
        Assert.True(OnAPath(bear.position, 0.02f / 45));
        Assert.Equal(0.3f, bear.position.y, 3);
    }

    [Fact]
    public void LittleBearCanTakeEveryPath()
    {
        StartGame();
        var taken = new System.Collections.Generic.HashSet<BezierCurve>();
        // With the fixed seed, 20 restarts are expected to cover every path at least once.
        for (int i = 0; i < 20; i++)
        {
            Host.PressKey(KeyCode.Alpha1);
            Host.Frame();
            taken.Add(Paths.First(p => Vector3.Distance(Flat(p.GetPointAt(0)), Flat(GameScene.Bear.transform.position)) < 0.05f));
        }
        Assert.Equal(Paths.Length, taken.Count);
    }

    [Fact]
    public void ParentLightGoesOffWithItsLastChildAndOnlyThenObeysOff()
    {
        StartGame();
        LightParent lights = GameScene.Lights;
        LightChild first = lights.transform.GetChild(0).GetComponent<LightChild>();
        LightChild second = lights.transform.GetChild(1).GetComponent<LightChild>();

        // With the second child still on, the parent ignores an order to turn off.
        first.TurnThisLight(false);
        Assert.False(first.gameObject.activeSelf);
        lights.SetStateFromAbove(false);
        Assert.True(lights.gameObject.activeSelf);

        // When its last child goes off, the parent turns off; from then on it follows on and off
        // orders from above.
        second.TurnThisLight(false);
        Assert.False(lights.gameObject.activeSelf);
        lights.SetStateFromAbove(true);
        Assert.True(lights.gameObject.activeSelf);
        lights.SetStateFromAbove(false);
        Assert.False(lights.gameObject.activeSelf);

        // A light whose parent is no LightParent switches alone.
        GameObject lamp = new GameObject("Lamp");
        lamp.transform.SetParent(new GameObject("Ceiling").transform);
        LightChild lone = lamp.AddComponent<LightChild>();
        // One frame passes before the new light is switched.
        Host.Frame();
        lone.TurnThisLight(true);
        Assert.True(lone.visible);
    }

    [Fact]
    public void LightTriggerIsOnWhileThePlayerIsInside()
    {
        StartGame();
        PlacePlayer(GameScene.LightTrigger.transform.position);
        Host.Frame();
        Assert.True(GameScene.PorchLight.activeSelf);

        PlacePlayer(new Vector3(0, 1, -50));
        Host.Frame();
        Assert.False(GameScene.PorchLight.activeSelf);
    }

    [Fact]
    public void KeySaysUnlockOnItsLockAndWrongKeyOnAnother()
    {
        StartGame();
        GameScene.Key.transform.position = GameScene.Lock.transform.position;
        Host.Frame();
        // Log entries are stored as the log type plus the message, so a plain Debug.Log shows as
        // "Log: ...".
        Assert.Contains("Log: Unlock", Log);

        GameScene.Key.transform.position = GameScene.WrongLock.transform.position;
        Host.Frame();
        Assert.Contains("Log: Wrong KEY", Log);
    }

    [Fact]
    public void KeyHoleViewTurnsFromWhereTheTouchBeganWithinZeroTo360()
    {
        StartGame();
        Transform view = GameScene.KeyHoleView.transform;
        // A drag of (640, 360) pixels gives 90 degrees around y and x = 315, that is -45. The
        // second drag adds 2000 px: 90 + 281.25 = 371.25, which wraps to 11.25. With no vertical
        // movement, x stays at 315.
        Drag(new Vector2(100, 100), new Vector2(740, 460));
        Assert.Equal(315f, view.eulerAngles.x, 2);
        Assert.Equal(90f, view.eulerAngles.y, 2);

        Drag(new Vector2(0, 300), new Vector2(2000, 300));
        Assert.Equal(11.25f, view.eulerAngles.y, 2);
        Assert.Equal(315f, view.eulerAngles.x, 2);
    }

    /// <summary>
    /// One frame for the touch's start and one for its move.
    /// </summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        Host.Touch(TouchPhase.Began, from);
        Host.Frame();
        Host.Touch(TouchPhase.Moved, to);
        Host.Frame();
    }

    [Fact]
    public void NailsMoveFromStartToEndThenFall()
    {
        StartGame();
        Nails nails = GameScene.Nail.GetComponent<Nails>();
        // At 0.5 s the nail is halfway along z between startPos and endPos, and at 1 s it reaches
        // endPos. After one more second it has fallen below y 0.2.
        nails.PullOffNails();
        Host.Run(0.5f);
        Assert.Equal(Vector3.Lerp(nails.startPos, nails.endPos, 0.5f).z, GameScene.Nail.transform.position.z, 1);

        Host.Run(0.5f);
        Assert.Equal(nails.endPos, GameScene.Nail.transform.position);
        Host.Run(1f);
        Assert.True(GameScene.Nail.transform.position.y < 0.2f);
    }
}
