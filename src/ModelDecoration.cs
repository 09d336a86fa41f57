using UnityEngine;

/// <summary>
/// A decoration that will be recognised by ModelManager
/// </summary>
public abstract class ModelDecoration : MonoBehaviour
{
    /// <summary>
    /// Each decoration reports its category.
    /// </summary>
    public abstract ModelDecorationCategory Category { get; }
}
