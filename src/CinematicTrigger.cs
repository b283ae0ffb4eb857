using System.Collections;
using UnityEngine;

/// <summary>
/// The intro. It plays once, with the player held still; after it the clown is spawned. Once
/// watched, GameManager spawns the clown itself.
/// </summary>
public class CinematicTrigger : MonoBehaviour
{
    public float introLength = 10f;

    public void CinematikPlay ()
    {
        if (PlayerPrefs.GetInt("IntroCinematicWatched") != 1) {
            StartCoroutine(PlayIntro());
        }
    }

    IEnumerator PlayIntro ()
    {
        GameManager.instance.pHelper.controller.m_canMove = false;
        GetComponent<Animation>().Play("Intro");

        yield return new WaitForSeconds(introLength);

        GameManager.instance.pHelper.controller.m_canMove = true;
        PlayerPrefs.SetInt("IntroCinematicWatched", 1);
        GameManager.instance.SpawnClown();
        GameManager.instance.RestartCounter = 0;
    }
}
