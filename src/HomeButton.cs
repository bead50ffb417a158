using pie.Control;
using pie.liveops;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeButton : MonoBehaviour
{
	public Button ButtonHome;
	// Start is called before the first frame update
	void Start()
	{
		ButtonHome.onClick.AddListener(()=> 
		{
			// The event is tracked before the scene unloads.
			Analytics.TrackStoryEventWithReplay("episode_closed");
			SceneManager.LoadScene("Store");
		});

	}
}
