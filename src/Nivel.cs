using System;
using UnityEngine;

[System.Serializable]
public class Nivel {
    /// <summary>
    /// Numero de pontos acumulados
    /// </summary>
    public int XPRequest { get; set; }
    /// <summary>
    /// Numero de pontos que serão requisitados para próximo nivel
    /// </summary>
    public int _XPToNextLevel;
    
    /// <summary>
    /// Pontos que os ingredientes ignoram no CreateScreen
    /// </summary>
    public int CookingPointsReward = 1;
}
