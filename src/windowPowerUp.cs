using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pre-night window of the main menu: the owned power-ups are listed as nodes, selecting one puts a
/// unit into the first free slot, and start loads the night with the slotted power-ups. The flag
/// InterfaceControllerManager.isWindowPowerUpActive stays set while it is open, so the menu reopens
/// it when the player comes back from a night.
/// </summary>
public class windowPowerUp : MonoBehaviour {

    public GameObject window;
    public GameObject container;
    public GameObject prefabNode;
    public DropItem[] slots;
    public LogoAnimation logo;

    public GameObject details;
    public Text detailsTitle;
    public Text detailsAbout;
    public Image detailsIcon;

    Image _image;

    #region LifeCycle ########################################################
    void Awake () {
        _image = GetComponent<Image>();
    }
    #endregion

    #region Public Methods ###################################################
    public void AnimationIn () {
        InterfaceControllerManager.Instance.isWindowPowerUpActive = true;
        gameObject.SetActive(true);

        // Nodes from an earlier opening are replaced; emptying a slot returns its unit to the old
        // node, which is discarded.
        foreach (Transform child in container.transform)
            Destroy(child.gameObject);
        foreach (DropItem slot in slots)
            slot.Start();

        // AvailablePowerUps is otherwise filled only when a new player is reset, so it is refreshed
        // from the owned ids: bought or won kinds appear and spent-out kinds drop.
        PlayerDataManager pdm = PlayerDataManager.Instance;
        pdm.loadPowerUps(GameController.Instance.Configuration);
        foreach (PowerUp powerUp in pdm.AvailablePowerUps)
        {
            int count = 0;
            foreach (string id in pdm.AvailablePowerUpsIds)
            {
                if (id == powerUp.ID)
                    count++;
            }
            GameObject node = Instantiate(prefabNode);
            node.GetComponent<PowerUpNodeSelect>().buildNode(powerUp, count, this, container);
            // The third night (level index 2) teaches the clear-queue power-up: it takes the first slot.
            if (pdm.levelID == 2 && powerUp.PowerType == PowerUp.PowerTypeCategory.ClearQueue)
                StartCoroutine(selectTutorialPowerUp(node.GetComponent<PowerUpNodeSelect>()));
        }

        _image.DOFade(0F, 0.3F).From();
        window.transform.DOScale(Vector3.zero, 0.5F).From().SetEase(Ease.OutBack);
    }

    public DropItem getAvaiableSlot () {
        foreach (DropItem slot in slots)
        {
            if (slot._powerup == null)
                return slot;
        }
        return null;
    }

    public void showDetails (PowerUp powerUp) {
        details.SetActive(true);
        detailsTitle.text = LanguageManager.Get("POWERUP_" + powerUp.ID);
        detailsAbout.text = powerUp.GetAbout();
        detailsIcon.sprite = powerUp.Icon;
    }

    public void hideDetails () {
        details.SetActive(false);
    }

    /// <summary>
    /// Start button: the night loads with the power-ups in the slots; the window stays open behind
    /// the transition.
    /// </summary>
    public void confirmForm () {
        List<PowerUp> powerUps = new List<PowerUp>();
        foreach (DropItem slot in slots)
        {
            if (slot._powerup != null)
                powerUps.Add(slot._powerup);
        }
        InterfaceControllerManager.Instance.loadlevel(InterfaceControllerManager.scene_GamePlay, logo, powerUps);
    }

    /// <summary>
    /// Close button.
    /// </summary>
    public void rejectForm () {
        AnimationOut();
    }
    #endregion

    #region Private Methods ##################################################
    void AnimationOut () {
        InterfaceControllerManager.Instance.isWindowPowerUpActive = false;
        window.transform.DOScale(Vector3.zero, 0.3F).OnComplete(Hide);
    }

    IEnumerator selectTutorialPowerUp (PowerUpNodeSelect node) {
        // A frame later, as the slots' Start empties them on the window's first activation.
        yield return null;
        node.Select();
    }

    void Hide () {
        gameObject.SetActive(false);
        window.transform.localScale = Vector3.one;
    }
    #endregion
}
