using UnityEngine;

public class LensFlareLight : MonoBehaviour {
	
	// flare ref
	private Transform _flare;
	private Color flareCol;
	
	// light source ref
	private float maxLightInt;
	private Light _light;
	
	// flare transparency
	private float _intensity;
	
	// dot prod for light direction
	private float _dirIntensity;
	
	// turns flare off if below 0 accuracy
	public bool autoOff;
	
	// optional sphere colour
	private Transform sph;
	
	// breaking speed
	public float switchSpeed = 0.1f;
	
	// Use this for initialization
	void Start () 
	{
		_flare = transform.FindChild("flareObj");
		_light = transform.GetComponent<Light>();
		sph = transform.FindChild("Sphere");
		
		if (sph)
			sph.gameObject.SetActive(false);
	 
		if (_light)
			maxLightInt = _light.intensity;
				
		// init this to be visible
		_intensity = 1.0f;
		_dirIntensity = 1.0f;
		setIntensity(_intensity);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (_flare)
		{
			_flare.LookAt(Globals.mainCamera);
			
			float dot = Vector3.Dot(Globals.mainCamera.forward, -transform.forward);
			
			_dirIntensity = dot;
			setIntensity(_intensity);
			// above * this = intensity;
			float intensity = _intensity * _dirIntensity;

			flareCol = _flare.renderer.material.GetColor("_TintColor");
			flareCol.a = intensity;
			_flare.localScale = new Vector3(intensity, intensity, intensity);

			_flare.renderer.material.SetColor("_TintColor", flareCol);
			
			// fake illumination

			if (_light)
			{
				_light.intensity = _intensity * maxLightInt;
			}
			
			if (autoOff && _intensity > 0)
			{
				_intensity -= (Time.deltaTime / switchSpeed);
				if (_intensity < 0)
					_intensity = 0;
			}
		}
	}

	public void setIntensity(float i)
	{
		_intensity = i;
	}
	
	public void ForceLightOn()
	{
		_intensity += (Time.deltaTime / switchSpeed)*2;
		if(_intensity > 1.0f)
			_intensity = 1.0f;
		
	}
}
