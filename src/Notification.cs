using UnityEngine;
using System;

[System.Serializable]
public class Notification
{
    /// <summary>
    /// Unity stores enums as ints, so new types belong at the end. Reordering or inserting changes
    /// the meaning of values already set in assets.
    /// </summary>
    public enum TypeOf
    {
        stageUp,
        nivelUp,
        unlockNewRecipe,
        unlockIngredient,
        unlockImprovement,
        unlockPowerup,

        newMission,
        missionCompleted,
        objectiveCompleted,

        buyOnStore,
        videoReward,
        alert
    }

    /// <summary>
    /// Identificador da notificação [Refer->NotificationDropDown]
    /// </summary>
    public string ID;
    /// <summary>
    /// String pura que será enviada, é preenchida na hora do load
    /// </summary>
    public string MSG;
    /// <summary>
    /// Tipo da notificação para modo tablet, Refer-> NotificationBar
    /// </summary>
    public TypeOf type;
    /// <summary>
    /// Sprite da notificação para modo tablet, Refer-> NotificationBar
    /// </summary>
    public Sprite sprite;
}
