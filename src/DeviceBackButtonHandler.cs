using UnityEngine;

/// <summary>
/// Handles back buttons presses from mobile devices. Each top-level UI element that can be closed with that button should be inside the InactivateIfActive field.
/// Here lies the core UI management to make that work as intended since these UI elements are all root-level UI items. Each element that can be closed should
/// only contain one script responsible for activation and deactivation. This behaviour goes as follows:
/// * If no UI element is active, do nothing
/// * If a UI element that has a background closer, simulate the exact behaviour of that
/// * If a UI element that does not have a background closer, just SetActive(false) on it
/// </summary>
public class DeviceBackButtonHandler : MonoBehaviour
{
    public GameObject[] InactivateIfActive;

    private void Update()
    {
        // using unitys legacy input system instead of the new one as it would be to much work to port everything over to the new one
        // and it may not behave how we need that functionality to be
        if (Input.GetButtonDown("Cancel"))
        {
            // Array order is the priority: only the first active entry is closed per press.
            foreach (var go in InactivateIfActive)
            {
                if (go != null && go.activeSelf)
                {
                    var closer = go.GetComponent<BackgroundCloser>();
                    // Deactivating first and then calling Close still removes the background; if
                    // closing is disabled the element stays hidden anyway.
                    go.SetActive(false);
                    if (closer)
                    {
                        closer.Close();
                    }
                    // One back press closes at most one element.
                    break;
                }
            }
        }
    }
}
