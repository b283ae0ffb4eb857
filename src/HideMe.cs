/*
 * Switches into a hiding view: Awake turns off the first child camera, OnHideMe sets the global
 * hiding flag and swaps player for camera, and UnhideMe reverses this on restart.
 */
using UnityEngine;

public class HideMe : MonoBehaviour {
    public GameObject HidingCamera;
    void Awake() {
        HidingCamera = transform.GetChild(0).gameObject;
        HidingCamera.SetActive(false);
    }

    public void OnHideMe() {
        GameManager.HIDING_MODE = true;
        HidingCamera.SetActive(true);
        GameManager.instance.player.SetActive(false);
        GameManager.instance.onGameRestarted += UnhideMe;
    }

    public void UnhideMe() {
        GameManager.HIDING_MODE = false;
        HidingCamera.SetActive(false);
        GameManager.instance.player.SetActive(true);
        GameManager.instance.onGameRestarted -= UnhideMe;
    }
}
