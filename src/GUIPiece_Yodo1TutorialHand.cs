/*
 * Tutorial hand piece whose OnShowing override does nothing, not even call the base.
 */
using UnityEngine;
public class GUIPiece_Yodo1TutorialHand :GUIPiece {

	protected override void Awake ()
	{
		base.Awake ();
	}
	protected override void OnShowing()
	{
	}
}
