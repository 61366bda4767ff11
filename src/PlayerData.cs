/*
 * Tracks one car's progress around a closed loop of waypoints held by the RaceData on the
 * "WaypointMaster" object. Start finds that RaceData, the optional "DummyHelper" object and the
 * car's MCar, then RestartRace points the car at waypoint 0. Each Update moves to the next
 * waypoint once the car is past the current one and derives a fractional progress value,
 * destination, which RaceData compares to rank cars. nextWaypoint counts a lap on reaching index
 * 1, updates lap times and triggers the elimination check. Past the final lap it records the
 * finish in the end-race GUI.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerData : MonoBehaviour
{

    protected float _destination = 0;
    protected float _lapTime = -1;
    /// <summary>
    /// Sentinel for "no lap completed yet"; bestLap reports it as -1.
    /// </summary>
    protected float _bestLap = 10000000;
    protected RaceData _raceData;
    protected int _lap = 0;
    protected float _raceTime = 0;
    protected float _nextDIR = 0;
    protected bool _playerFinished = false;
    protected MCar _car;
    /// <summary>
    /// The car's position in the DummyHelper's frame, which sits on the previous waypoint and faces
    /// the current one, so z is the distance covered along that segment.
    /// </summary>
    public Vector3 stagaznam;

    protected GameObject dummyHelper;

    public float destination
    {
        get { return _destination; }
    }
    public int lap
    {
        get { return _lap; }
    }
    public float lapTime
    {
        get { return _lapTime; }
    }
    public float raceTime
    {
        get { return _raceTime; }
    }
    public float bestLap
    {
        get
        {
            if (_bestLap == 10000000)
            {
                return -1;
            }
            return _bestLap;
        }
    }
    public float nextDIR
    {
        get { return _nextDIR; }
    }
    public bool playerFinished
    {
        get { return _playerFinished; }
    }
    public Transform CurrentWaypoint
    {
        get { return currentWP; }
    }
    /// <summary>
    /// Wraps to index 0 after the last waypoint, treating the track as a closed loop.
    /// </summary>
    public Transform NextWaypoint
    {
        get
        {
            var nextIndex = currentWP_index + 1;
            if (nextIndex >= _raceData.waypoints.Length)
            {
                nextIndex = 0;
            }
            return _raceData.waypoints[nextIndex];
        }
    }

    public Transform currentWP;
    protected Transform prevWP;
    protected int prevWP_ind;
    protected int currentWP_index;
    public Vector3 relTr;
    protected Vector3 relativePos;
    public float dist1;
    //----------------


    //================================================ Unity functions

    void Start()
    {
        _raceData = GameObject.FindGameObjectWithTag("WaypointMaster").GetComponent<RaceData>();

        dummyHelper = GameObject.Find("DummyHelper");

        _car = transform.GetComponent<MCar>();

        RestartRace();
    }

    void Update()
    {
        if (currentWP)
        {
            Vector3 locPosition = currentWP.InverseTransformPoint(transform.position);
            relTr = locPosition;

            // A negative local z relative to the current waypoint counts as having passed it.
            if (locPosition.z < 0)
                nextWaypoint();

            relativePos = transform.InverseTransformPoint(currentWP.position);

            // Heading from the previous waypoint to the current one, used to turn dummyHelper
            // along the segment.
            float angle = MathExt.Atan2Deg(currentWP.position.x - prevWP.position.x, currentWP.position.z - prevWP.position.z);

            dist1 = Vector2.Distance(new Vector2(currentWP.position.x, currentWP.position.z), new Vector2(prevWP.position.x, prevWP.position.z));
            // stagaznam here still holds last frame's value, because it is refreshed below.
            // Example: lap 2, 10 waypoints, prevWP_ind 4, stagaznam.z 15 over dist1 60 gives 2*10
            // + 4 + 0.25 = 24.25.
            float scaler = stagaznam.z / dist1;
            _destination = _lap * _raceData.waypoints.Length + prevWP_ind + scaler;

            if (dummyHelper != null)
            {
                dummyHelper.transform.position = prevWP.position;
                dummyHelper.transform.eulerAngles = new Vector3(0, angle, 0);
                stagaznam = dummyHelper.transform.InverseTransformPoint(transform.position);
            }
        }

        {
            // Race time runs only while Globals.raceIsOn; lap time starts only after the first lap
            // is counted.
            if (Globals.raceIsOn)
            {
                _raceTime += Time.deltaTime;
                if (_lap > 0)
                {
                    _lapTime += Time.deltaTime;
                }
            }
        }
    }

    //================================================ class functions
    public void RestartRace()
    {
        // Resets only the waypoint pointers; lap count, times and finished state are left
        // unchanged.
        currentWP_index = 0;
        currentWP = _raceData.waypoints[0];
        prevWP_ind = getPrevWP_index();
        prevWP = getPrevWP();
    }

    int getPrevWP_index()
    {
        if (_raceData.waypoints != null && currentWP != null)
        {
            // Finds the index by searching for currentWP rather than reading currentWP_index;
            // returns -1 when waypoints or currentWP is null.
            int i = MathExt.IndexOf(_raceData.waypoints, currentWP);
            int prevIndex = i - 1;
            if (prevIndex < 0)
            {
                prevIndex = _raceData.waypoints.Length - 1;
            }
            return prevIndex;
        }
        return -1;
    }

    public Transform getPrevWP()
    {
        int x = getPrevWP_index();
        return _raceData.waypoints[x];
    }

    int getNextWP_index()
    {
        if (_raceData.waypoints != null && currentWP != null)
        {
            int i = MathExt.IndexOf(_raceData.waypoints, currentWP);
            int nextIndex = i + 1;
            if (nextIndex >= _raceData.waypoints.Length)
            {
                nextIndex = 0;
            }
            return nextIndex;
        }
        return -1;
    }

    public Transform getNextWP()
    {
        int x = getNextWP_index();
        return _raceData.waypoints[x];
    }

    public void nextWaypoint()
    {        
        currentWP_index = currentWP_index + 1;

            if (currentWP_index >= _raceData.waypoints.Length)
            {
                currentWP_index = 0;
            }
            // Lap counting happens on reaching index 1, i.e. just after passing waypoint 0, so the
            // initial lap 0 becomes lap 1 there.
            if (currentWP_index == 1)
            {
                _lap += 1;
                // Lap 1 is skipped because _lapTime has not run yet (it starts at -1). From lap 2
                // on, _lapTime holds the full previous lap before being reset below.
                if (_lapTime < _bestLap && _lap > 1)
                {
                    _bestLap = _lapTime;
                }
                if (_lap > 0)
                {
                    _lapTime = 0;
                }
                // checkElimination reads RaceData.positions and every car's lap.
                _raceData.checkElimination();
                // With 3 laps the car finishes when _lap becomes 4.
                if (_lap > Globals.numberOfLaps && _playerFinished == false)
                {
                    _playerFinished = true;
                    Globals.lastFinished++;
                    // The table row uses the car's first material colour, lightened by 0.2 on each
                    // channel.
                    Color tcol = transform.FindChild("CarGraphics").renderer.materials[0].color;
                    // Only finishers up to Globals.numberOfPlayers get a table row and a
                    // notification; eliminations lower that count.
                    if (Globals.lastFinished <= Globals.numberOfPlayers)
                    {

                        GameObject.Find("_InGameGUI/Camera/Anchor/EndRacePanel").GetComponent<EndRaceTable>().setTime(Globals.lastFinished, _raceTime, _bestLap, tcol + new Color(0.2f, 0.2f, 0.2f));
                        GameObject.Find("_InGameGUI").GetComponent<inGameGui>().DisplayNotification("Driver #" + Globals.lastFinished + " finished!", new Color(1, 0.7f, 0, 1), true);
                    }
                    // Raising lap by 10 plus the finish order moves this car's destination far
                    // beyond any car still racing.
                    _lap += 10 + Globals.lastFinished;

                    if (_car.is_player)
                    {
                        Globals.playerFinishedRace();
                        _car.is_player = false;
                        // positions[0] is this player's rank: below first, the Next button is
                        // disabled; in first, the "notFirst" object is hidden.
                        if (_raceData.positions[0] > 1)
                        {
                            GameObject.Find("_InGameGUI/Camera/Anchor/EndRacePanel/btnNext").GetComponent<UIButton>().isEnabled = false;
                        }
                        else
                        {
                            GameObject.Find("_InGameGUI/Camera/Anchor/EndRacePanel/notFirst").SetActive(false);
                        }
                        // The highlight moves down 35 units per place, e.g. place 3 sits at y = -7
                        // - 70 = -77.
                        GameObject.Find("_InGameGUI/Camera/Anchor/EndRacePanel/plHighlight").transform.localPosition = new Vector3(0,
                            -7 - 35 * (_raceData.positions[0] - 1), 0);
                    }
                }
            }
        
        currentWP = _raceData.waypoints[currentWP_index];
        prevWP_ind = getPrevWP_index();
        prevWP = getPrevWP();

        // Caches the new current waypoint's turn angle.
        _nextDIR = currentWP.GetComponent<Waypoint>().nextDir;
    }
}
