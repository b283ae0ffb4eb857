using UnityEngine;

/// <summary>
/// The main menu's object; GameManager reaches it through the static instance.
/// </summary>
public class Splash : MonoBehaviour
{
    public static Splash _splashInstance;

    void Awake ()
    {
        _splashInstance = this;
    }
}
