/*
 * Holds the HUD pieces as fields and shows or hides them on request. The message and the restart
 * fade hide themselves after 3 s and 1 s through coroutines started by name. Those same names let
 * a repeated call stop the old timer. Throws are counted per item ID, starting from throwsPerItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD: item buttons, messages, the blood and restart fades, the throw counter per throwable item
/// and the end screens.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public static GUIManager instance;

    public Button btnUse;
    public Button btnShoot;
    public Button btnDrop;
    public Text lblThrowCounter;
    public Text lblMessage;
    public ForceSlider forceSlider;
    public GameObject crosshair;
    public Image imgBloodScreen;
    public Image imgVictory;
    public Image imgFadeRestart;
    public GameObject pnlStunned;
    public GameObject pnlFailed;
    public GameObject pnlVictory;
    public bool rewardedWatched;

    // Throws each throwable item has before it is used up.
    public int throwsPerItem = 3;
    /// <summary>
    /// Maps an item ID to the throws it has left. An ID gets no entry until ThrowsLeft first sees
    /// it.
    /// </summary>
    private Dictionary<int, int> throwsLeft = new Dictionary<int, int>();
    private Coroutine stunned;

    void Awake ()
    {
        instance = this;
    }

    void Start ()
    {
        btnDrop.onClick.AddListener(() => {
            GameManager.instance.DropCurrentItem();
        });
    }

    public void DisplayMessage (string message)
    {
        lblMessage.text = message;
        lblMessage.gameObject.SetActive(true);
        // Stopping the named coroutine first gives a new message the full 3 s, so an older timer
        // cannot hide it early.
        StopCoroutine("HideMessage");
        StartCoroutine("HideMessage");
    }

    IEnumerator HideMessage ()
    {
        yield return new WaitForSeconds(3f);
        lblMessage.gameObject.SetActive(false);
    }

    public void FadeOutOrNot (bool on)
    {
        imgBloodScreen.gameObject.SetActive(on);
    }

    public void FadeOutOrNotRestart (bool on)
    {
        imgFadeRestart.gameObject.SetActive(on);
        if (on) {
            StopCoroutine("HideFadeRestart");
            StartCoroutine("HideFadeRestart");
        }
    }

    IEnumerator HideFadeRestart ()
    {
        yield return new WaitForSeconds(1f);
        imgFadeRestart.gameObject.SetActive(false);
    }

    int ThrowsLeft (int id)
    {
        if (!throwsLeft.ContainsKey(id)) {
            // Seeds unseen IDs lazily, so a new throwable item shows throwsPerItem without any
            // setup.
            throwsLeft[id] = throwsPerItem;
        }
        return throwsLeft[id];
    }

    public bool CanThrowItem (int id)
    {
        return ThrowsLeft(id) > 0;
    }

    public void DisplayThrowCounter (int id)
    {
        lblThrowCounter.text = ThrowsLeft(id).ToString();
        lblThrowCounter.gameObject.SetActive(true);
    }

    public void ThrowItem (int id)
    {
        // With the default of 3, the first throw of an ID stores and shows 2. CanThrowItem turns
        // false after the third throw.
        throwsLeft[id] = ThrowsLeft(id) - 1;
        lblThrowCounter.text = throwsLeft[id].ToString();
    }

    public void StunnedState (bool on, float seconds)
    {
        pnlStunned.SetActive(on);
        if (on) {
            StopCoroutine(stunned);
            // Keeps the newest timer, so the panel hides after the latest seconds value.
            stunned = StartCoroutine(StunnedOff(seconds));
        }
    }

    IEnumerator StunnedOff (float seconds)
    {
        yield return new WaitForSeconds(seconds);
        pnlStunned.SetActive(false);
    }

    public void BackToMainFail ()
    {
        pnlFailed.SetActive(true);
    }

    public void Victory ()
    {
        pnlVictory.SetActive(true);
    }
}
