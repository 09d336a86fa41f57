/*
 * Holds a model renderer and a button for other code to set and read.
 */
using UnityEngine;

public class GUIWorldHubStartingMount : MonoBehaviour
{
	public ModelRenderer modelRenderer;
	public GUIButton button;
}
