using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// On the player: its controller and cameras, and the walking speed for inside and outside.
/// </summary>
public class PlayerHelper : MonoBehaviour
{
    public FirstPersonController controller;
    public Camera cam;
    public GameObject camGround;
    [HideInInspector] public GameObject KeyHole_camera;

    public float speedInside = 2f;
    public float speedOutside = 4f;
    private Enviroment enviroment;

    void Start ()
    {
        ChangeSpeedAboveMust(enviroment);
    }

    public void ChangeSpeedAbove (Enviroment env)
    {
        if (env != enviroment) {
            ChangeSpeedAboveMust(env);
        }
    }

    public void ChangeSpeedAboveMust (Enviroment env)
    {
        enviroment = env;
        controller.m_WalkSpeed = (env == Enviroment.inside) ? speedInside : speedOutside;
    }

    /// <summary>
    /// Leaves the key-hole view for the player's own camera.
    /// </summary>
    public void BackToNormalViewRestart ()
    {
        KeyHole_camera.SetActive(false);
        KeyHole_camera = null;
        cam.gameObject.SetActive(true);
    }
}
