/*
 * One point of the track loop. It draws editor gizmos and keeps nextDir, a turn angle that
 * RaceData writes through setNextDir and PlayerData reads when it moves on to this waypoint.
 */
using System;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    public float _nextDir = 0;
    public float nextDir { get { return _nextDir; } }
    public float radius = 10;
    // Use this for initialization
    void Start()
    {
    }

    //================================================ Unity functions
    public void OnDrawGizmos()
    {
        // Six lines, each 20 units wide times localScale.x, stacked one unit apart along up, plus
        // a wire sphere of the given radius.
        for (int i = 0; i <= 5; i++)
        {
            Gizmos.DrawLine(transform.position + transform.up * i + 10 * transform.right * transform.localScale.x,
                transform.position + transform.up * i - 10 * transform.right * transform.localScale.x);
        }

        Gizmos.DrawWireSphere(transform.position, radius);
    }

    /// <summary>
    /// Stores the heading of the vector from the next waypoint to this one; it does nothing if this
    /// transform is not in the waypoint list.
    /// </summary>
    public void calculateNextDir()
    {

        RaceData raceData = GameObject.FindGameObjectWithTag("WaypointMaster").GetComponent<RaceData>();
        
        if (raceData != null)
        {
            int i = MathExt.IndexOf(raceData.waypoints, transform);
            if (i > -1)
            {
                int nextIndex = i + 1;
                if (nextIndex >= raceData.waypoints.Length)
                {
                    nextIndex = 0;
                }
                _nextDir = MathExt.Atan2Deg(raceData.waypoints[i].position.x - raceData.waypoints[nextIndex].position.x,
                                   raceData.waypoints[i].position.z - raceData.waypoints[nextIndex].position.z);
            }
        }
    }
    public void setNextDir(float ndir)
    {
        _nextDir = ndir;

    }
    
}
