using System;

/// <summary>
/// Integer range with both ends included, set as asset data.
/// </summary>
[Serializable]
public class IntRange
{
    public int Min;
    public int Max;

    /// <summary>
    /// Integer middle of the range.
    /// </summary>
    public int Average
    {
        get { return (Min + Max) / 2; }
    }

    /// <summary>
    /// A random value from Min to Max, both included.
    /// </summary>
    public int GetRandomValue()
    {
        return UnityEngine.Random.Range(Min, Max + 1);
    }

    /// <summary>
    /// True when the value lies from Min to Max, both included.
    /// </summary>
    public bool IsInside(int value)
    {
        return value >= Min && value <= Max;
    }
}
