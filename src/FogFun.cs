/*
 * Makes the scene fog pulse by moving RenderSettings.fogStartDistance at 5 units per second up to
 * 15 and back down to 10, reversing direction at each bound.
 */
using UnityEngine;

public class FogFun : MonoBehaviour
{
    bool rise = true;

    void Start()
    {
        
    }
    

    void Update()
    {
        if(rise == true)
        {
            RenderSettings.fogStartDistance += Time.deltaTime * 5;
            if(RenderSettings.fogStartDistance >= 15)
            {
                rise = false;
            }
        }
        else
        {
            RenderSettings.fogStartDistance -= Time.deltaTime * 5;
            if (RenderSettings.fogStartDistance <= 10)
            {
                rise = true;
            }
        }
    }
}
