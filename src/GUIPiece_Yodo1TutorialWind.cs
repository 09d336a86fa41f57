/*
 * Tutorial piece showing wind effects around a skier. Its two particle components are cached in
 * Awake and stepped by hand each update with unscaled delta time, so they keep moving when the
 * game's time scale is zero. Like the trick tutorial, it finds the snowboard child on show, resets
 * its scale each update and deactivates itself on hide.
 */
using UnityEngine;
public class GUIPiece_Yodo1TutorialWind :GUIPiece{
	public GameObject boardNode;
	public GameObject skier;
	public  GameObject circleParticle;
	public GameObject ellipParticle;
	private ParticleSystem particleSystem;
	private EllipsoidParticleEmitter ellipsoidParticle;
	protected override void Awake ()
	{
		base.Awake ();
		particleSystem = circleParticle.GetComponent<ParticleSystem> ();
		ellipsoidParticle =  ellipParticle.GetComponent<EllipsoidParticleEmitter>();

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

	private Transform Board;
	protected override void OnUpdate ()
	{	
		particleSystem.Simulate (Time.unscaledDeltaTime, true, false);
		ellipsoidParticle.Simulate(Time.unscaledDeltaTime);
		Board.localScale = new Vector3(1, 1, 1);
	}
		protected override void OnHiding(){
		gameObject.SetActive(false);
	}
}
