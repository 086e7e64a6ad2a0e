using System.Collections.Generic;
using Evnenix.Common.Social;
using UnityEngine;

/// <summary>
/// Unlocks the achievements when the player's record reaches their marks, and reports them to the
/// social platform. An unlocked one stays pending in PlayerDataManager until a report succeeds.
/// </summary>
public class AchievementsController
{
    // Achievement ids of the platform.
    public const string PizzasInNightId = "YOUR_ACHIEVEMENT_ID_PIZZAS_IN_NIGHT";
    public const string AllMeatsId = "YOUR_ACHIEVEMENT_ID_ALL_MEATS";
    public const string AllVegetablesId = "YOUR_ACHIEVEMENT_ID_ALL_VEGETABLES";
    public const string AllOthersId = "YOUR_ACHIEVEMENT_ID_ALL_OTHERS";
    public const string AllIngredientsId = "YOUR_ACHIEVEMENT_ID_ALL_INGREDIENTS";
    public const string Pizza8IngredientsId = "YOUR_ACHIEVEMENT_ID_PIZZA_8_INGREDIENTS";
    public const string Pizza10IngredientsId = "YOUR_ACHIEVEMENT_ID_PIZZA_10_INGREDIENTS";
    public const string NoErrorsId = "YOUR_ACHIEVEMENT_ID_NO_ERRORS";
    public const string SequenceRecipesId = "YOUR_ACHIEVEMENT_ID_SEQUENCE_RECIPES";
    public const string RushLevelId = "YOUR_ACHIEVEMENT_ID_RUSH_LEVEL";
    public const string RushPowerUpsId = "YOUR_ACHIEVEMENT_ID_RUSH_POWERUPS";
    public const string RushScoreId = "YOUR_ACHIEVEMENT_ID_RUSH_SCORE";
    public const string BakedPizzasId = "YOUR_ACHIEVEMENT_ID_BAKED_PIZZAS";
    public const string TipsId = "YOUR_ACHIEVEMENT_ID_TIPS";
    public const string CockRoachId = "YOUR_ACHIEVEMENT_ID_COCKROACHES";
    public const string PowerUpUsagesId = "YOUR_ACHIEVEMENT_ID_POWERUP_USAGES";
    public const string NivelId = "YOUR_ACHIEVEMENT_ID_LEVEL";
    public const string MissionId = "YOUR_ACHIEVEMENT_ID_MISSIONS";
    public const string IngredientsId = "YOUR_ACHIEVEMENT_ID_INGREDIENTS";
    public const string ImprovementsId = "YOUR_ACHIEVEMENT_ID_IMPROVEMENTS";
    public const string UnlockPizzaRushId = "YOUR_ACHIEVEMENT_ID_UNLOCK_PIZZA_RUSH";
    public const string WatchedVideosId = "YOUR_ACHIEVEMENT_ID_WATCHED_VIDEOS";

    // Marks: an achievement unlocks when its count reaches its mark.
    public const int PizzasInNightMark = 3;
    public const int SequenceRecipesMark = 10;
    public const int RushLevelMark = 2;
    public const int RushPowerUpsMark = 3;
    public const int RushScoreMark = 1000;
    public const int BakedPizzasMark = 100;
    public const int TipsMark = 10;
    public const int CockRoachMark = 50;
    public const int PowerUpUsagesMark = 10;
    public const int NivelMark = 10;
    public const int MissionMark = 5;
    public const int IngredientsMark = 10;
    public const int ImprovementsMark = 5;
    public const int WatchedVideosMark = 10;

    /// <summary>
    /// Made in GameController.Awake, before GameController.Instance is set, so it reads only
    /// PlayerDataManager. Pending ones are reported again when the user is signed in.
    /// </summary>
    public AchievementsController()
    {
        if (PlayerDataManager.Instance.NotSentAchievements.Count == 0)
            return;
        // The sign-in (started by SocialManager's first use) answers later: pending ones go out
        // once it succeeds.
        SocialManager.Instance.OnAuthenticate += (bool success) => {
            if (success)
                ReportPending();
        };
        ReportPending();
    }

    void ReportPending()
    {
        // A copy, since a successful report takes the id off the pending list.
        foreach (string id in new List<string>(PlayerDataManager.Instance.NotSentAchievements))
            Report(id);
    }

    /// <summary>
    /// Unlocks the achievement and reports it. One already unlocked is not reported again.
    /// </summary>
    public void AddAchievement(string id)
    {
        if (PlayerDataManager.Instance.AddAchievement(id))
            Report(id);
    }

    /// <summary>
    /// Reports only while the user is signed in, as SocialManager does with scores; otherwise the
    /// id stays pending for the next start. SocialManager.Instance also signs the user in on its
    /// first use.
    /// </summary>
    void Report(string id)
    {
        if (!SocialManager.Instance.IsUserAuthenticated())
            return;
        Social.ReportProgress(id, 100, (bool success) => {
            if (success)
                PlayerDataManager.Instance.NotifySentAchievement(id);
        });
    }

    void Check(int count, int mark, string id)
    {
        if (count >= mark)
            AddAchievement(id);
    }

    void Check(bool flag, string id)
    {
        if (flag)
            AddAchievement(id);
    }

    /// <summary>
    /// After a night: the oven's pizzas of the night and its pizza flags.
    /// </summary>
    public void CheckRecipesAchievements(OvenController oven)
    {
        Check(oven.BakedPizzas, PizzasInNightMark, PizzasInNightId);
        Check(oven.HasUsedAllMeats, AllMeatsId);
        Check(oven.HasUsedAllVegetables, AllVegetablesId);
        Check(oven.HasUsedAllOthers, AllOthersId);
        Check(oven.HasUsedAllIngredients, AllIngredientsId);
        Check(oven.HasMade8IngredienstPizza, Pizza8IngredientsId);
        Check(oven.HasMade10IngredienstPizza, Pizza10IngredientsId);
        Check(oven.HasNoErrors, NoErrorsId);
    }

    public void CheckSequenceRecipesAchievements(int sequence)
    {
        Check(sequence, SequenceRecipesMark, SequenceRecipesId);
    }

    public void CheckPizzaRushLevelAchievements(int level)
    {
        Check(level, RushLevelMark, RushLevelId);
    }

    public void CheckPizzaRushPowerUpsAchievements(int powerUps)
    {
        Check(powerUps, RushPowerUpsMark, RushPowerUpsId);
    }

    public void CheckPizzaRushScoreAchievements(int score)
    {
        Check(score, RushScoreMark, RushScoreId);
    }

    public void CheckGamePlayAchievements()
    {
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Check(pdm.BakedPizzas, BakedPizzasMark, BakedPizzasId);
        Check(pdm.Tips, TipsMark, TipsId);
        Check(pdm.CockRoach, CockRoachMark, CockRoachId);
        Check(pdm.PowerUpUsagesTotal, PowerUpUsagesMark, PowerUpUsagesId);
    }

    public void CheckGameProgressAchievements()
    {
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Check(pdm.Nivel, NivelMark, NivelId);
        Check(pdm.missionID, MissionMark, MissionId);
    }

    public void CheckIngredientsAchievements()
    {
        PlayerDataManager pdm = PlayerDataManager.Instance;
        Check(pdm.AvailableIngredients.Count, IngredientsMark, IngredientsId);
        Check(pdm.AvailableImprovements.Count, ImprovementsMark, ImprovementsId);
    }

    /// <summary>
    /// Called when the main menu opens the pizza rush.
    /// </summary>
    public void ChecUnlockPizzaRushAchievements()
    {
        AddAchievement(UnlockPizzaRushId);
    }

    public void CheckWatchedVideosAchievements()
    {
        Check(PlayerDataManager.Instance.WatchedVideos, WatchedVideosMark, WatchedVideosId);
    }
}
