/*
 * Runs the scene headless for 60 s of game time and prints what happens. It first routes Unity log
 * messages to the console with a time stamp, then builds GameScene and calls Host.Frame in a loop.
 * On each frame it reports, once each, the first spawn, message label changes, the intro, the bot
 * spawns and a crow clone. After the loop it prints the final positions and quits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: loads the scene, runs about 60 s of game time with the player standing at
/// the spawn, prints the engine log and what it sees happen, then quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Plain Log entries print without a type prefix; warnings and errors show their LogType
        // first.
        Application.logMessageReceived += (message, stackTrace, type) =>
            Console.WriteLine($"[{Time.time,6:F2}] {(type == LogType.Log ? "" : type + ": ")}{message}");

        GameScene.Build();
        GameManager game = GameManager.instance;
        string message = null;
        bool intro = false, crow = false;
        BotDino dino = null;
        // The loop ends on game time, not on a frame count.
        for (int frame = 0; Time.time < 60f; frame++)
        {
            Host.Frame();
            if (frame == 0)
                Say($"player made at {game.player.transform.position}, {game.leftLives} lives");
            Text label = GUIManager.instance.lblMessage;
            // Reports only a visible label whose text differs from the last one printed.
            if (label.gameObject.activeSelf && label.text != message)
                Say("message: " + (message = label.text));
            if (!intro && game.cinematicTrigger.GetComponent<Animation>().IsPlaying("Intro"))
                Say("the intro plays" + ((intro = true) && !game.pHelper.controller.m_canMove ? ", the player held still" : ""));
            // Latches game.dino into dino the first time it is set. The clown is reported in the
            // same line.
            if (dino == null && (dino = game.dino) != null)
                Say($"clown made at {game.clown.transform.position} in {game.clown.currentSektor.room}, state {game.clown.clownLogicState}; dino made at {dino.transform.position}");
            GameObject crowObject = GameObject.Find("Crow(Clone)");
            // The assignment sets the flag only when the crow is found, so the crow is reported
            // once.
            if (!crow && crowObject != null && (crow = true))
                Say($"crow at {crowObject.transform.position} holding {crowObject.transform.GetChild(0).name}");
        }

        Say($"player at {game.player.transform.position}, {game.leftLives} lives left");
        if (game.clown != null)
            Say($"clown {game.clown.clownLogicState} in {game.clown.currentSektor.room} at {game.clown.transform.position}, point {game.clown.currentPoint}");
        if (dino != null)
            Say($"dino {dino.dinoState} at {dino.transform.position}, point {dino.currentPoint}");
        Host.Quit();
    }

    static void Say(string line) => Console.WriteLine($"[{Time.time,6:F2}] == {line}");
}
