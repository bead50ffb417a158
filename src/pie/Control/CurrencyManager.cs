/*
 * Spends diamonds and keys and shows a message dialog when the balance is too low. Initialize must
 * run before the scenes it serves load. It subscribes to sceneLoaded, and that handler looks up
 * the canvas and the currency displays by name again in every scene. Until a scene loads after
 * Initialize, those references are null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using pie.Data.Player;

namespace pie.Control
{
public class CurrencyManager : MonoBehaviour
{
	public MessageDialogUI MessageDialog;

	private DiamondUI diamondContainer;
	private KeyUI keyContainer;
	private GameObject canvas;
	private PlayerCurrencyData currencies;

	public void Initialize()
	{
		Debug.Log("Initializing CurrencyManager");
		SceneManager.sceneLoaded += OnSceneLoaded;
		currencies = PlayerDataManager.Currencies;
	}
	
	/// <summary>
	/// Charges the remotely set premium price. On success the diamond display is refreshed. On
	/// failure a dialog is created under the current canvas and false is returned.
	/// </summary>
	public bool TryUnlockPremium()
	{
		bool success = currencies.TryConsumeDiamonds(Game.Remote.PremiumPrice);

		if (success) {
			diamondContainer.UpdateValue();
		} else {
			MessageDialog.Init("NoDiamondsTitle", "NoDiamondsDescription", null);
			Instantiate(MessageDialog, canvas.transform);
		}

		return success;
	}

	/// <summary>
	/// Charges the remotely set episode price in keys and saves at once on success. DataManager
	/// calls this before starting a paid episode or a restart.
	/// </summary>
	public bool TryUnlockEpisode()
	{
		bool success = currencies.TryConsumeKeys(Game.Remote.EpisodePrice);

		if (!success) {
			MessageDialog.Init("NoKeyTitle", "NoKeyDescription", null);
			Instantiate(MessageDialog, canvas.transform);
		} else {
			PlayerDataManager.SaveData();
		}

		return success;
	}

	public void ShowDiamonds()
	{
		diamondContainer.gameObject.SetActive(true);
	}

	public void HideDiamonds()
	{
		diamondContainer.gameObject.SetActive(false);
	}

	public void ShowKeys()
	{
		keyContainer.gameObject.SetActive(true);
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		canvas = GameObject.Find("Canvas");
		// The null-conditional lookup leaves the field null when the named object is missing from
		// the scene.
		diamondContainer = GameObject.Find("DiamondContainer")?.GetComponent<DiamondUI>();
		keyContainer = GameObject.Find("KeyContainer")?.GetComponent<KeyUI>();
	}
}

}
