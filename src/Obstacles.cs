using UnityEngine;

/// <summary>
/// Places pooled obstacles along a block and answers distance queries for pickups and grass.
/// Generate first releases the previous obstacles and leaves the first block empty. It then walks
/// the strip two columns at a time with a probability that grows after each miss and resets after
/// each hit, skipping cliff columns. Distance gives the smallest horizontal gap to any current
/// obstacle, and DistanceClamped only counts obstacles within one unit vertically; both return 999
/// when none qualify.
/// </summary>
public class Obstacles : MonoBehaviour {

	//####################################################################################
	// public variables
	//####################################################################################
	
	[Header("Generation")]
	public float depth;
	public int maxObstacles;
	public float probabilityBase;
	public float probabilityReset;
	public float probabilityIncrement;

	[Header("Prefabs")]
	public GameObject[] prefabs;

	[Header("Annotations")]
	public GameObject obstacleAnnotation;

	//####################################################################################
	// members
	//####################################################################################

	private PoolInstance[] _obstacles;
	private int _obstacleCount;
	private World _world;

	//####################################################################################
	// public functions
	//####################################################################################

	public float Distance(float x) {
		float distance = 999;
		for (int index=0;index<_obstacleCount;index++) {
			float x_distance = _obstacles[index].DistanceX(transform.position.x, x);
			if (x_distance < distance) distance = x_distance;
		}
		return distance;
	}

	public float DistanceClamped(float x, float y) {
		float distance = 999;
		for (int index=0;index<_obstacleCount;index++) {
			if (_obstacles[index].DistanceY(transform.position.y, y) > 1) continue;
			float x_distance = _obstacles[index].DistanceX(transform.position.x, x);
			if (x_distance < distance) distance = x_distance;
		}
		return distance;
	}

	public void Configure(World world) {
		_world = world;
		_obstacles = new PoolInstance[maxObstacles];
		_obstacleCount = 0;
	}

	public void Generate(Ground ground, int block_num, int tutorial) {
		Vector3 position = transform.position;
		float probability = probabilityBase;

		// release previous obstacles
		for (int index=0;index<_obstacleCount;index++) _world.PoolRelease(_obstacles[index]);
		_obstacleCount = 0;
		
		// do not block start point
		if (block_num == 0) return;

		// do not block tutorial
		int start_distance = 1;
		// Tutorial stages up to 2 on the second block keep the first eight steps, or sixteen
		// columns, clear and force the first candidate step to place an obstacle.
		if (tutorial <= 2 && block_num == 1) {
			// block ahead during tutorial
			start_distance = 8;

			// high obstacle probability
			probability = 1;
		}

		// iterate over the entire strip
		for (int index=start_distance;index<_world.size;index++) {
			if (Random.value > probability) {
				probability += probabilityIncrement;
			} else {
				// next obstacle likely to be farther away
				probability = probabilityReset;

				// randomize position
				position.x = Random.Range(0f, 2f) + (index * 2) - _world.size;
				position.z = depth;
				int ground_index = Mathf.FloorToInt(position.x) + _world.size;
				position.y = ground.Height(ground_index);
				
				// no obstacles on cliffs
				if (ground.IsCliff(ground_index)) {
					// On a cliff, the chance for the next step becomes the reset value plus half
					// an increment instead of staying at the reset.
					probability += probabilityIncrement * 0.5f;
				} else {
				
					// convert to local position
					position.x += transform.position.x;

					// generate the obstacle
					GameObject obstacle = (_obstacles[_obstacleCount++] = _world.PoolAllocate(prefabs[Random.Range(0, prefabs.Length)])).instance;
					obstacle.transform.position = position;
					obstacle.transform.rotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up);
					obstacle.transform.parent = transform;

					// tutorial: create jump hint
					if (tutorial <= 2 && block_num == 1 && _obstacleCount == 1 && obstacleAnnotation != null) {
						GameObject hint = Instantiate(obstacleAnnotation);
						hint.transform.position = position;
						hint.transform.parent = transform;
						_world.AddAnnotation(hint);
					}

					// check for exit
					if (_obstacleCount == maxObstacles) break;
				}
			}
		}
	}

}
