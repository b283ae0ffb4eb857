/*
 * Slides this object from startPos to endPos over timeToMove seconds once PullOffNails is called;
 * after the first frame it also turns on gravity and makes the sphere collider solid.
 */
using UnityEngine;

public class Nails : MonoBehaviour
{
    public Vector3 startPos;
    public Vector3 endPos;
    public float timeToMove = 1f;

    public void PullOffNails ()
    {
        StartCoroutine(PullIt());
    }

    private System.Collections.IEnumerator PullIt ()
    {
        float t = 0;

        while (t < 1f) {
            t += Time.deltaTime / timeToMove;
            transform.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
            GetComponent<Rigidbody>().useGravity = true;
            GetComponent<SphereCollider>().isTrigger = false;
        }
    }
}
