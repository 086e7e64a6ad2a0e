/*
 * Shows a mission briefing for a mission found by ID in the configured missions. When the mission
 * is found, the window fades and scales in, a staggered list of objective displays appears with
 * each marked done or not, and a money label fades in, rises and fades out. An unknown ID destroys
 * the window at once. Every close path goes through AnimationOut, after which DestroyAlert loads
 * the mission cutscene if the player state says one is playing, calls the caller's method with no
 * argument and destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class windowMission : MonoBehaviour {

    public string currentCallBack;
    public GameObject currentTarget;
	public GameObject window;
    Mission mission;
    public GameObject price;
    public GameObject prefabObjectives;

    Image _image;
	
	#region LifeCycle ########################################################
	void Awake () {
		gameObject.SetActive(false);
		_image = GetComponent<Image>();
	}
	#endregion

	#region Public Methods ###################################################
	public void initAlert (string ID, GameObject target = null, string callBack = null) {
        currentTarget = target;
        currentCallBack = callBack;
        // Null when no configured mission has this ID.
        mission = GetMissionByID(ID);
        if (mission != null)
        {
            gameObject.SetActive(true);
            GetComponent<AudioSource>().Play();
            AnimationIn();
            loadObjectives();
            price.GetComponent<Text>().text = mission.Money.ToString();
            window.transform.DOScale(Vector3.zero, 0.5F).From().SetEase(Ease.OutBack);
            // After 0.5 s the price fades in over 0.5 s, holds for 0.5 s, then fades out over 0.2
            // s, ending at 1.7 s. It also moves to local y 300 between 0.5 s and 1.3 s.
            var AnimationPriceOut = DOTween.Sequence();
            AnimationPriceOut.AppendInterval(0.5F);
            AnimationPriceOut.Append(price.GetComponent<CanvasGroup>().DOFade(0, 0.5F).From());
            AnimationPriceOut.AppendInterval(0.5F);
            AnimationPriceOut.Append(price.GetComponent<CanvasGroup>().DOFade(0, 0.2F));
            price.GetComponent<CanvasGroup>().transform.DOLocalMoveY(300, 0.8F).SetDelay(0.5F);
        }else{
            DestroyAlert();
        }
    }

    void loadObjectives()
    {
        // After a 1 s wait, the objectives appear one after another, each fading in over 0.2 s. An
        // objective counts as done when its ToString is in the player's completed list.
        var AnimationObjs = DOTween.Sequence();
        AnimationObjs.AppendInterval(1F);
        List<string> completedObjectives = PlayerDataManager.Instance.CompletedObjectives;

        foreach (Objective item in mission.Objectives)
        {
            GameObject instance = Instantiate(prefabObjectives);
            instance.transform.SetParent(window.transform,false);
            AnimationObjs.Append(instance.GetComponent<CanvasGroup>().DOFade(0, 0.2F).From());
            instance.GetComponent<ObjetiveDisplay>().loadObjective(item,completedObjectives.Contains(item.ToString()), true);
        }
    }

    public void confirmForm() {
		AnimationOut();
	}

    /// <summary>
    /// Closes the window whatever the answer is.
    /// </summary>
    public void callBackAlert(bool b)
    {
        AnimationOut();
    }

    public void rejectForm() {
		AnimationOut();
	}
	#endregion

	#region Private Methods ##################################################
    /// <summary>
    /// A linear search in which the first mission with a matching ID wins.
    /// </summary>
    Mission GetMissionByID(string ID)
    {
        foreach (Mission item in GameController.Instance.Configuration.Missions)
        {
            if(item.ID == ID){
                return item;
            }
        }
        return null;
    }

	void DestroyAlert () {
        // The cutscene scene is loaded before the caller's callback runs.
        if (PlayerDataManager.Instance.StateOfMission == PlayerDataManager.MissionState.PlayingCutscene)
            InterfaceControllerManager.Instance.loadScene(PlayerDataManager.Instance.Mission.Cutscene);

        if (currentTarget)
            currentTarget.SendMessage (currentCallBack);

        Destroy(gameObject);
	}

	void AnimationIn () {
        _image.DOFade(0F, 0.3F).From();
    }

	void AnimationOut () {
        window.transform.DOScale(Vector3.zero, 0.3F);
        _image.DOFade(0F, 0.5F).OnComplete(DestroyAlert);
	}
	#endregion
}
