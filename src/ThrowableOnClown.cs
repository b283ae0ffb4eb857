using UnityEngine;

/// <summary>
/// Marks a thrown item until its first hit; a hit on the clown stuns it, from the side it came.
/// </summary>
public class ThrowableOnClown : MonoBehaviour
{
    void OnCollisionEnter (Collision collision)
    {
        BotClown clown = collision.transform.root.GetComponent<BotClown>();
        if (clown != null) {
            Vector3 fromClown = transform.position - clown.transform.position;
            clown.SideCollides = (Vector3.Dot(clown.transform.forward, fromClown) >= 0) ? ClownSideCollides.front : ClownSideCollides.back;
            clown.HitByThrowable();
        }
        Destroy(this);
    }
}
