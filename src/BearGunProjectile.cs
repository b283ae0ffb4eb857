using System.Collections;
using UnityEngine;

/// <summary>
/// A projectile of the bear gun's pool: it flies from the gun tip and switches itself off on a hit
/// or after its life time, back to the pool. A hit on the LittleBear kills it.
/// </summary>
public class BearGunProjectile : MonoBehaviour
{
    public float speed = 20f;
    public float lifeTime = 3f;

    public void Fire ()
    {
        transform.position = GameManager.instance.gunVrh.position;
        transform.rotation = GameManager.instance.gunVrh.rotation;
        StartCoroutine(Fly());
    }

    IEnumerator Fly ()
    {
        float time = 0;
        while (time < lifeTime) {
            float step = speed * Time.deltaTime;
            RaycastHit hit;
            if (Physics.Raycast(transform.position, transform.forward, out hit, step)) {
                LittleBear bear = hit.transform.root.GetComponent<LittleBear>();
                if (bear != null) {
                    bear.ChangeAnimState("Die", true);
                }
                gameObject.SetActive(false);
                yield break;
            }
            transform.position += transform.forward * step;
            time += Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
