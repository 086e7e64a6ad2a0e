using UnityEngine;

/// <summary>
/// Opens the game's alerts, popups and notifications. Each call instantiates a fresh window from
/// its prefab in Resources/Alerts under the current canvas and hands it the arguments; the windows
/// destroy themselves when they close. It works on a bare GameObject, as
/// InterfaceControllerManager.initSceneConfig adds it.
/// </summary>
public class AlertController : MonoBehaviour {

    const string path = "Alerts/";

    #region Public Methods ###################################################
    public void initNotification (string msg, GameObject target = null, string callBack = null) {
        CreateWindow("notificationAlert").GetComponent<notificationAlert>().initAlert(msg, target, callBack);
    }

    /// <summary>
    /// A completed mission carries its ID in MSG and opens the mission window; any other type shows
    /// its MSG. With queue, the next queued notification is requested when the window closes.
    /// </summary>
    public void initNotification (Notification notification, bool queue) {
        GameObject target = queue ? gameObject : null;
        string callBack = queue ? "RequestNextNotification" : null;

        if (notification.type == Notification.TypeOf.missionCompleted)
            CreateWindow("windowMission").GetComponent<windowMission>().initAlert(notification.MSG, target, callBack);
        else
            initNotification(notification.MSG, target, callBack);
    }

    public void initAlertWindow (string msg, string buttonLabel, GameObject target = null, string callBack = null) {
        CreateWindow("windowAlert").GetComponent<windowAlert>().initAlert(msg, buttonLabel, target, callBack);
    }

    public void initAlertWindowGuest (string msg, string yes, string no, GameObject target, string callBack) {
        CreateWindow("windowAlertGuest").GetComponent<windowAlertGuest>().initAlert(msg, yes, no, target, callBack);
    }

    public void initImprovementPopUp (Improvement improvement, GameObject target, string callBack) {
        CreateWindow("popupImprovement").GetComponent<popupImprovement>().initAlert(improvement, target, callBack);
    }

    public void initIngredientPopUp (Ingredient ingredient, GameObject target, string callBack) {
        CreateWindow("popupIngredient").GetComponent<popupIngredient>().initAlert(ingredient, target, callBack);
    }

    public void initRecipePopUp (Recipe recipe) {
        CreateWindow("popupRecipe").GetComponent<popupRecipe>().initAlert(recipe);
    }

    public void initPowerupPopUp (PowerUp powerUp, int amount, PowerUpNode node) {
        CreateWindow("popupPowerUp").GetComponent<popupPowerUp>().initAlert(powerUp, amount, node);
    }

    public void initPowerupGift (PowerUp powerUp, GameObject target, string callBack) {
        CreateWindow("popupGift").GetComponent<popupGift>().initAlert(powerUp, target, callBack);
    }

    public void initNoMoneyAlert (string msg) {
        initAlertWindow(msg, LanguageManager.Get("GUEST_CONFIRMATION"));
    }

    /// <summary>
    /// Returns the popup's object, so the caller can put more under it (the gameplay help screen).
    /// </summary>
    public GameObject initOptionPopup (GameObject target = null, string callBack = null) {
        GameObject popup = CreateWindow("popupOptions");
        popup.GetComponent<popupOptions>().initAlert(target, callBack);
        return popup;
    }

    /// <summary>
    /// Shown at the end of a mission's cutscene: the next mission is on its way; closing it goes to
    /// the main menu.
    /// </summary>
    public void initLevelAlert () {
        initAlertWindow(LanguageManager.Get("ALERT_NEXTMISSION"), LanguageManager.Get("MENU_OK"), gameObject, "LoadMainMenu");
    }

    public void initAlertPromo (windowPromo.WindowPromoType type, GameObject target, string callBack) {
        CreateWindow("windowPromo").GetComponent<windowPromo>().initAlert(type, target, callBack);
    }
    #endregion

    #region Private Methods ##################################################
    GameObject CreateWindow (string windowName) {
        GameObject window = Instantiate(Resources.Load(path + windowName)) as GameObject;
        window.transform.SetParent(InterfaceControllerManager.Instance.currentCanvas.transform, false);
        return window;
    }

    /// <summary>
    /// A window that starts a scene load (the mission's cutscene) ends the queue here; the rest
    /// stays queued for the next scene that asks for it.
    /// </summary>
    void RequestNextNotification () {
        if (!InterfaceControllerManager.Instance.isLoading)
            NotificationController.Instance.RequestAllQueueNotification();
    }

    void LoadMainMenu () {
        InterfaceControllerManager.Instance.loadScene(InterfaceControllerManager.scene_MainMenu, false);
    }
    #endregion
}
