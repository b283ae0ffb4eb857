/*
 * Light that registers with the LightParent on its parent; TurnThisLight acts only on a real state
 * change, then makes the parent check again whether all lights are off.
 */
using UnityEngine;

public class LightChild : MonoBehaviour
{
    private LightParent lParent;

    public bool visible;

    void Start ()
    {
        lParent = transform.parent.GetComponent<LightParent>();
        if (lParent != null) {
            lParent.AddMeAsChild(this);
        }
    }

    public void TurnThisLight (bool onOrNot)
    {
        if (visible != onOrNot) {
            visible = onOrNot;
            gameObject.SetActive(visible);
            if (lParent != null) {
                lParent.ChangeChildLightState(this);
            }
        }
    }
}
