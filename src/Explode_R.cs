/*
 * Destroys its own game object one and a half seconds after it starts, using a coroutine.
 */
using System.Collections;
using UnityEngine;

public class Explode_R : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(explode());
    }

    void Update()
    {
        
    }

    IEnumerator explode()
    {
        yield return new WaitForSeconds(1.5f);

        Destroy(gameObject);
    }
}
