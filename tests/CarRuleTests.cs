/*
 * Checks the car rules in the first race: input ramping, nitro, damage and repair, tip-over and
 * fall resets, and AI throttle, braking and recovery from being stuck. Cars come from the race
 * data's player list, with the player at index 0. Place sets position, yaw and velocity and clears
 * any spin, so the next physics frame starts from a known state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CarRuleTests {
	static MCar Car(int i) {
		return Globals._raceData.players[i];
	}

	static void Place(MCar car, Vector3 position, float yaw, Vector3 velocity) {
		car.transform.position = position;
		car.transform.eulerAngles = new Vector3(0, yaw, 0);
		car.rigidbody.velocity = velocity;
		car.rigidbody.angularVelocity = Vector3.zero;
	}

	[Fact]
	public void InputsRampAndBrakingRampsTenTimesFaster() {
		Game g = new Game();
		g.StartRace();
		MCar car = Car(0);
		// Opponents are disabled so that only the player's input moves the car.
		foreach (MCar ai in Globals._raceData.players.Skip(1)) ai.gameObject.SetActive(false);
		// While held, steering moves 0.05 per frame, so six frames give -0.3. After release it
		// returns at the same rate: three frames give -0.15, and ten more frames reach 0.
		g.Run("frames 6 LeftArrow");
		Assert.Equal(-0.3f, car.steeringInput, 3);
		g.Run("frames 3");
		Assert.Equal(-0.15f, car.steeringInput, 3);
		g.Run("frames 10");
		Assert.Equal(0, car.steeringInput);
		g.Run("frames 6 UpArrow");
		Assert.Equal(0.3f, car.motorInput, 3);
		// Braking against positive motor input moves 0.5 per frame, ten times the normal ramp, so
		// 0.3 - 0.5 = -0.2. After release it eases back 0.05 per frame, from -0.2 to -0.05 in
		// three frames.
		g.Run("frames 1 DownArrow");
		Assert.Equal(-0.2f, car.motorInput, 3);
		g.Run("frames 3");
		Assert.Equal(-0.05f, car.motorInput, 3);
		g.Run("frames 3");
		Assert.Equal(0, car.motorInput);
		// Holding brake from rest reverses the car and switches on the reverse light.
		g.Run("frames 90 DownArrow");
		Assert.True(car.forwardSpeed < -1);
		Assert.True(Game.Get<Light>("PlayerCar/Lights/LightsCar5/ReverseLightL").intensity > 0);
	}

	[Fact]
	public void NitroDrainsToZeroThenTheEmptySoundPlays() {
		Game g = new Game();
		g.StartRace();
		MCar car = Car(0);
		// Half a unit of nitro is used up within six frames, leaving the flames scaled to zero.
		// The next press only plays the empty sound, and a refill of 150 is capped at 100.
		car.addNitro(0.5f);
		g.Run("frames 6 LeftControl");
		Assert.Equal(0, car.nitro);
		Assert.Equal(0, car.nitroUsing);
		Assert.Equal(Vector3.zero.ToString(), car.transform.FindChild("NitroFlameR").localScale.ToString());
		g.Run("frames 1 LeftControl");
		Assert.Contains(GameObject.Find("PlayerCar/CarSounds").GetComponents<AudioSource>(), s => s.Sounding().Contains("nitroStop (one shot) vol 1.00"));
		car.addNitro(150);
		Assert.Equal(100, car.nitro);
	}

	[Fact]
	public void DamageGrowsWithTheSquaredImpactAndRepairUndoesItsShare() {
		Game g = new Game();
		g.StartRace();
		MCar car = Car(0);
		GameObject wall = new GameObject("TestWall");
		wall.transform.position = new Vector3(0, 20, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(2, 4, 20);
		Mesh mesh = car.transform.FindChild("CarGraphics").GetComponent<MeshFilter>().mesh;
		Vector3[] original = mesh.vertices;
		// The car hits the wall at 10 units/s. Expected damage is 30²/7100×25 ≈ 3.17, checked to
		// one decimal place, and the dented mesh has some vertex alpha below 1.
		Place(car, new Vector3(-2.5f, 20, 0), 0, new Vector3(10, 0, 0));
		g.Run("frames 5");
		Assert.Equal(30f * 30 / 7100 * 25, car.damage, 1);
		Vector3[] dented = mesh.vertices;
		Assert.True(mesh.colors.Min(c => c.a) < 1);
		// Repair takes damage from 50 to 30 and moves each dented vertex 40% of the way back
		// toward its original position.
		car._damage = 50;
		Place(car, GameObject.Find("Track/Repair").transform.position, 90, Vector3.zero);
		g.Run("frames 2");
		Assert.Equal(30, car.damage);
		int moved = Enumerable.Range(0, 8).First(i => !dented[i].Equals(original[i]));
		Assert.Equal(Vector3.Lerp(dented[moved], original[moved], 0.4f).ToString(), mesh.vertices[moved].ToString());
	}

	[Fact]
	public void TippedCarsAreResetAfterTwoAndAHalfSecondsAndFallingResetsAtOnce() {
		Game g = new Game();
		g.StartRace();
		MCar car = Car(0);
		car.transform.position = new Vector3(0, 1, 80);
		car.transform.eulerAngles = new Vector3(0, 90, 90);
		// A car on its side is left alone for 140 frames and is righted within 40 more. A dead car
		// is not righted, but dropping below the ground resets it within two frames.
		g.Run("frames 140");
		Assert.Equal(90, car.transform.eulerAngles.z, 0);
		g.Run("frames 40");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(car.transform.eulerAngles.z, 0)) < 5);
		car.dead = true;
		car.transform.position = new Vector3(0, 1, 80);
		car.transform.eulerAngles = new Vector3(0, 90, 90);
		g.Run("frames 200");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(car.transform.eulerAngles.z, 0)) > 45);
		car.transform.position = new Vector3(-30, -1, -50);
		g.Run("frames 2");
		Assert.True(car.transform.position.y > 0);
	}

	[Fact]
	public void AiSlowsForSharpTurnsAndBrakesForObstaclesAndResetsWhenStuck() {
		Game g = new Game();
		g.StartRace();
		MCar fast = Car(1), straight = Car(2), blocked = Car(3), stuck = Car(4);
		// Advancing the waypoint targets sets up three cases. The fast car facing a sharp turn
		// eases below half throttle, the straight car keeps full throttle, and the blocked car
		// brakes fully with d1 and d2 both above zero.
		fast.pData.nextWaypoint();
		Place(fast, new Vector3(75, 0.4f, -50), 90, new Vector3(40, 0, 0));
		straight.pData.nextWaypoint();
		straight.pData.nextWaypoint();
		Place(straight, new Vector3(100, 0.4f, -25), 0, new Vector3(0, 0, 30));
		Place(blocked, new Vector3(-60, 0.4f, -37), 0, new Vector3(0, 0, 15));
		g.Run("frames 1");
		Assert.True(fast.motorInput < 0.5f);
		Assert.Equal(1, straight.motorInput);
		Assert.Equal(-1, blocked.motorInput);
		Assert.True(blocked.d1 > 0 && blocked.d2 > 0);
		// A kinematic car that cannot move is expected to be reset to within 1 of z = -50 inside
		// 200 frames.
		Place(stuck, new Vector3(40, 0.4f, -32), 0, Vector3.zero);
		stuck.rigidbody.isKinematic = true;
		g.Until(() => Mathf.Abs(stuck.transform.position.z + 50) < 1, 200);
	}
}
