/*
 * Destroys its own game object when deleteRes is called.
 */
using UnityEngine;

public class ResourceSpawn : MonoBehaviour
{
    public void deleteRes()
    {
        Destroy(gameObject);
    }
}
