/*
 * Fills a dialog's title, description and, optionally, its close-button label from localization
 * terms, and sets up the background closer on Start.
 */
using I2.Loc;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MessageDialogUI : MonoBehaviour
{
    public TMP_Text Title;
    public TMP_Text Description;

    public Button CloseButton;

    public BackgroundCloser Closer;

    private void Start()
    {
        Closer.Initialize();
    }

    public void Init(string titleTerm, string descriptionTerm, string buttonTerm = null)
    {
        Title.text = LocalizationManager.GetTranslation(titleTerm);
        Description.text = LocalizationManager.GetTranslation(descriptionTerm);
        // A null or empty buttonTerm leaves the button's existing label.
        if (!string.IsNullOrEmpty(buttonTerm))
        {
            CloseButton.GetComponentInChildren<TMP_Text>().text = LocalizationManager.GetTranslation(buttonTerm);
        }
    }
}
