/*
 * Holds the race setup (waypoints, cars, laps, race type) and publishes itself and the counts to
 * Globals in Awake. Awake optionally reverses the loop, measures it and sizes positions. It then
 * orients each waypoint between its neighbours and stores each one's turn angle, and assigns AI
 * cars colours and decals that differ from the player's. Each frame it either runs the time-trial
 * countdown or ranks cars by PlayerData.destination into positions, which PlayerData and
 * checkElimination read when a lap is counted.
 */
using System;
using UnityEngine;

public class RaceData : MonoBehaviour {
    public int numberOfLaps = 3;
    public float raceTime = 120;
    public RaceType raceType;

    public Transform[] waypoints;
    public MCar[] players;
    /// <summary>
    /// positions[i] is the 1-based rank of players[i].
    /// </summary>
    public int[] positions;

    protected float realDeltaT;
    protected float lastDeltaT;

    public float trackLength = 0;

    public enum RaceType
    {
        Race,
        TimeTrial,
        Elimination
    }

    public bool reversed=false;

    //------------

    void Awake()
    {
        Globals._raceData = this;

        // Reversal must come before the rotation and turn-angle pass, which works from the final
        // waypoint order.
        if (reversed) { MakeTrackReverse(); }

        calculateTrackLength();

        if (raceType == RaceType.Elimination)
        {
            // One lap per car beyond the first, e.g. 4 cars race 3 laps.
            numberOfLaps = players.Length - 1;
        }
        positions = new int[players.Length];
        Globals.numberOfPlayers = players.Length;
        Globals.numberOfLaps = this.numberOfLaps;

        realDeltaT = 0;
        lastDeltaT = Time.realtimeSinceStartup;

        updateWaypointRotations();

        //colors check
        int[] takenColors = new int[4]; takenColors[0] = takenColors[1] = takenColors[2] = takenColors[3] = -1;
        int[] takenDecals = new int[4]; takenDecals[0] = takenDecals[1] = takenDecals[2] = takenDecals[3] = -1;

        // players[0] takes the player's choices; Globals.chosenModel indexes playerDecals.
        players[0].SetColor(Globals.playerColors[Globals.chosenColor], Globals.playerDecals[Globals.chosenModel], Globals.chosenModel);
        Debug.Log("RaceData.cs: isPlayer = " + players[0].is_player);

        for (int i = 1; i < players.Length; i++)
        {
            bool repeat = true;
            int chosenColor = 0;
            // Redraws until the colour matches neither a taken slot nor the player's colour. The
            // slot for this car is overwritten after every draw, so a rejected value is also
            // excluded from the next draw.
            while (repeat)
            {
                chosenColor = Mathf.FloorToInt(UnityEngine.Random.value * Globals.playerColors.Length);
                repeat = false;
                for (int j = 0; j < 4; j++)
                {
                    if (chosenColor == takenColors[j] || chosenColor == Globals.chosenColor)
                    {
                        repeat = true;
                    }
                }
                takenColors[i - 1] = chosenColor;
            }

            repeat = true;
            int chosenDecal = 0;
            // Same redraw scheme for decals, avoiding taken decals and the player's model index.
            while (repeat)
            {
                chosenDecal = Mathf.FloorToInt(UnityEngine.Random.value * Globals.playerDecals.Length);
                repeat = false;
                for (int j = 0; j < 4; j++)
                {
                    if (chosenDecal == takenDecals[j] || chosenDecal == Globals.chosenModel)
                    {
                        repeat = true;
                    }
                }
                takenDecals[i - 1] = chosenDecal;
            }


            players[i].SetColor(Globals.playerColors[chosenColor],
                Globals.playerDecals[chosenDecal],
                chosenDecal);
        }
    }
    public void Update()
    {
        // Time trial counts down instead of ranking cars.
        if (raceType == RaceType.TimeTrial)
        {
            if (Globals.raceIsOn == true && raceTime > 0 && !Globals.playerFinished)
            {
                raceTime -= Time.deltaTime;
                // When time runs out, the race stops and players[0] is marked dead.
                if (raceTime <= 0)
                {
                    raceTime = 0;
                    Globals.raceIsOn = false;
                    players[0].dead = true;
                    Globals.displayBadNewsMessage("Too slow,", "Time is up!", true);
                }
            }
        }
        else
        {
            updatePlayerPositions();
        }
    }

    //------------
    public void OnDrawGizmos()
    {
        // Editor gizmo: red lines joining consecutive waypoints, including last back to first.
        for (int i = 0; i < waypoints.Length; i++)
        {
            int nextIndex = i + 1;
            if (nextIndex >= waypoints.Length)
            {
                nextIndex = 0;
            }

            Gizmos.color = Color.red;
            Gizmos.DrawLine(waypoints[i].position, waypoints[nextIndex].position);
        }
    }

    //------------

    private void updateWaypointRotations()
    {
        for (int i = 0; i < waypoints.Length; i++)
        {
            Transform curTrWP = waypoints[i];
            Transform prevTrWP;
            if (i > 0)
            {
                prevTrWP = waypoints[i - 1];
            }
            else
            {
                prevTrWP = waypoints[waypoints.Length - 1];
            }

            Transform nextTrWP;
            if (i < waypoints.Length - 1)
            {
                nextTrWP = waypoints[i + 1];
            }
            else
            {
                nextTrWP = waypoints[0];
            }

            // angA is the heading from the current waypoint back to the previous one, and angB
            // from the next waypoint back to the current one.
            float angA = MathExt.Atan2Deg(prevTrWP.position.x - curTrWP.position.x, prevTrWP.position.z - curTrWP.position.z);
            float angB = MathExt.Atan2Deg(curTrWP.position.x - nextTrWP.position.x, curTrWP.position.z - nextTrWP.position.z);
            // If they differ by more than 180, the smaller gets 360 added so the mean bisects the
            // turn, e.g. 170 and -170 become 170 and 190, giving 180 rather than 0.
            if (Mathf.Abs(angA - angB) > 180)
            {
                if (angA < angB)
                {
                    angA += 360;
                }
                else
                {
                    angB += 360;
                }
            }
            float minAng = (angA + angB) / 2;
            // Each waypoint faces midway between its incoming and outgoing segments.
            waypoints[i].eulerAngles = new Vector3(0, minAng, 0);
        }
        for (int i = 0; i < waypoints.Length; i++)
        {
            Transform curTrWP = waypoints[i];
            Transform prevTrWP;
            if (i > 0)
            {
                prevTrWP = waypoints[i - 1];
            }
            else
            {
                prevTrWP = waypoints[waypoints.Length - 1];
            }

            Transform nextTrWP;
            if (i < waypoints.Length - 1)
            {
                nextTrWP = waypoints[i + 1];
            }
            else
            {
                nextTrWP = waypoints[0];
            }
            float angA = MathExt.Atan2Deg(prevTrWP.position.x - curTrWP.position.x, prevTrWP.position.z - curTrWP.position.z);
            float angB = MathExt.Atan2Deg(curTrWP.position.x - nextTrWP.position.x, curTrWP.position.z - nextTrWP.position.z);
            // Signed turn angle wrapped into [-180, 180], e.g. 170 - (-170) = 340 becomes -20.
            float angC = angA - angB;
            if (angC < -180)
            {
                angC += 360;
            }
            if (angC > 180)
            {
                angC -= 360;
            }
            waypoints[i].GetComponent<Waypoint>().setNextDir(angC);
        }
    }

    private void updatePlayerPositions()
    {
        // Rank starts at 1 and rises for each car ahead. A living car is ahead of a dead one; with
        // equal dead state, a larger destination is ahead. Exact ties go to the lower array index,
        // so dead cars rank after every living car.
        for (int i = 0; i < players.Length; i++)
        {
            int pos = 1;
            for (int j = 0; j < players.Length; j++)
            {
                if ((players[i].dead && !players[j].dead) || (players[i].dead == players[j].dead && players[i].GetComponent<PlayerData>().destination < players[j].GetComponent<PlayerData>().destination))
                {
                    pos++;
                }
                else if (j < i && players[i].dead == players[j].dead && players[i].GetComponent<PlayerData>().destination == players[j].GetComponent<PlayerData>().destination)
                {
                    pos++;
                }
            }
            positions[i] = pos;
        }
    }

    private void calculateTrackLength()
    {
        trackLength = 0f;
        for (int i = 0; i < waypoints.Length; i++)
        {
            if (i == waypoints.Length - 1)
                trackLength += Vector3.Distance(waypoints[i].position, waypoints[0].position);
            else
                trackLength += Vector3.Distance(waypoints[i].position, waypoints[i + 1].position);
        }

        trackLength = trackLength * (70f / 63f);
    }

    public void checkElimination()
    {
        if (raceType == RaceType.Elimination)
        {
            int last = -1;
            int prev = -1;
            bool allAreReady = true;
            // Ranks are compared with Globals.numberOfPlayers, which drops on each elimination, so
            // "last" is the last living car.
            for (int i = 0; i < positions.Length; i++)
            {
                if (positions[i] == Globals.numberOfPlayers)
                {
                    last = i;
                }
                if (positions[i] == Globals.numberOfPlayers - 1)
                {
                    prev = i;
                }
                // No elimination until every car has completed at least one lap.
                if (players[i].pData.lap <= 0)
                {
                    allAreReady = false;
                }
            }
            // The last car goes out only when its lap count is strictly below that of the car in
            // second-to-last place.
            if (allAreReady && Globals.numberOfPlayers > 1 && players[last].pData.lap < players[prev].pData.lap)
            {
                players[last].dead = true;
                Globals.numberOfPlayers--;
                GameObject.Find("_InGameGUI").GetComponent<inGameGui>().DisplayNotification("Driver eliminated!", Color.red, true);
                // Index 0 is the player's car.
                if (last == 0)
                {
                    Globals.displayBadNewsMessage("You are", "Eliminated!", true);
                }
            }
        }
    }

    public void MakeTrackReverse()
    {
        // Swaps all entries except index 0, so the start waypoint stays first and the loop runs
        // the other way, e.g. [A,B,C,D] becomes [A,D,C,B].
        for (int i = 1, j = waypoints.Length - 1; i < j; i++, j--)
        {
            Transform temp = waypoints[i];
            waypoints[i] = waypoints[j];
            waypoints[j] = temp;
        }
    }
}
