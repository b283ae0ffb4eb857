/*
 * Rotates this object by one-finger touch drags, adding the drag from the touch's start point to
 * the angles held when the touch began. A drag across the full screen height changes pitch by 90
 * degrees, and one across the full width changes yaw by 180 degrees.
 */
using UnityEngine;

public class KeyHoleCameraRotation : MonoBehaviour
{
    Vector3 firstpoint;
    Vector3 secondpoint;
    float xAngle = 0.0f; //angle for axes x for rotation
    float yAngle = 0.0f;
    float xAngTemp = 0.0f; //temp variable for angle
    float yAngTemp = 0.0f;

    void Start ()
    {
        firstpoint = new Vector3(0, 0, 0);
        secondpoint = new Vector3(0, 0, 0);
        xAngle = 0.0f;
        yAngle = 0.0f;
    }

    void Update ()
    {
        //rotate the object when screen is touched
        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                firstpoint = Input.GetTouch(0).position;
                xAngTemp = xAngle;
                yAngTemp = yAngle;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                secondpoint = Input.GetTouch(0).position;

                //up-down rotation on Y
                yAngle = yAngTemp - (secondpoint [1] - firstpoint [1]) * 90.0f / Screen.height;
                if (yAngle < 0.0f)
                    yAngle += 360.0f;
                if (yAngle > 360.0f)
                    yAngle -= 360.0f;
                
                //right-left rotation on X
                if (yAngle > 90.0f && yAngle < 270.0f)
                    xAngle = xAngTemp - (secondpoint [0] - firstpoint [0]) * 180.0f / Screen.width;
                else
                    xAngle = xAngTemp + (secondpoint [0] - firstpoint [0]) * 180.0f / Screen.width;

                if (xAngle < 0.0f)
                    xAngle += 360.0f;
                if (xAngle > 360.0f)
                    xAngle -= 360.0f;
                
                //apply rotation for object's transform
                transform.rotation = Quaternion.Euler(yAngle, xAngle, 0.0f);
            }
        }
    }
}
