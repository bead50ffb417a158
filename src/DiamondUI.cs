/*
 * Shows the player's diamond count, read at Start and again only when UpdateValue is called, and
 * sets its visibility from ShowOnStart.
 */
using UnityEngine;
using UnityEngine.UI;
using pie.Control;
using TMPro;

public class DiamondUI : MonoBehaviour
{
    public TMP_Text Indicator;
    public Button StoreButton;

    public bool ShowOnStart = true;

    void Start()
    {
        StoreButton.onClick.AddListener(OpenStore);
        UpdateValue();
        gameObject.SetActive(ShowOnStart);
    }

    public void UpdateValue()
    {
        Indicator.text = PlayerDataManager.Currencies.Diamonds.ToString();
    }

    void OpenStore()
    {
    }
}
