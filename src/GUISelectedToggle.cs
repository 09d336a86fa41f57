/*
 * Shows one of two objects depending on the OnSelect message, starting unselected from Awake.
 */
using UnityEngine;

public class GUISelectedToggle : MonoBehaviour
{
    public GameObject defaultObject;
    public GameObject selectedObject;
    
    private void OnSelect(bool isSelected)
    {
        defaultObject.SetActive(!isSelected);
        selectedObject.SetActive(isSelected);
    }

    void Awake()
    {
        OnSelect(false);
    }
}
