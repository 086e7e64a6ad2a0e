/*
 * Fills one shop entry for an improvement with its localized title, price, stage and lock state,
 * and picks which of the Bin and Use buttons show. Activate swaps an owned improvement in or out
 * and refreshes the list, or asks to buy one whose stage is reached. Both purchase paths call back
 * callBackAlert by name, which unlocks the improvement, posts a notification and refreshes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

 	public class ImprovementNode : MonoBehaviour {
    	
    	public Text title;
    	public Text price;
    	public Text level;
    	public GameObject bestBuyIcon;
    	public Image background;
    	public Image icon;
    	public GameObject levelLock;
    	public GameObject Bin;
    	public GameObject Use;
    	public ImprovementsController main;

    	public Improvement id { get; set; }

    	public void buildNode (Improvement reference,ImprovementsController controller) {
    		bestBuyIcon.SetActive(false);
    		id = reference;
    		title.text = LanguageManager.Get("IMPROVEMENT_" + id.ID);
    		this.main=controller;
    		price.text = LanguageManager.Format("{0:N0}",id.Price);

    		if (id.Type == Improvement.TypeOf.Oven) {
    			level.gameObject.SetActive(false);
    		} else {
                // Stages are shown one-based, so a StageRequired of 2 reads as stage 3.
                level.text=LanguageManager.Get("GAME_STAGE", id.StageRequired + 1);
    		}

    		// The entry is locked while the required stage is above the player's mission, and
    		// Activate uses the same bound for its buy prompt.
    		if (id.StageRequired > PlayerDataManager.Instance.missionID) {
    			levelLock.SetActive(true);
    			background.color = Color.gray;
    			icon.color = Color.gray;
    		} else {
    			levelLock.SetActive(false);
    		}

    		icon.sprite = id.Icon;

    		// An owned entry with Display set shows Bin, an owned one without it shows Use, and an
    		// unowned one hides both and keeps the price visible.
    		if (id.IsActive) {
    			price.gameObject.SetActive(false);
    			if (!this.id.Display)
    			{
                    Bin.SetActive(false);
    			} else 
    			{
                    Use.SetActive(false);
    			}
    		} 
    		else 
    		{
  			    Bin.SetActive(false);
  			    Use.SetActive(false);
    		}
    	}
    //Botoes Bin e Use
    		public void Activate() {
    			if (id.IsActive) {
    				if (!this.id.Display)
    				{
    				    GameController.Instance.SetImprovement(id);
    				    main.refreshNodes();
    				}
    				else 
    				{  
    					GameController.Instance.UnSetImprovement(id);
						main.refreshNodes();
    					
    				}   				
				} else {
					if (PlayerDataManager.Instance.missionID >= id.StageRequired) {
						InterfaceControllerManager.Instance.alertController.initAlertWindowGuest (LanguageManager.Get ("GUEST_BILLINGCONFIRM"), LanguageManager.Get ("GUEST_BUY"), LanguageManager.Get ("GUEST_CANCEL"),gameObject,"callBackAlert");

					} else {
						InterfaceControllerManager.Instance.alertController.initAlertWindow (string.Format (LanguageManager.Get ("NOTIFICATION_STAGEREQUEST"), this.id.StageRequired), LanguageManager.Get ("GUEST_CONFIRMATION"), null, null);
					}
				}
    		}

    		public void DoClick(){
    		    InterfaceControllerManager.Instance.alertController.initImprovementPopUp(this.id,gameObject,"callBackAlert");
    		}

    		public void callBackAlert(bool isBuying){
    			if (isBuying) {
    				// Nothing happens on cancel or when the unlock fails. Only a successful unlock
    				// notifies and refreshes the list.
    				if (GameController.Instance.unlockImprovement(this.id)) {
						NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKIMPROVEMENT_"+id.ID, LanguageManager.Get("POPUP_UNLOCKIMPROOVEMENTS", LanguageManager.Get("IMPROVEMENT_" + id.ID)), Notification.TypeOf.unlockImprovement, true);
    					main.refreshNodes ();
    				} 
    			}
    		}

    		public void SetAsBestBuy() {
    			bestBuyIcon.SetActive(true);
    		}
 }
