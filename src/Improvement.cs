using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Improvement
{
    /// <summary>
    /// Unity serializes enums as their int value, so new types go at the end; inserting one would
    /// shift saved values (Awning2 follows None).
    /// </summary>
    public enum TypeOf
    {
        Display,
        Awning,
        Plant,
        Oven,
        Motor,
        None,
        Awning2

    }

    /// <summary>
    /// Achive key that represents the improvement. It's literaly represents the XML Language value.
    /// </summary>
    public string ID;
    /// <summary>
    /// How much price
    /// </summary>
    public int Price;
    /// <summary>
    /// The minimum stage for this improvement to appear on the pizzaria
    /// </summary>
    public int StageRequired;
    /// <summary>
    /// The profit prize, to know what the player must receive after reach the turns target.
    /// </summary>
    [HideInInspector]
    public int FixedProfit = 10;
    /// <summary>
    /// The numeber of plays required to the profit be received.
    /// </summary>
    [HideInInspector]
    public int TurnsToProfit = 1;
    /// <summary>
    /// The improvement picture on the cash menu shop.
    /// </summary>
    public Sprite Icon;
    public GameObject Prefab;
    public TypeOf Type;
    /// <summary>
    /// Indicate to the item that the player bought it. 
    /// If true, do not reactive the item again in the Pizzaria.
    /// </summary>
    public bool IsActive;
    /// <summary>
    /// Indicate the item's availability in the Pizzaria on startup of the level. 
    /// If enable, just reactive the item in the level. 
    /// If disable, keep the item deactived in the level.
    /// By default, all items has Display enable.
    /// All other items added has Display disable.
    /// </summary>
    public bool Display;

    /// <summary>
    /// Turnos atuais da pizzaria
    /// </summary>
    public int CurrentTurn { get; private set; }

    /// <summary>
    /// Lucro atual da pizzaria
    /// </summary>
    public int Profit { get; private set; }

    /// <summary>
    /// Seta o lucro da pizzaria
    /// </summary>
    /// <param name="amount"></param>
    public void SetProfit(int amount, int turn)
    {
        // A pending profit is never overwritten on load; only the turn is always replaced.
        if (Profit == 0)
            Profit = amount;

        CurrentTurn = turn;
    }

    public void CountProfit(int turns)
    {
        int currentTurn;
        int profit;
        PredictProfit(turns, out currentTurn, out profit);

        CurrentTurn = currentTurn;
        Profit = profit;
    }
    /// <summary>
    /// Predicts the user profit in a specific number of turns
    /// </summary>
    /// <param name="turns"></param>
    /// <returns></returns>
    public void PredictProfit(int turns, out int newCurrentTurn, out int newProfit)
    {
        // This only predicts; CountProfit commits the result. Example: with TurnsToProfit 1,
        // CurrentTurn 0 and turns 1, the turn reaches 1, Profit 0 becomes FixedProfit 10, and the
        // turn resets to 0.
        newCurrentTurn = CurrentTurn + turns;
        newProfit = Profit;

        if (newCurrentTurn >= TurnsToProfit)
        {
            // An uncollected profit does not stack; it stays at its current value.
            if (newProfit == 0)
                newProfit += FixedProfit;

            // Turns beyond the threshold are dropped, not carried into the next cycle.
            newCurrentTurn = 0;
        }

    }

    public void GetProfit()
    {
        // This only clears the pending profit; the amount is not returned.
        Profit = 0;
    }

    public bool CanPlayerBuyIt(int money, int stage)
    {
        // Owned items are never buyable, and the stage must be at least StageRequired.
        return !IsActive && (money >= Price) && (!(stage < StageRequired));
    }
}
