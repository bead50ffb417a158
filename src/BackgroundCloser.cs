using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Functions as a UI element that blocks click actions to everything that's placed behind it, like closing the seasons preview, while it's active and
/// it is adjusted to be shown behind it. When there is multiple UI elements active with background closers, only the foremost one - the highest sibling index
/// underneath the Canvas - should be used.
/// </summary>
public class BackgroundCloser : MonoBehaviour
{
    public Button BackgroundPrefab;

    public bool DestroyOnClose;
    public Button CloseButton;

    private Button background;

    private Action closeCallback;

    public bool DisableCloseBehaviour;

    public void Initialize()
    {
        // The background is created as a sibling under the same parent so it sits in the same
        // layout space as this element.
        background = Instantiate(BackgroundPrefab, transform.parent);
        var index = transform.GetSiblingIndex();
        // Taking this element's old index pushes this element one slot up, so the background
        // renders directly behind it and still above everything earlier.
        background.transform.SetSiblingIndex(index);

        if (!DisableCloseBehaviour)
        {
            background.onClick.AddListener(Close);
        }
        else
        {
            // With closing disabled the background still blocks clicks behind it but does nothing
            // itself.
            background.interactable = false;
        }

        if (CloseButton != null)
        {
            CloseButton.onClick.AddListener(Close);
        }
    }

    public void Close()
    {
        // When closing is disabled, the close button and the device back button leave this element
        // open.
        if (DisableCloseBehaviour) return;

        // The callback runs before anything is destroyed, so it can still read this element's
        // state.
        closeCallback?.Invoke();

        // Each Initialize creates a new background, so every Initialize must be matched by one
        // Close or extra blockers pile up.
        Destroy(background.gameObject);
        if (DestroyOnClose)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetCloseCallback(Action closeCallback)
    {
        this.closeCallback = closeCallback;
    }
}
