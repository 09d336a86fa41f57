/*
 * Tutorial piece that animates a skier doing a trick. On showing it finds the child named
 * snowboard under boardNode. StartTrick sets the trick_right animator flag, and OnUpdate clears it
 * after 0.5 seconds of real time while forcing the board's scale to 1 every update. Hiding
 * deactivates the GameObject.
 */
using UnityEngine;
public class GUIPiece_Yodo1TutorialTrick :GUIPiece {
	public GameObject skier;
	public GameObject boardNode;
	private float TimeLast=0f;

	private float TimeBeginAction=0f;

	protected override void Awake ()
	{
		base.Awake ();
	}
	protected override void OnEnable ()
	{
		skier.GetComponentInChildren<Animator>().SetBool("snowboard", true);

	}
	protected override void OnShowing()
	{	
		for (int i=0;i<boardNode.transform.childCount;i++) {
			if(boardNode.transform.GetChild(i).name == "snowboard"){
				Board = boardNode.transform.GetChild(i).transform;	
				break;
			}
		}
	}
	public void StartTrick(){

		TimeBeginAction=Time.realtimeSinceStartup;
		skier.GetComponentInChildren<Animator>().SetBool("trick_right", true);
	}
	private Transform Board;
	protected override void OnUpdate ()
	{	
		// E.g. StartTrick at 10.0 s clears the flag on the first update after 10.5 s; it stays
		// cleared on later updates.
		if(Time.realtimeSinceStartup > TimeBeginAction+0.5f){
			skier.GetComponentInChildren<Animator>().SetBool("trick_right", false);
		}
		Board.localScale = new Vector3(1, 1, 1);
	}
	protected override void OnHiding(){
		gameObject.SetActive(false);
	}
		
}
