/*
 * Destroys its object on the chosen platform; elsewhere it removes only this component, leaving
 * the object intact.
 */
using UnityEngine;

public class RemoveOnPlatform : MonoBehaviour
{
    public RuntimePlatform platform;
    
    void Awake()
    {
        if(Application.platform == platform)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }
}
