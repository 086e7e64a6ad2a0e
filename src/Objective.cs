/*
 * Describes one mission goal as a type, a target amount and an optional custom ID, and turns it
 * into data for the UI. ToString builds the key that Mission.LoadObjectives matches against its
 * completed list. GetLayoutMultiplier picks a size factor of 1 or 2. GetLabelText dispatches by
 * type to helpers that fetch localized text through LanguageManager, filling in live progress read
 * from PlayerDataManager.Instance and, for ingredient use, from
 * GameController.Instance.Configuration.
 */
using UnityEngine;
using System;

[Serializable]
public class Objective
{
    public enum TypeOfObjective
    {
        /// <summary>
        /// A quantidade de nivel
        /// </summary>
        NivelRequest,
        /// <summary>
        /// A quantidade de melhoras ou nome de uma específica
        /// </summary>
        ImprovementRequest,
        /// <summary>
        /// Quantidade de ingredientes na mochila ou nome de um específico
        /// </summary>
        IngredientsRequest,
        /// <summary>
        /// Pedido de dinheiro da fase
        /// </summary>
        MoneyRequest,
        /// <summary>
        /// Labelled with how often the ingredient named by CustomIDRequest was used in the stage.
        /// </summary>
        UseIngredientsRequest,
        /// <summary>
        /// Abre a lojinha no create screen
        /// </summary>
        NewOvenRequest,
        /// <summary>
        /// Total de uso de powerups.
        /// </summary>
        PowerUpRequest,
        /// <summary>
        /// Total de baratas pré requisitadas
        /// </summary>
        CockRoachKill
    }
    /// <summary>
    /// Tipo de objetivo
    /// </summary>
    public TypeOfObjective Type;
    /// <summary>
    /// Quantidade requisitada para Concluir objetivos que não sejam de nome, como Melhoria, ou Total de ingredientes na mochila.
    /// </summary>
    public int Amount;
    /// <summary>
    /// Names a specific improvement, ingredient or power-up; labels append it to a localization
    /// prefix such as IMPROVEMENT_ or POWERUP_.
    /// </summary>
    public string CustomIDRequest;

    /// <summary>
    /// This string is the completion key compared in Mission.LoadObjectives, so changing its format
    /// changes which objectives count as completed; for example, MoneyRequest with Amount 500 and
    /// no custom ID gives "MoneyRequest : 500 : ", and a null CustomIDRequest concatenates as
    /// empty.
    /// </summary>
    public override string ToString()
    {
        return Type.ToString() + " : " + Amount + " : " + CustomIDRequest;
    }

    /// <summary>
    /// Returns 2 or 1 by type and completion; types without their own case, such as NewOvenRequest,
    /// get 1.
    /// </summary>
    public int GetLayoutMultiplier(bool completed)
    {
        switch (Type)
        {
            case TypeOfObjective.MoneyRequest:
                return 2;

            case TypeOfObjective.IngredientsRequest:
                // Only a count goal with no named ingredient that is still pending gets 2.
                if (string.IsNullOrEmpty(this.CustomIDRequest) && !completed) return 2;
                else return 1;

            case TypeOfObjective.ImprovementRequest:
                return 2;

            case TypeOfObjective.PowerUpRequest:
                // A null CustomIDRequest is not equal to string.Empty, so it counts as named. With
                // no ID and Amount 1 the result is 1; with no ID and Amount 3 it is 2 while
                // pending and 1 once completed.
                if (this.CustomIDRequest != string.Empty || (this.Amount != 1 && !completed))
                    return 2;
                else
                    return 1;
            case TypeOfObjective.UseIngredientsRequest:
                return 2;

            case TypeOfObjective.CockRoachKill:
                if (completed)
                    return 1;
                return 2;

            case TypeOfObjective.NivelRequest:
                return 1;

            default: return 1;
        }
    }

    /// <summary>
    /// Every enum value has a case, so the empty default remains only for values outside the enum;
    /// the UseIngredientsRequest helper can still return null.
    /// </summary>
    public string GetLabelText(bool completed)
    {
        string label = string.Empty;
        switch (Type)
        {
            case TypeOfObjective.MoneyRequest:
                // The pending text gets the target and the remainder: Amount 500 with MoneyMission
                // 200 passes 500 and 300.
                label = completed ? LanguageManager.Get("MISSION_REQUESTMONEY_COMPLETED", Amount)
                    : LanguageManager.Get("MISSION_REQUESTMONEY", Amount, Amount - PlayerDataManager.Instance.MoneyMission);
                break;
            case TypeOfObjective.ImprovementRequest:
                label = GetLabelImprovementRequest(completed);
                break;
            case TypeOfObjective.IngredientsRequest:
                label = GetLabelIngredientsRequest(completed);
                break;
            case TypeOfObjective.NivelRequest:
                // This template is fetched first and then formatted, while the other cases pass
                // their arguments to LanguageManager.Get; it has no completed variant.
                label = string.Format(LanguageManager.Get("MISSION_REQUESTNIVEL"), this.Amount);
                break;
            case TypeOfObjective.NewOvenRequest:
                label = LanguageManager.Get("MISSION_REQUESTNEWOVEN");
                break;
            case TypeOfObjective.UseIngredientsRequest:
                label = GetLabelUseIngredientsRequest(completed);
                break;
            case TypeOfObjective.PowerUpRequest:
                label = GetLabelPowerUpRequest(completed);
                break;
            case TypeOfObjective.CockRoachKill:
                label = GetLabelCockRoachKill(completed);
                break;
        }
        return label;
    }

    /// <summary>
    /// An Amount above zero means a count of improvements; zero or less means the one named by
    /// CustomIDRequest, whose label ignores completion.
    /// </summary>
    private string GetLabelImprovementRequest(bool completed)
    {
        string label;
        if (this.Amount > 0)
        {
            if (!completed)
            {
                // The remainder is clamped at zero: Amount 3 with 1 available improvement passes
                // 2, and with 5 available it passes 0.
                label = LanguageManager.Get("MISSION_REQUESTIMPROVEMENTSAMOUNT", Amount, ((this.Amount - PlayerDataManager.Instance.AvailableImprovements.Count) < 0) ? 0 : (this.Amount - PlayerDataManager.Instance.AvailableImprovements.Count));
            }
            else
            {
                label = LanguageManager.Get("MISSION_REQUESTIMPROVEMENTSAMOUNT_COMPLETED", Amount);
            }
        }
        else
        {
            label = LanguageManager.Get("MISSION_REQUESTIMPROVEMENTUNLOCK", LanguageManager.Get("IMPROVEMENT_" + this.CustomIDRequest)); // localize
        }

        return label;
    }

    /// <summary>
    /// Branches first on whether a power-up is named, then on Amount 1, whose text has no completed
    /// or progress form.
    /// </summary>
    private string GetLabelPowerUpRequest(bool completed)
    {
        if (this.CustomIDRequest != string.Empty)
        {
            if (this.Amount == 1)
            {
                return LanguageManager.Get("MISSION_REQUESTSPECIFICPOWERUP", LanguageManager.Get("POWERUP_" + this.CustomIDRequest));
            }
            else
            {
                if (completed)
                {
                    return LanguageManager.Get("MISSION_REQUESTSPECIFICPOWERUPS_COMPLETED", Amount, LanguageManager.Get("POWERUP_" + this.CustomIDRequest));
                }
				var allPowerUps = PlayerDataManager.Instance.PowerUpUsages;
                // Uses of the named power-up come from PowerUpUsages, or 0 if absent; Amount 3
                // with 1 use passes 2 as the remainder.
                return LanguageManager.Get("MISSION_REQUESTSPECIFICPOWERUPS", Amount, LanguageManager.Get("POWERUP_" + this.CustomIDRequest), (this.Amount - (allPowerUps.ContainsKey(this.CustomIDRequest) ? allPowerUps[this.CustomIDRequest] : 0)));
            }
        }
        else
        {
            if (this.Amount == 1)
            {
                return LanguageManager.Get("MISSION_REQUESTPOWERUP");
            }
            else
            {
                if (completed)
                {
                    return LanguageManager.Get("MISSION_REQUESTPOWERUPS_COMPLETED", Amount);
                }
                else
                {
                    // Without a name, progress is the stage-wide power-up usage total, clamped at
                    // zero.
                    return LanguageManager.Get("MISSION_REQUESTPOWERUPS", Amount, ((this.Amount - PlayerDataManager.Instance.StagePowerUpUsage) < 0) ? 0 : (this.Amount - PlayerDataManager.Instance.StagePowerUpUsage));
                }
            }
        }
    }
	/// <summary>
	/// A positive Amount asks for a count of available ingredients; otherwise the named ingredient
	/// is shown, whatever completed is.
	/// </summary>
	private string GetLabelIngredientsRequest(bool completed)
	{
		string label;
		if (this.Amount > 0)
		{
			if (completed)
			{
				label = LanguageManager.Get("MISSION_REQUESTINGREDIENTSAMOUNT_COMPLETED", Amount);
				
			}
			else
			{
				// Passes the current count of available ingredients rather than a remainder.
				label = LanguageManager.Get("MISSION_REQUESTINGREDIENTSAMOUNT", Amount, PlayerDataManager.Instance.AvailableIngredients.Count);
			}
		}
		else
		{
			label = LanguageManager.Get("MISSION_REQUESTINGREDIENTUNLOCK", LanguageManager.Get("INGREDIENT_" + this.CustomIDRequest));
		}
		
		return label;
	}

	private string GetLabelUseIngredientsRequest(bool completed)
	{
		// Returns null when CustomIDRequest names no known ingredient, and GetLabelText passes
		// that on unchanged.
		Ingredient ingr = GameController.Instance.Configuration.Pizzas.FindIngredient(this.CustomIDRequest);
		PlayerDataManager pl = PlayerDataManager.Instance;
		// The usage count defaults to 0 when the ingredient has no entry for the stage.
		int used = pl.IngredientStageUsage.ContainsKey(this.CustomIDRequest) ? pl.IngredientStageUsage[this.CustomIDRequest] : 0;

	    if (ingr != null)
	    {
	        if (completed)
	            return LanguageManager.Get("MISSION_REQUESTINGREDIENTAMOUNT_COMPLETED", Amount, LanguageManager.Get("INGREDIENT_" + ingr.Name));
	        return LanguageManager.Get("MISSION_REQUESTINGREDIENTAMOUNT", Amount, LanguageManager.Get("INGREDIENT_" + ingr.Name), used);
	    }
	    else
		    return null;
	}

    /// <summary>
    /// The pending text shows the target next to the mission's cockroach count from
    /// PlayerDataManager.
    /// </summary>
    private string GetLabelCockRoachKill(bool completed)
    {
        if (completed)
            return LanguageManager.Get("MISSION_COCKROACHKILL_COMPLETED", Amount);
        else
            return LanguageManager.Get("MISSION_COCKROACHKILL", Amount, PlayerDataManager.Instance.CockRoachInMission);
    }
}
