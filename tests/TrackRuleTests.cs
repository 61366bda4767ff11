/*
 * Checks the race setup that Game.StartRace leaves in the global RaceData: waypoint headings and
 * turns, track length, lap and waypoint progress, and race positions. Each test builds a new Game,
 * starts a race, optionally with input scripts, advances frames with Run, then reads the results
 * back through Race.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackRuleTests {
	/// <summary>
	/// Reads the global on every access, so it always shows the race set up by the latest
	/// StartRace.
	/// </summary>
	static RaceData Race {
		get { return Globals._raceData; }
	}

	[Fact]
	public void WaypointsFaceBackAlongTheTrackAndCornersTurnNinetyDegrees() {
		Game g = new Game();
		g.StartRace();
		Assert.Equal(270, Race.waypoints[0].eulerAngles.y, 2);
		Assert.Equal(225, Race.waypoints[1].eulerAngles.y, 2);
		Assert.Equal(315, Race.waypoints[7].eulerAngles.y, 2);
		Assert.Equal(new float[] { 0, 90, 0, 90, 0, 90, 0, 90 }, Race.waypoints.Select(w => (float)System.Math.Round(w.GetComponent<Waypoint>().nextDir)));
		Assert.Equal(600 * 70f / 63f, Race.trackLength, 2);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Race.positions);
	}

	[Fact]
	public void AReversedTrackKeepsTheStartAndRunsTheOtherWay() {
		Game g = new Game();
		// Per the assertions below, two one-frame RightArrow scripts give a reversed track: WP0
		// stays first and the rest run backwards.
		g.StartRace("frames 1 RightArrow", "frames 1 RightArrow");
		Assert.Equal(new[] { "WP0", "WP7", "WP6", "WP5", "WP4", "WP3", "WP2", "WP1" }, Race.waypoints.Select(w => w.gameObject.name));
		Assert.Equal(90, Race.waypoints[0].eulerAngles.y, 2);
		Assert.Equal(new float[] { 0, -90, 0, -90, 0, -90, 0, -90 }, Race.waypoints.Select(w => (float)System.Math.Round(w.GetComponent<Waypoint>().nextDir)));
		g.Run("frames 120 UpArrow");
		// Holding UpArrow for 120 frames must carry player 0 past x = -5, the opposite direction.
		Assert.True(Race.players[0].transform.position.x < -5);
	}

	[Fact]
	public void OnlyTheCurrentWaypointCountsAndLapsStartAtTheLine() {
		Game g = new Game();
		g.StartRace();
		MCar car = Race.players[0];
		Assert.Equal("--:--:--", MathExt.formatTime(car.pData.lapTime));
		// Standing on waypoint 6 must not count, because only the current waypoint does.
		car.transform.position = Race.waypoints[6].position;
		g.Run("frames 2");
		Assert.Equal(Race.waypoints[0], car.pData.CurrentWaypoint);
		// Touching waypoint 0 starts lap 1 with a near-zero lap time and no best lap yet.
		car.transform.position = Race.waypoints[0].position + new Vector3(0, 0.4f, 0);
		g.Run("frames 2");
		Assert.Equal(Race.waypoints[1], car.pData.CurrentWaypoint);
		Assert.Equal(Race.waypoints[2], car.pData.NextWaypoint);
		Assert.Equal(1, car.pData.lap);
		Assert.InRange(car.pData.lapTime, 0, 0.05f);
		Assert.Equal(-1, car.pData.bestLap);
		Assert.Equal(90, car.pData.nextDIR, 1);
		car.transform.position = new Vector3(101, 0.4f, -40);
		g.Run("frames 2");
		Assert.Equal(Race.waypoints[2], car.pData.CurrentWaypoint);
		Assert.Equal(1, Race.positions[0]);
	}

	[Fact]
	public void PositionsFollowTheDistanceCovered() {
		Game g = new Game();
		g.StartRace();
		// Two skipped waypoints put player 3 ahead; positions[i] is player i's place, so player 0
		// becomes "2nd".
		Race.players[3].pData.nextWaypoint();
		Race.players[3].pData.nextWaypoint();
		g.Run("frames 2");
		Assert.Equal(new[] { 2, 3, 4, 1, 5 }, Race.positions);
		Assert.Equal("2", Game.Text("_InGameGUI/Camera/Anchor/InGame/Place/lblPos"));
		Assert.Equal("nd", Game.Text("_InGameGUI/Camera/Anchor/InGame/Place/lblPosSuf"));
		// A dead car drops to last place.
		Race.players[3].dead = true;
		g.Run("frames 2");
		Assert.Equal(new[] { 1, 2, 3, 5, 4 }, Race.positions);
	}
}
