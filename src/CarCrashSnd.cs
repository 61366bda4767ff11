/*
 * Plays a car's crash, skid and nitro sounds through three AudioSources it adds to its own object
 * at Start, driven by the MCar on its parent. Other code calls playCrashSnd and playTireSnd on
 * impacts and tire slip, and playNitroEmpty for a one-shot. Update fades the skid in and stops it
 * once calls stop renewing its timer. It also swaps the nitro source between the looping clip and
 * a single play of the stop clip as the car's nitroUsing changes.
 */
using UnityEngine;

public class CarCrashSnd : MonoBehaviour {

	// external sounds
	public AudioClip crashSndLO;
	public AudioClip crashSndHI;
	public AudioClip Skid;
	public AudioClip nitroSnd;
	public AudioClip nitroStop;
	
	// actual playing sounds
	protected AudioSource AS_crash;
	protected AudioSource AS_skid;
	protected AudioSource AS_nitro;

	/// <summary>
	/// Seconds of skid left; playTireSnd sets it to 0.1, so the skid lasts only while it is called
	/// at least every tenth of a second.
	/// </summary>
	protected float skidTime = 0;
	protected float skidVol = 0;

	protected MCar _car;
    // Use this for initialization
    void Start()
    {
		_car = transform.parent.GetComponent<MCar>();
		
		AS_crash = gameObject.AddComponent<AudioSource>();
		AS_skid = gameObject.AddComponent<AudioSource>();
		AS_nitro = gameObject.AddComponent<AudioSource>();
		
		AS_crash.maxDistance = 
		AS_skid.maxDistance =
		AS_nitro.maxDistance = 50.0f;
		
		AS_crash.rolloffMode =
		AS_skid.rolloffMode =
		AS_nitro.rolloffMode = AudioRolloffMode.Custom;
		
		AS_skid.clip = Skid;
		
		AS_nitro.clip = nitroSnd;
		AS_nitro.volume = 0.3f;
    }

	// Update is called once per frame
	void Update ()
	{
		if (AS_skid.isPlaying && _car.isGrounded())
		{
			// The volume climbs by one per second and is capped at 0.6, so a skid reaches full
			// volume after about 0.6 s.
			if (skidVol < 0.6f) {
				skidVol += Time.deltaTime;
				if (skidVol > 0.6f)
					skidVol = 0.6f;
			}
			
			AS_skid.volume = skidVol;
			
			// The countdown runs only while the car is grounded, so a skid started before a jump
			// keeps playing in the air.
			skidTime -= Time.deltaTime;
			if (skidTime <= 0) {
				AS_skid.Stop();
			}
		}

		if (_car) {
			if (_car.nitroUsing > 0) {
				// Also restarts when the stop clip is playing, so renewed nitro cuts that clip
				// off.
				if ((!AS_nitro.isPlaying || AS_nitro.clip == nitroStop) && Globals.soundEnabled) {
					AS_nitro.clip = nitroSnd;
					AS_nitro.Play();
				}
			}
			else {
				// Checking the clip keeps the stop clip from being restarted on every frame after
				// nitro ends.
				if (AS_nitro.isPlaying && AS_nitro.clip != nitroStop) {
					AS_nitro.Stop();
					AS_nitro.clip = nitroStop;
					AS_nitro.Play();
				}
			}
		}
	}
	
	public void playCrashSnd(float vol)
	{
		if (Globals.soundEnabled) {
			// A crash arriving while another plays is dropped rather than queued.
			if (!AS_crash.isPlaying) {
				
				// Example: vol 12 gives LO at 0.7, vol 30 gives LO at 1.0, vol 45 gives HI at 0.4
				// + 15/60 = 0.65.
				if (vol <= 30) {
					AS_crash.clip = crashSndLO;
					AS_crash.volume = 0.5f + (vol / 60);
					AS_crash.Play();
				}
				else {
					AS_crash.clip = crashSndHI;
					AS_crash.volume = 0.4f + ((vol - 30) / 60);
					AS_crash.Play();
				}
			}
		}
		else if (AS_crash.isPlaying) {
			AS_crash.Stop();
		}
	}
	
	public void playTireSnd()
	{
		if (Globals.soundEnabled) {
			skidTime = 0.1f;
			if (! AS_skid.isPlaying) {
				AS_skid.clip = Skid;
				AS_skid.volume = 0.2f;
				AS_skid.Play();
			}
		}
		else if (AS_skid.isPlaying) {
			AS_skid.Stop();
		}
	}

	public void playNitroEmpty()
	{
		if (Globals.soundEnabled)
			AS_nitro.PlayOneShot(nitroStop);
	}
}
