/*
 * Keeps the running money and XP totals for a level and tweens the on-screen counters to them.
 * Start zeroes the totals, hides the bonus label and shows either the money and XP counters or, in
 * pizza rush, only the points counter, which then displays the XP total. RegisterScore adds to
 * both totals, clamps money at zero and, for a positive extra profit, flies a bonus label toward
 * the money counter.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LevelPerformanceController : MonoBehaviour
{
    public PizzaController Pizza;
    public Counter TextScoreMoney;
    public Color MoneyColor;
    public Color NegativeMoneyColor;
    public Text MoneyBonus;
    private Vector2 MoneyBonusStartPosition;

    public Counter TextScoreXP;
    public int ScoreMoney {get; private set;}
    public int ScoreXP {get; private set;}

    public Counter TextScorePoints;
    private Vector3 initialMoneyBonusScale = new Vector3(0.3f, 0.3f, 1f);
    private Tween moneyBonusMove;

    private void Start()
    {
        ScoreMoney = 0;
        ScoreXP = 0;
        MoneyBonusStartPosition = MoneyBonus.transform.localPosition;
        HideBonusMoney();

        if (GamePlayController.Instance.isPizzaRush)
        {
            TextScoreMoney.gameObject.SetActive(false);
            TextScoreXP.gameObject.SetActive(false);
        }
        else
        {
            TextScorePoints.gameObject.SetActive(false);
        }
    }

    public void RegisterScore(
        int money,
        int xp,
        int moneyExtraProfit = 0)
    {
        ScoreMoney += money;
        ScoreXP += xp;

        // Clamping comes after adding, so a penalty larger than the balance leaves 0: 30 plus -50
        // gives 0, not -20.
        if (ScoreMoney < 0)
            ScoreMoney = 0;

        if (moneyExtraProfit > 0)
        {
            ShowBonus(moneyExtraProfit);
        }
        // The money counter is tweened even in pizza rush, where Start hid it.
        TextScoreMoney.TweenTo(ScoreMoney, 0.5f).SetDelay(0.1f);

        if (GamePlayController.Instance.isPizzaRush)
            TextScorePoints.TweenTo(ScoreXP, 0.5f).SetDelay(0.1f);

        else
            TextScoreXP.TweenTo(ScoreXP, 0.5f).SetDelay(0.1f);
    }

    private void ShowBonus(int money)
    {
        MoneyBonus.text = money.ToString();
        MoneyBonus.GetComponent<CanvasGroup>().alpha = 0;
        MoneyBonus.transform.localPosition = MoneyBonusStartPosition;
        MoneyBonus.transform.localScale = initialMoneyBonusScale;
        MoneyBonus.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
        MoneyBonus.transform.DOScale(Vector3.one, 0.3f);
        // A killed move does not run its OnComplete, so an earlier bonus cannot hide the one that
        // just restarted.
        if (moneyBonusMove != null)
            moneyBonusMove.Kill();
        moneyBonusMove = MoneyBonus.transform.DOLocalMove(new Vector3(-500, 320), 0.8f).SetEase(Ease.OutQuad).OnComplete(HideBonusMoney);

    }

    private void HideBonusMoney()
    {
        MoneyBonus.GetComponent<CanvasGroup>().DOFade(0, 0.1f).OnComplete(() =>
            {
                MoneyBonus.transform.localPosition = MoneyBonusStartPosition;
                MoneyBonus.GetComponent<CanvasGroup>().alpha = 0;
                MoneyBonus.transform.localScale = initialMoneyBonusScale;
            });
    }
}
