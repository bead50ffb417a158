/*
 * End-of-episode screen whose buttons continue, restart, or go back to the store scene. Show
 * reveals it, and once the current season is finished it swaps the Continue button and normal
 * description for the Home button and the completed text.
 */
using pie.Control;
using static pie.Control.Game;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EpisodeEndUI : MonoBehaviour
{
	public TMP_Text Description;
	public TMP_Text DescriptionCompleted;
	public Button Continue;
	public Button Restart;
	public Button Home;

	void Start()
	{
		Continue.onClick.AddListener(DataManager.PlayEpisode);
		Restart.onClick.AddListener(DataManager.RestartEpisode);
		Home.onClick.AddListener(() =>
		{
			SceneManager.LoadScene("Store");
		});
	}

	public void Show()
	{
		Currency.ShowKeys();
		
		// Continue button is not available in the last episode.
		if (DataManager.IsCurrentSeasonFinished())
		{
			Continue.gameObject.SetActive(false);
			Home.gameObject.SetActive(true);
			Description.gameObject.SetActive(false);
			DescriptionCompleted.gameObject.SetActive(true);
		}
		// The buttons are set before activation, so the first visible frame already shows the
		// final layout.
		gameObject.SetActive(true);
	}
}
