/*
 * Renames itself so Find skips it, then destroys itself if another active object already has its
 * name.
 */
using UnityEngine;

public class OnlyOne : MonoBehaviour 
{
    void Awake()
    {
        string name = this.name;
        this.name = "tmp";
        GameObject found = GameObject.Find(name);
        if (found != null)
        {
            Destroy(gameObject); 
        }
        else
        {
            this.name = name;
        }
    }
}
