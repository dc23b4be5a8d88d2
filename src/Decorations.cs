using UnityEngine;

/// <summary>
/// Scatters pooled decoration prefabs along the block, never placing the same type twice in a row.
/// </summary>
public class Decorations : MonoBehaviour {

	//####################################################################################
	// public variables
	//####################################################################################

	public int maxDecorations;
	public float probabilityBase;
	public float probabilityIncrement;
	public DecorationEntry[] decorations;

	//####################################################################################
	// members
	//####################################################################################

	private PoolInstance[] _decorations;
	private int _decorationCount;

	private World _world;

	//####################################################################################
	// public functions
	//####################################################################################

	public void Configure(World world) {
		_world = world;
		// The pool slots are fixed at maxDecorations, so Generate stops as soon as that many are
		// placed.
		_decorations = new PoolInstance[maxDecorations];
		_decorationCount = 0;
	}

	public void Generate(Ground ground) {
		Vector3 position = transform.position;
		float probability = probabilityBase;

		// release previous decorations
		for (int index=0;index<_decorationCount;index++) _world.PoolRelease(_decorations[index]);
		_decorationCount = 0;
		
		// initialize default type
		int previous = -1;

		// iterate over the entire strip twice then exit
		for (int index=0;index<_world.size*2;index++) {
			if (Random.value > probability) {
				probability += probabilityIncrement;
			} else {
				// randomize position
				position.x = Random.Range(-0.5f, +0.5f) + (index - _world.size);
				int ground_index = Mathf.FloorToInt(position.x) + _world.size;
				position.y = ground.Height(ground_index);

				// convert to local coordinate
				position.x += transform.position.x;

				// guarantee alternating type is generated; once every type has been drawn and none
				// other than the previous one fits this column, the column gets no decoration
				int type_index = previous;
				int drawn = 0;
				while (true) {
					if (type_index != previous) {
						if (decorations[type_index].cliff == 0) break;
						if (!ground.IsCliff(ground_index, decorations[type_index].cliff)) break;
					}
					if (drawn == (1 << decorations.Length) - 1) { type_index = -1; break; }
					type_index = Random.Range(0, decorations.Length);
					drawn |= 1 << type_index;
				}
				if (type_index < 0) continue;

				// randomize rotation around y-axis
				float rotation = Random.Range(decorations[type_index].rotation.x, decorations[type_index].rotation.y);

				// set depth
				position.z = decorations[type_index].depth;

				// generate the decoration
				GameObject decoration = (_decorations[_decorationCount++] = _world.PoolAllocate(decorations[type_index].prefab)).instance;
				decoration.transform.position = position;
				decoration.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);
				decoration.transform.parent = transform;

				// adjust probability based, different types have different ranges
				probability = decorations[type_index].reset;

				// save last type
				previous = type_index;

				// check for exit
				if (_decorationCount == maxDecorations) break;
			}
		}
	}

}
