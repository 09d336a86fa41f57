using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/**
 * Manages serialisation concerns for the entire codebase.
 * 
 * This class is responsible for keeping track of things like nicknamed references to exist objects.
 * 
 * It is a global Singleton
 */
public class SerialisationManager : Singleton<SerialisationManager>
{
    /// <summary>
    /// Serialised so the list is kept with the scene or prefab holding the manager.
    /// </summary>
    [SerializeField]
    List<Object> m_references = new List<Object>();

    #region API

    public List<Object> References
    {
        get { return m_references; }
    }

    /// <summary>
    /// Each object is stored once. The returned name is the only key used to find it again, so with
    /// two objects of the same name, GetReference returns the earlier one.
    /// </summary>
    public string AddReference(Object obj)
    {
        if (!m_references.Contains(obj))
        {
            m_references.Add(obj);
        }
        return obj.name;
    }

    public Object GetReference(string refname)
    {
        // Returns null when no stored object has that name.
        return m_references.Find(c => c.name == refname);
    }

    #endregion
}

[Serializable]
public class SerialisationReference
{
    public Component component;
}
