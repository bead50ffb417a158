/*
 * Moves this object down once by the top safe-area inset plus AdditionalOffset.
 */
using UnityEngine;
 
public class NotchAdjuster : MonoBehaviour
{
    public float AdditionalOffset;

    private void Start() 
    {
        // For example, with height 2436, safeArea.yMax 2392 and offset 10, the object moves down
        // 54.
        this.transform.Translate(0, -(Screen.height - Screen.safeArea.yMax) - AdditionalOffset, 0);
    }
}
