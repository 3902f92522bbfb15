/*
 * Destroys its GameObject destroyTime seconds after Start, waiting in scaled game time.
 */
using UnityEngine;
using System.Collections;
public class AutoDestroy:MonoBehaviour
{
    public float  destroyTime = 5.0f;
    void Start()
    {
        StartCoroutine(delayDestroy());
    }

    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(destroyTime);

        Destroy(gameObject);
    }

    void Update()
    {
    }
}
