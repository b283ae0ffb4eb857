/*
 * Toggles its Light's enabled flag each time LightSwitcher is called.
 */
using UnityEngine;

public class Flashlight : MonoBehaviour
{
    public Light flashLight;

    public void LightSwitcher ()
    {
        flashLight.enabled = !flashLight.enabled;
    }
}
