using System;
using UnityEngine;

/// <summary>
/// Circular region.
/// </summary>
[Serializable]
public class CircularRegion
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CircularRegion"/> class.
    /// </summary>
    /// <param name="position">Position.</param>
    /// <param name="radius">Radius.</param>
    public CircularRegion (Vector3 position, float radius)
    {
        // Position and radius are fixed at construction; the setters are private, so a moved or
        // resized region needs a new instance.
        this.position = position;
        this.radius = radius;
    }

    /// <summary>
    /// Gets the position.
    /// </summary>
    /// <value>The position.</value>
    public Vector3 position {
        get;
        private set;
    }

    /// <summary>
    /// Gets the radius.
    /// </summary>
    /// <value>The radius.</value>
    public float radius {
        get;
        private set;
    }
}
