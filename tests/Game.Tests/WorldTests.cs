// The world's code: water contact.
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	// An actor that counts its entries into water
	class Swimmer : Actor
	{
		public int entered;
		protected override void OnEnterWater(Vector2 waterPosition, Vector2 waterNormal) { entered++; }
	}

	[Fact]
	public void AnActorFallingIntoARiverEntersOnceAndTakesItsDepthAndNormal()
	{
		GameObject camera = new GameObject("MainCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<MainCamera>();
		// the location's sea, not yet laid out, asks its river first
		Ocean ocean = Make<Ocean>("Ocean");
		ocean.enabled = false;
		ocean.gameObject.SetActive(true);
		new GameObject("River").AddComponent<River>().transform.position = new Vector3(-50f, 0f, 0f);

		Swimmer actor = Make<Swimmer>("Swimmer");
		// a heavy actor falls as fast as any other
		actor.gameObject.AddComponent<Rigidbody2D>().mass = 2f;
		actor.transform.position = new Vector3(0f, 1f, 0f);
		actor.basePhysics = new Actor.BasePhysics();
		actor.burnSettings = new Actor.BurnSettings();
		actor.voSettings = new Actor.ActorVOSettings();
		actor.gameObject.SetActive(true);
		EngineLoop.Frame();
		Assert.False(actor.InWater);
		Assert.Equal(-1f, actor.LastWaterDepth, 2);
		EngineLoop.Run(0.3f);
		Assert.InRange(actor.transform.position.y, 0.4f, 0.6f);

		EngineLoop.Run(1f);
		Assert.True(actor.InWater);
		Assert.Equal(1, actor.entered);
		// taken at the last physics step, before that step's move
		Assert.InRange(actor.LastWaterDepth, 1f, -actor.transform.position.y);
		Assert.Equal(Vector2.up, actor.LastWaterNormal);
	}
}
