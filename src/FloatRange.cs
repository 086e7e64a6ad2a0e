using System;
using UnityEngine;

/// <summary>
/// Float range, set as asset data.
/// </summary>
[Serializable]
public class FloatRange
{
    public float Min;
    public float Max;

    /// <summary>
    /// The value held between Min and Max.
    /// </summary>
    public float Clamp(float value)
    {
        return Mathf.Clamp(value, Min, Max);
    }
}
