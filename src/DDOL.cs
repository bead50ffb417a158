/*
 * Keeps this GameObject alive when a new scene is loaded.
 */
using UnityEngine;
 
public class DDOL : MonoBehaviour
{
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
