/*
 * Minimap that scrolls and zooms the race-path texture on the "circle" child under the followed
 * car and rotates it with the car's heading. It places markers "ai1", "ai2"… for AI cars within
 * 190 units. Target defaults to players[0], and marker aiN follows players[N].
 */
using UnityEngine;

public class gpsMinimap : MonoBehaviour {

	private Transform circ;
	private float mapscl=2000;	// skalowanie współrzędnych mapy
	public float mapzoom=.25f;		// powiększenie/pomniejszenie mapy

	public Transform target;
	protected float maprotlast;
	
	private int aiPlayers;
	private Transform[] aiPoint;
	private Transform[] aiTarget;
	private float radarScl = 0.053f;

	// Use this for initialization
	void Start () {

		circ=transform.FindChild("circle");
		RaceData raceData=GameObject.Find("WaypointMaster").GetComponent<RaceData>();
		// Every car after index 0 is treated as AI.
		aiPlayers=raceData.players.Length-1;
		aiPoint=new Transform[aiPlayers];
		aiTarget=new Transform[aiPlayers];
		for(int i=0;i<aiPlayers;i++)
		{
			aiPoint[i]=transform.FindChild("ai"+(i+1));
			aiPoint[i].renderer.enabled=true;

			aiTarget[i]=raceData.players[i+1].transform;
		}

		if(!target)
		{
			target = GameObject.Find("WaypointMaster").GetComponent<RaceData>().players[0].transform;
		}

		circ.renderer.material.mainTexture = Globals.getRacePathTex();
	}

	// Update is called once per frame
	void Update () {
		if(target != null)
		{
			// World x and z are divided by mapscl to get texture coordinates, e.g. x = 500 gives
			// 0.25.
			float posY=target.position.z/mapscl;
			float posX=target.position.x/mapscl;

			// Centres the zoomed window: mapzoom 0.25 gives a base offset of 0.375, so a quarter
			// of the texture is shown around the car.
			float mz = (1-mapzoom)/2;
			circ.renderer.materials[0].SetTextureOffset("_MainTex",new Vector2(mz+posX, mz+posY));
			circ.renderer.materials[0].SetTextureScale("_MainTex",new Vector2(mapzoom,mapzoom));

			float rot = target.eulerAngles.y;
			// The map turns opposite to the car's yaw, keeping the car's heading pointing up.
			circ.localEulerAngles = new Vector3(0, 0, -rot);

			// ustawić współrzędne innych pojazdów
			for(int i=0;i<aiPlayers;i++)
			{
				if(Vector3.Distance(target.position, aiTarget[i].position) < 190)
				{
					aiPoint[i].renderer.enabled=true;

					Vector3 localPos= target.InverseTransformPoint( aiTarget[i].position );
					// The car-relative offset is scaled by radarScl, so a car 190 units ahead sits
					// about 10 units up; x is negated.
					aiPoint[i].localPosition=new Vector3(-localPos.x*radarScl, localPos.z*radarScl, 0);
				}
				else
				{
					aiPoint[i].renderer.enabled=false;
				}
			}
		}
	}
}
