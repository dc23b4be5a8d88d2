using UnityEngine;

/// <summary>
/// Drives one pooled pickup. Reset rebinds it to its owner and slot each time it is allocated.
/// Update swings it back and forth about the z axis and reports it to the player once, when its x
/// passes below missedDistance, and Release hands its slot back to Pickups. Settings is cached in
/// Awake because Reset reads the render quality to decide whether to start the particles.
/// </summary>
public class Pickup : MonoBehaviour {

	//####################################################################################
	// public variables
	//####################################################################################
	
	[Header("Display")]
	public float oscillationRate;
	public Vector2 oscillateRange;
	public float oscillateRandomness;
	public float missedDistance;

	[Header("Rewards")]
	public int fuel;
	public float shield;

	[Header("Effects")]
	public ParticleSystem particles;
	public AudioClip[] sounds;

	[Header("Annotations")]
	public GameObject annotation;
	public int annotationStep;

	//####################################################################################
	// members
	//####################################################################################

	private World _world;
	private Settings _settings;
	private Pickups _pickups;

	private int _pickupIndex;
	private int _pickupCounter;
	private float _oscillateTime;
	private bool _oscillateDirection;
	private bool _missed;

	public int Counter {get {return _pickupCounter;}}

	//####################################################################################
	// public functions
	//####################################################################################

	public void Reset(World world, Pickups pickups, int index, int counter) {
		_world = world;
		_pickups = pickups;
		_pickupIndex = index;
		_pickupCounter = counter;
		_oscillateTime = 0;
		_oscillateDirection = true;
		_missed = false;
		if (_settings.RenderQuality != QualityLevel.Low) particles.Play();
	}

	public void Release() {
		_pickups.ReleasePickup(_pickupIndex);
	}

	//####################################################################################
	// private functions
	//####################################################################################

	private void Update() {
		// update oscillation
		float delta = (Random.value * oscillateRandomness) + 1;
		delta *= Time.deltaTime;
		if (_oscillateDirection) _oscillateTime += delta;
		else _oscillateTime -= delta;
		if (_oscillateTime >= oscillationRate) {
			_oscillateTime = oscillationRate;
			_oscillateDirection = false;
		} else if (_oscillateTime <= 0) {
			_oscillateTime = 0;
			_oscillateDirection = true;
		}
		// The heading follows that time linearly; e.g. a range of -15..15 with time at half the
		// rate gives 0 degrees.
		float heading = Mathf.Lerp(oscillateRange.x, oscillateRange.y, _oscillateTime / oscillationRate);
 		transform.rotation = Quaternion.AngleAxis(heading, Vector3.forward);

		// check for out of range
		if (!_missed && transform.position.x < missedDistance) {
			_missed = true;
			_world.player.MissedPickup(this);
		}
	}

	private void Awake() {
		_settings = Settings.Instance;
	}

}
