/*
 * Holds the economy and version values fetched through Unity Remote Settings. They stay 0 or false
 * until a successful server update arrives. Only that update triggers the version string and the
 * story data initialization.
 */
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

namespace pie.Control
{
public class RemoteSettingsProvider : MonoBehaviour
{
	public int ManifestVersion { get; private set; }
	public int StartingDiamonds { get; private set; }
	public int StartingKeys { get; private set; }
	public int PremiumPrice { get; private set; }
	public int EpisodePrice { get; private set; }
	public int MaxKeys { get; private set; }
	public int KeysPerTime { get; private set; }
	public int SecondsPerKey { get; private set; }
	public int DiamondsPerEpisode { get; private set; }
	public bool IsFirstEpisodePerSeasonFree { get; private set; }


	void Awake()
	{
		// Subscribing in Awake ensures the handler is attached before the Completed event fires.
		RemoteSettings.Completed += RemoteSettingsCompletedHandler;
	}

	void RemoteSettingsCompletedHandler(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
	{
		// A -1 response is ignored without logging and leaves the values unchanged.
		if (serverResponse == -1)
		{
			return;
		}

		// A non-200 response, or a 200 without data from the server, is logged as an error. Story
		// data is then not initialized.
		if (serverResponse != 200)
		{
			Debug.LogError($"Could not connect to remote settings! Error code: {serverResponse}");
		}
		else if (!wasUpdatedFromServer)
		{
			Debug.LogError("No remote configuration received!");
		}
		else
		{
			InitializeSettings();
		}
	}

	void InitializeSettings()
	{
		ManifestVersion = RemoteSettings.GetInt("manifestVersion");
		StartingDiamonds = RemoteSettings.GetInt("startingDiamonds");
		StartingKeys = RemoteSettings.GetInt("startingKeys");
		PremiumPrice = RemoteSettings.GetInt("premiumPrice");
		EpisodePrice = RemoteSettings.GetInt("episodePrice");
		MaxKeys = RemoteSettings.GetInt("maxKeys");
		KeysPerTime = RemoteSettings.GetInt("keysPerTime");
		SecondsPerKey = RemoteSettings.GetInt("secondsPerKey");
		DiamondsPerEpisode = RemoteSettings.GetInt("diamondsPerEpisode");
		IsFirstEpisodePerSeasonFree = RemoteSettings.GetBool("isFirstEpisodePerSeasonFree");
		
		Debug.Log("Remote settings connected!");
		Debug.Log("MANIFEST: " + ManifestVersion);

		// These calls run only after every value above has been read, so the version string and
		// the stories see the fetched settings.
		Game.Flow.SetVersionString();
		Game.Stories.Initialize();
	}
}

}
