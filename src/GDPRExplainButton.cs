/*
 * Spawns the GDPR explanation dialog under the nearest parent Canvas when the button calls
 * ShowExplanation.
 */
using UnityEngine;

public class GDPRExplainButton : MonoBehaviour
{
    public MessageDialogUI GDPRExplainDialog;

    void Start()
    {
        
    }

    public void ShowExplanation()
    {
        Instantiate(GDPRExplainDialog, GetComponentInParent<Canvas>().transform);
    }
}
