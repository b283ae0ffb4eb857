using UnityEngine;

/// <summary>
/// The throw-force slider of the HUD.
/// </summary>
public class ForceSlider : MonoBehaviour
{
    public void ShowOrHideSlider (bool show)
    {
        gameObject.SetActive(show);
    }
}
