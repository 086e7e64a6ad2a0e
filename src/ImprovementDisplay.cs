/*
 * Shows either a profit button or a progress spinner for one improvement, and drives the spinner
 * with a countdown ticked once a second by InvokeRepeating. SetController must run before
 * UpdateImprovement, since the total time and every state check read the controller's improvement.
 * Collecting profit goes through the controller, after which the view is refreshed and the game
 * saved.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ImprovementDisplay : MonoBehaviour
{
    public GameObject ProfitBtn;



    public GameObject SpinProfit; 
    public Image SpinProfitProgres;



 	private GameObject animateBag;
    private float RemainTime; // tempo que falta pra pagar o lucro - tempo serializado, usado pra controlar o tempo de quando o jogo fechar
    private int TotalTime;    // tempo total pra pagar o lucro
    private bool isTimerRunning;

    private DateTime TimePause;

    private ImprovementController controller;

    void Awake()
    {
        if(ProfitBtn != null)
        {
            ProfitBtn.SetActive(false);
        }
        else
        {
            Debug.LogWarning("ImprovementDisplay profit button is null");
        }
    }

    public void SetController(ImprovementController controller)
    {
        this.controller = controller;
        // The countdown length covers all turns, so 60 seconds per turn and 3 turns give 180.
        this.TotalTime = GameController.Instance.Configuration.TimeToFixedProfit * controller.improvement.TurnsToProfit;
    }

    public void UpdateImprovement(bool isToShowCoin)
    {
        // There are three states. A ready profit shows the button and stops the countdown, no
        // profit yet shows the spinner and starts it, and hiding the coin clears both.
        if(isToShowCoin)
        {
            ///tem lucro
            if (controller.improvement.Profit > 0)
            {
                if(ProfitBtn != null)
                {
                    ProfitBtn.SetActive(true);
                }

                if(SpinProfit != null)
                {
                    SpinProfit.SetActive(false); //desativa o reloginho
                }

                StopTimer();
            }
            else // não tem lucro
            {
                if(ProfitBtn != null)
                {
                    ProfitBtn.SetActive(false);
                }

                if(SpinProfit != null)
                {
                    SpinProfit.SetActive(true);
                }
                GetRemainTime(controller.improvement);
            }
        }
        else
        {
            if(ProfitBtn != null)
            {
                ProfitBtn.SetActive(false);
            }
            if(SpinProfit != null)
            {
                SpinProfit.SetActive(false);
            }
        }
    }

    public void GetProfit()
    {    
        controller.GetProfit();
        controller.main.AnimateMoneyBag(controller.improvement.FixedProfit, ProfitBtn.transform.position);
        // Re-evaluating after collecting picks the button or spinner from the improvement's profit
        // as it stands after the collection.
        UpdateImprovement(true);
        GameController.Instance.Save();
    }
  
    private void StopTimer()
    {
        if (isTimerRunning)
        {
            CancelInvoke("UpdateTimer");
            isTimerRunning = false;
            // A stopped timer leaves the spinner full.
            SpinProfitProgres.fillAmount = 1;
        }
    }
    private void GetRemainTime(Improvement improvement)
    {
        // The guard keeps a second call from stacking another InvokeRepeating on the running one.
        if (!isTimerRunning)
        {
            RemainTime = PlayerDataManager.Instance.Timer.GetRemainTimeToProfit();

            int turnsNotProfitedYet = (improvement.TurnsToProfit - improvement.CurrentTurn);

            // se tiver mais de um turno faltando aumenta o tempo restante
            if (turnsNotProfitedYet > 1)
            {
                // Whole turns beyond the current one are added. With 30 seconds left on the shared
                // timer, 60 per turn and 2 turns to go, RemainTime becomes 90.
                RemainTime += GameController.Instance.Configuration.TimeToFixedProfit * (turnsNotProfitedYet - 1);
            }

            isTimerRunning = true;
            InvokeRepeating("UpdateTimer", 0, 1);
        }
    }

    private void UpdateTimer()
    {
        if (isTimerRunning)
        {
            RemainTime--;
            if (RemainTime <= 0)
            {
                StopTimer();
            }
            else
            {
                // RemainTime is a float, so the division is fractional: 180 total with 90 left
                // fills the spinner halfway.
                SpinProfitProgres.fillAmount = (this.TotalTime - RemainTime) / this.TotalTime;
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pause and resume are only tracked while a countdown runs.
        if (!isTimerRunning)
        {
            return;
        }

        if (pause)
        {
            TimePause = DateTime.Now;
        }
        else
        {
            // resume
            DateTime TimeResume = DateTime.Now;
            // The paused time is taken off RemainTime, so the countdown goes on from the time
            // actually left.
            int secondsLeft = (int)RemainTime - (int)(TimeResume - TimePause).TotalSeconds;
            RemainTime = secondsLeft;

            if (secondsLeft <= 0)
            {
                StopTimer();
            }
        }
    }
}
