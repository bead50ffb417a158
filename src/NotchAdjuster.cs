using UnityEngine;
 
public class NotchAdjuster : MonoBehaviour
{
    public float AdditionalOffset;

    private void Start() 
    {
        // Applied once at Start; later safe-area changes are not followed.
        this.transform.Translate(0, -Screen.safeArea.y - AdditionalOffset, 0);
    }
}
