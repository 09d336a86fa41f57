using UnityEngine;

/// <summary>
/// An abstract/reference instance of a model. E.g. NormalBoard, IceBoard, Llama etc.
/// </summary>
public class Model : ScriptableObject
{
    /// <summary>
    /// The mesh used to render the model for in-game.
    /// </summary>
    public ModelMesh mesh;
}
