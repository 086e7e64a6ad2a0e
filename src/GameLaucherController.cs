using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameLaucherController : MonoBehaviour
{
    [SerializeField] 
    private const string androidGameId = "YOUR_ANDROID_GAME_ID";
    [SerializeField] 
    private const string iosGameId = "YOUR_IOS_GAME_ID";

    public Color[] possibleColors;

    void Awake()
    {
        GetComponent<Camera>().backgroundColor = possibleColors[Random.Range(0, possibleColors.Length)];
    }
    
    void Start() {
        string id = null;
		
#if UNITY_ANDROID
        id = androidGameId;
#elif UNITY_IOS
        id = iosGameId;
#endif
		
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize(id);
        }
        
        if (PlayerPrefs.HasKey("PlayedCampaingLastTime") && PlayerPrefs.GetInt("PlayedCampaingLastTime") == 1)
        {
			GameController.Instance.CountStartStoryMode();
	        SceneManager.LoadScene("MainMenu");
        }
        else
        {
	        SceneManager.LoadScene("StartMenu");
        }
    }
    
}
