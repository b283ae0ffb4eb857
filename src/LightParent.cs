/*
 * Groups LightChild lights and turns itself off when none is visible; canTurnOff records that no
 * child was lit, so SetStateFromAbove can turn the group off only then.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightParent : MonoBehaviour
{
    private List<LightChild> allLightUnderMe = new List<LightChild>();
    public bool canTurnOff = true;

    void Start ()
    {
        
    }

    public void AddMeAsChild (LightChild child)
    {
        if (allLightUnderMe == null) {
            allLightUnderMe = new List<LightChild>();
        }

        if (!allLightUnderMe.Contains(child)) {
            allLightUnderMe.Add(child);
        }
    }

    /// <summary>
    /// Reapplies each child's visible flag; state stays true only if no child is visible, so three
    /// children all off disable this object.
    /// </summary>
    public void ChangeChildLightState (LightChild child)
    {
        bool state = true;
        for (int i = 0; i < allLightUnderMe.Count; i++) {
            allLightUnderMe [i].gameObject.SetActive(allLightUnderMe [i].visible);
            if (allLightUnderMe [i].visible) {
                state = false;
            }
        }

        canTurnOff = state;
        if (canTurnOff) {
            gameObject.SetActive(false);
        }
    }

    public void SetChildrenStates ()
    {
        for (int i = 0; i < allLightUnderMe.Count; i++) {
            allLightUnderMe [i].gameObject.SetActive(allLightUnderMe [i].visible);
        }
    }

    public void SetStateFromAbove (bool flag)
    {
        // True always reactivates the group; false is ignored if any child was lit at the last
        // check.
        if (flag)
            gameObject.SetActive(true);
        else if (canTurnOff)
            gameObject.SetActive(false);
    }
}
