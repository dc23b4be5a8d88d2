using UnityEngine;

/// <summary>
/// Places pooled pickups along a block and frees single ones through ReleasePickup. Generate
/// releases the previous pickups, then walks every column from a start offset with a probability
/// that grows after each miss and resets after each hit. It picks a prefab by testing one random
/// value against each entry's threshold in order. Each Pickup receives its slot index so it can
/// hand that slot back.
/// </summary>
public class Pickups : MonoBehaviour {

	//####################################################################################
	// public variables
	//####################################################################################
	
	[Header("Generation")]
	public float depth;
	public Vector2 heightRange;
	public int maxPickups;
	public float obstacleDistance;
	public float obstacleOffset;
	public float probabilityBase;
	public float probabilityReset;
	public float probabilityIncrement;

	[Header("Pickups")]
	public PickupEntry[] pickups;

	//####################################################################################
	// members
	//####################################################################################

	private PoolInstance[] _pickups;
	private int _pickupCount;
	private World _world;

	//####################################################################################
	// public functions
	//####################################################################################

	public void ReleasePickup(int index) {
		_world.PoolRelease(_pickups[index]);
		_pickups[index].instance = null;
	}

	public void Configure(World world) {
		_world = world;
		_pickups = new PoolInstance[maxPickups];
		_pickupCount = 0;
	}

	public void Generate(Ground ground, Obstacles obstacles, int block_num, int tutorial) {
		Vector3 position = transform.position;
		float probability = probabilityBase;

		// release previous pickups
		for (int index=0;index<_pickupCount;index++) _world.PoolRelease(_pickups[index]);

		_pickupCount = 0;
		// The first block leaves its first 18 columns empty; tutorial stage 0 moves the start two
		// columns further and forces the first check to place.
		int start_distance = block_num == 0 ? 18 : 0;

		// more valuable pickups front load
		if (tutorial <= 0) {
			// start pickup generation closer
			start_distance += 2;

			// high pickup probability
			probability = 1;
		}
		
		// iterate over the entire strip
		for (int index=start_distance;index<_world.size * 2;index++) {
			if (Random.value > probability) {
				probability += probabilityIncrement;
			} else {
				// next pickup many not be in the same block
				probability = probabilityReset;

				// randomize position
				position.x = Random.Range(-0.5f, +0.5f) + (index - _world.size);
				position.z = depth;
				int ground_index = Mathf.FloorToInt(position.x) + _world.size;
				position.y = ground.Height(ground_index);
				// Height above the ground is random within heightRange, and a pickup within
				// obstacleDistance of an obstacle is raised by obstacleOffset more.
				position.y += Random.Range(heightRange.x, heightRange.y);

				// check for obstacles
				if (obstacles.Distance(position.x) < obstacleDistance) position.y += obstacleOffset;

				// convert to local position
				position.x += transform.position.x;

				// generate the pickup
				float pickup_probability = Random.value;
				// In tutorial stages up to 5, blocks up to 4 use value 1, which only an entry with
				// a threshold of at least 1 accepts; block 5 uses 0 for its first pickup, which
				// the first entry with a non-negative threshold accepts.
				if (tutorial <= 5) {
					// early pickups are less important, get high probability
					if (block_num <= 4) pickup_probability = 1;
					else if (block_num == 5 && _pickupCount == 0) pickup_probability = 0;
				}
				// Entries are tested in order and the first whose threshold is at least the value
				// wins; if none accepts, no pickup is placed and _pickupCount stays as it was.
				for (int entry=0;entry<pickups.Length;entry++) {
					if (pickup_probability <= pickups[entry].probability) {
						GameObject pickup = (_pickups[_pickupCount] = _world.PoolAllocate(pickups[entry].prefab)).instance;
						pickup.transform.position = position;
						pickup.transform.rotation = Quaternion.identity;
						pickup.transform.parent = transform;
						Pickup script = pickup.GetComponent<Pickup>();
						script.Reset(_world, this, _pickupCount, _pickups[_pickupCount].count);

						// tutorial: create pickup hint
						if (tutorial <= script.annotationStep && _pickups[_pickupCount].count == 1 && script.annotation != null) {
							GameObject hint = Instantiate(script.annotation);
							hint.transform.position = position;
							hint.transform.parent = transform;
							_world.AddAnnotation(hint);
						}

						_pickupCount++;
						break;
					}
				}

				// check for exit
				if (_pickupCount == maxPickups) break;
			}
		}
	}

}
