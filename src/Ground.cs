/*
 * Builds a block's stepped terrain as one integer height per column, plus a mesh of eight-vertex
 * tiles drawn every frame. Generate continues from the previous block's last height and run
 * length, keeps flat runs at least minLength columns long, and otherwise steps by at most maxStep
 * inside heightRange. During early tutorial stages it forces flat runs and a maximal step and
 * places hint annotations. Height, Corner and IsCliff let the other generators query the result,
 * and Configure must run before Generate to size the arrays.
 */
using UnityEngine;

public class Ground : MonoBehaviour {

	//####################################################################################
	// public variables
	//####################################################################################
	
	[Header("Geometry")]
	public Vector2Int heightRange;
	public float verticalScale;
	public float cornerOffset;
	public float depth;
	public int minLength;
	public int maxStep;

	[Header("Annotation")]
	public GameObject spaceAnnotation;
	public GameObject tapAnnotation;
	public GameObject jumpAnnotation;
	public GameObject mangoAnnotation;

	[Header("Render")]
	public Material materialNormal;
	public Material materialLow;
	public float uvScale;
	
	// geometry constructed from vertices, offset by cornerInset for corner blocks
	public static float CornerInset = 0.25f;
	/// <summary>
	/// Tile corners in unit space: a top edge at y 0 with two inset points, an inset row at y
	/// -CornerInset, and a bottom row at y -1 that Generate stretches down to -verticalScale.
	/// </summary>
	private static Vector3[] _Vertices = {
		new Vector3(0 , 0 , 0),
		new Vector3(CornerInset , 0 , 0),
		new Vector3(1 - CornerInset, 0 , 0),
		new Vector3(1 , 0 , 0),
		new Vector3(0 , -CornerInset , 0),
		new Vector3(1 , -CornerInset , 0),
		new Vector3(0 , -1 , 0),
		new Vector3(1 , -1 , 0)
	};
	private static Vector2[] _UVs = {
		new Vector2(0 , 0),
		new Vector2(CornerInset , 0),
		new Vector2(1 - CornerInset, 0),
		new Vector2(1 , 0),
		new Vector2(0 , CornerInset),
		new Vector2(1 , CornerInset),
		new Vector2(0 , 1),
		new Vector2(1 , 1)
	};
	private static int[] _Indices = {
		4 , 0 , 1 , 4 , 1 , 5 , 5 , 1 , 2 , 5 , 2 , 3 , 6 , 4 , 5 , 6 , 5 , 7
	};

	//####################################################################################
	// members
	//####################################################################################

	private World _world;
	private RenderParams _renderParams;

	private int[] _heights;
	private int _runLength;

	private Vector3[] _vertices;
	private Vector3[] _normals;
	private Vector2[] _uvs;
	private int[] _indices;

	private Mesh _mesh;

	//####################################################################################
	// public functions
	//####################################################################################

	public int Height(int index) {
		if (index < 0) return _heights[0];
		if (index >= _heights.Length) return _heights[_heights.Length-1];
		return _heights[index];
	}

	public int Height(int index, int default_height) {
		// This overload returns default_height for out-of-range indices instead of clamping, and
		// IsCliff uses it to make columns beyond the strip count as one step lower.
		if (index < 0) return default_height;
		if (index >= _heights.Length) return default_height;
		return _heights[index];
	}

	/// <summary>
	/// Returns 1 when the column drops on the right or lies below its left, -1 when it rises above
	/// its left or toward its right, and 0 when flat.
	/// </summary>
	public int Corner(int index) {
		int left = Height(index-1);
		int mid = Height(index);
		int right = Height(index+1);
		if (right < mid || left > mid) return 1;
		else if (left < mid || right > mid) return -1;
		else return 0;
	}

	public bool IsCliff(int index, int distance = 1) {
		int height = Height(index);
		// Neighbours beyond the strip default to height - 1, so an edge column always reports a
		// cliff; any other column is a cliff when the column distance away on either side is
		// lower.
		int left = Height(index-distance, height - 1);
		if (left < height) return true;
		int right = Height(index+distance, height - 1);
		if (right < height) return true;
		return false;
	}

	public void Generate(Ground previous, int block_num, int tutorial) {
		if (previous == null) {
			// initialize parameters for first block
			_heights[0] = 0;
			_runLength = 1;
		} else {
			// initialize run length for other blocks
			_heights[0] = previous._heights[_heights.Length-1];
			_runLength = previous._runLength;
		}
		
		// generate heights
		for (int index=1;index<_heights.Length;index++) {
			if (_runLength < minLength || block_num < 1) {
				// continue square path if run length is not met
				_heights[index] = _heights[index-1];
				_runLength++;
			} else if (tutorial <= 3 && _runLength < minLength * 3 && block_num == 1) {
				// continue safe run in tutorial to allow player to practice
				_heights[index] = _heights[index-1];
				_runLength++;
			} else {
				// randomize step
				int step = 0;
				// In tutorial stage 0 or 1, the second block steps up by maxStep before clamping
				// and puts a tap or space hint at the new top, at that column's x in world units.
				if (tutorial <= 1 && block_num == 1) {
					// tutorial: use maximum step
					step = maxStep + _heights[index-1];
					
					// tutorial: create jump hint
					GameObject hint = null;
					if (Platform.HasTouchInput) hint = Instantiate(tapAnnotation);
					else hint = Instantiate(spaceAnnotation);
					Vector3 location = Vector3.zero;
					location.y = step;
					location.x = index - _world.size + transform.position.x;
					hint.transform.position = location;
					hint.transform.parent = transform;
					_world.AddAnnotation(hint);
				} else {
					// generate
					step = Random.Range(-maxStep, maxStep + 1) + _heights[index-1];
				}
				
				// clamp step
				if (step > heightRange.y) step = heightRange.y;
				if (step < heightRange.x) step = heightRange.x;
				
				// assign to terrain
				_heights[index] = step;
				// Run length restarts only when the height actually changes; a zero step, or one
				// clamped back to the previous height, leaves it unchanged.
				if (_heights[index] != _heights[index-1]) _runLength = 1;
			}
		}

		// place jump annotation
		if (tutorial <= 3 && block_num == 1) {
			GameObject hint = Instantiate(jumpAnnotation);
			Vector3 location = Vector3.zero;
			location.y = _heights[_heights.Length-1];
			// The hint sits at the block's right edge, world.size from the block centre, at the
			// last column's height.
			location.x = _world.size + transform.position.x;
			hint.transform.position = location;
			hint.transform.parent = transform;
			_world.AddAnnotation(hint);
		}
		// place mango annotation
		if (tutorial <= 4 && block_num == 3) {
			GameObject hint = Instantiate(mangoAnnotation);
			Vector3 location = Vector3.zero;
			location.y = _heights[_heights.Length-1];
			location.x = _world.size + transform.position.x;
			hint.transform.position = location;
			hint.transform.parent = transform;
			_world.AddAnnotation(hint);
		}

		// generate geometry
		int vertex_index = 0;
		int index_index = 0;
		int uvx = 0;
		int uvy = _heights[0];
		for (int index=0;index<_heights.Length;index++) {
			float x = index - _world.size;
			float y = _heights[index];
			// corner picks the top vertex to pull down: 0 (top-left) when the left neighbour is
			// lower, otherwise 3 (top-right) when the right neighbour is lower, otherwise none; a
			// column lower than both neighbours lowers only its left vertex.
			int corner = -1;
			if (index > 0 && _heights[index-1] < y) corner = 0;
			else if (index < _heights.Length - 1 && _heights[index+1] < y) corner = 3;
			for (int idx=0;idx<_Indices.Length;idx++) _indices[index_index++] = _Indices[idx] + vertex_index;
			for (int vertex=0;vertex<_Vertices.Length;vertex++) {
				// stretch geometry to desired size
				_vertices[vertex_index].x = _Vertices[vertex].x + x;
				// Only the bottom row lies below -CornerInset, so those two vertices drop to
				// -verticalScale whatever the column height, which gives every column a common
				// base.
				if (_Vertices[vertex].y < -CornerInset) _vertices[vertex_index].y = -verticalScale;
				else _vertices[vertex_index].y = _Vertices[vertex].y + y;
				_vertices[vertex_index].z = _Vertices[vertex].z - depth;

				// apply corner offset to outer vertices
				if (vertex == corner) _vertices[vertex_index].y -= cornerOffset;

				// set normals
				_normals[vertex_index] = Vector3.back;

				// assign UV
				_uvs[vertex_index].x = (_UVs[vertex].x + uvx) * uvScale;
				_uvs[vertex_index].y = _UVs[vertex].y;

				vertex_index++;
			}

			// vertical uvs fade
			if (_heights[index] != uvy) uvx = 0;
			else uvx++;
			// uvx counts columns since the last height change, so texture u keeps advancing along
			// a flat run and restarts at 0 one column after a height change.
			uvy = _heights[index];
		}

		// assign geometry to mesh
		_mesh.vertices = _vertices;
		_mesh.normals = _normals;
		_mesh.uv = _uvs;
		_mesh.triangles = _indices;
	}

	public void Configure(World world) {
		// arrays
		_heights = new int[world.size * 2];
		_runLength = 0;

		// geometry
		_vertices = new Vector3[_Vertices.Length * 2 * world.size];
		_normals = new Vector3[_vertices.Length];
		_uvs = new Vector2[_vertices.Length];
		_indices = new int[_Indices.Length * 2 * world.size];

		// mesh
		_mesh = new Mesh();
		_world = world;

		// material
		if (Settings.Instance.RenderQuality == QualityLevel.Low) _renderParams = new RenderParams(materialLow);
		else _renderParams = new RenderParams(materialNormal);
	}

	//####################################################################################
	// private functions
	//####################################################################################

	private void LateUpdate() {
		Graphics.RenderMesh(_renderParams, _mesh, 0, transform.localToWorldMatrix);
	}

}
