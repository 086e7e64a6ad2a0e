using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// Classe de configuração da Missão
/// </summary>
[Serializable]
public class Mission
{
    /// <summary>
    /// Proibido alterar o ID em produção, pois a missão é salva no SQLite assim que ela é iniciada, e quando concluída, todos as missões
    /// com um ID diferente, são apagadas. O ID nada mais é, que o ID de recipe do Localization.xml
    /// </summary>
    public string ID;
    /// <summary>
    /// Objetivos que deverão ser cumpridos na Missão, eles serão somados com o ID acima.
    /// </summary>
	public List<Objective> Objectives;
	public List<Level> RequiredLevels;						// predefined levels to load at mission opens
    public List<Level> RandomizedLevels;
    public GameObject PizzariaExpansion;                    // small portion of pizzaria appearing, between both mission by mission
    public int Money;
    public int TimeToUnlock;

    public string Cutscene;

    /// <summary>
    /// Tempo em segundos restantes para liberar o slot de missão
    /// </summary>
    public float RemainTimeToUnlock { get; private set; }

    /// <summary>
    /// Carrega os objetivos que estão ativos e serão exibidos na Missão
    /// </summary>
    /// <param name="CompletedObjectives"></param>
    /// <returns></returns>
    public List<Objective> LoadObjectives (List<string> CompletedObjectives)
    {
        // Returns a new list; Objectives itself is left unchanged.
        List<Objective> objectives = new List<Objective>();

        foreach( Objective o in Objectives)
        {
            // Matching uses Objective.ToString ("Type : Amount : CustomIDRequest"). Editing any of
            // those three on an objective makes a completed one show as pending again.
            if (!CompletedObjectives.Contains(o.ToString())) // tipo de objectivo + valor solicitado na missão + id customizado
                objectives.Add(o);
        }

        return objectives;
    }
}
