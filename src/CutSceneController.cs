/*
 * Runs a dialogue cutscene: Awake hands the canvas to GameController.SetUp and Start begins
 * TalkingStage when autoStart is set. PlayLevel advances the mission and shows the level alert,
 * while InitialScene returns to the main menu; OnDestroy stops the mixer's player.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CutSceneController : MonoBehaviour {

    public GameObject Canvas;
    public TalkStageController TalkingStage;

    public bool autoStart = false;

    bool called = false;

    void Awake()
	{
		GameController.SetUp (Canvas);
	}


    // Use this for initialization
    void Start () {
        
        if(autoStart)
        StartTalking();
    }
    
    private void OnDestroy()
    {
        GameController.Instance.Mixer.StopPlayer();
    }


    public void StartTalking()
    {
        TalkingStage.Init(this);
    }

    private void UpdateMissionState()
    {
        PlayerDataManager.Instance.StateOfMission = PlayerDataManager.MissionState.WaitingForTimer;
        PlayerDataManager.Instance.GetNextMission(GameController.Instance.Configuration);
        InterfaceControllerManager.Instance.stageUp = true;
    }

    
    public void PlayLevel()
    {
       
        // Guard so the mission is advanced only once even if this is called again.
        if(called)
            return;
            
        called = true;

        UpdateMissionState();
        
        InterfaceControllerManager.Instance.alertController.initLevelAlert();
    }

    public void InitialScene()
    {
        InterfaceControllerManager.Instance.loadScene("MainMenu", false); // false, because we don't want the loading screen to start the audio
    }
}
