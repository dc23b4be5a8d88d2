using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Scatters grass blades over a block in random clusters and draws them every frame with one
/// instanced call. Configure sizes the per-blade arrays from the quality level and platform.
/// Generate places each blade on the ground heights, bends and shrinks blades near obstacles, tilts
/// them on corners, and counts blades per ground column. LateUpdate pushes the block offset and the
/// World's collider info to the shader before drawing, and Density lets other code read the column
/// counts.
/// </summary>
public class Grass : MonoBehaviour {

	//####################################################################################
	// public variables
	//####################################################################################
	
	[Header("Geometry")]
	public Vector2 scale;
	public Vector2 rotation;
	public Vector2 obstacleRotation;
	public Vector2 obstacleOffset;
	public Vector2 obstacleScale;
	
	[Header("Distribution")]
	public Vector2Int[] clusterSize;
	public Vector2[] clusterRadius;
	public int[] foliageCount;
	public int[] foliageCountMobile;
	
	[Header("Render")]
	public Material materialNormal;
	public Material materialLow;
	public Mesh[] mesh;
	public Color[] colors;

	//####################################################################################
	// members
	//####################################################################################

	private World _world;

	private Matrix4x4[] _transforms;
	private Vector4[] _colors;
	private float[] _rotations;
	private RenderParams _renderParams;
	private MaterialPropertyBlock _materialProperties;
	private Mesh _mesh;
	private int[] _grassDensity;
	private int _foliageCount;
	private int _quality;

	private int _varColors;
	private int _varCrushSize;
	private int _varHeight;
	private int _varOffset;
	private int _varWorldOffset;
	private int _varRotation;

	//####################################################################################
	// public functions
	//####################################################################################

	public int Density(int index) {
		// Indices before the first or past the last column return the nearest edge column's count
		// instead of throwing.
		if (index < 0) return _grassDensity[0];
		if (index >= _grassDensity.Length) return _grassDensity[_grassDensity.Length-1];
		return _grassDensity[index];
	}

	public void Generate(Ground ground, Obstacles obstacles) {
		// reset density for ground
		for (int index=0;index<_grassDensity.Length;index++) _grassDensity[index] = 0;

		// randomize position
		float width = _world.size;
		Vector3 position = Vector3.zero;
		// index only advances inside the cluster loop, so the outer loop keeps starting clusters
		// until exactly _foliageCount blades are placed; the inner check stops a cluster that
		// would overflow the arrays.
		for (int index=0;index<_foliageCount;) {
			position.x = Random.Range(-width, +width);

			int color = Random.Range(0, colors.Length);
			int cluster = Random.Range(clusterSize[_quality].x, clusterSize[_quality].y);
			float radius = Random.Range(clusterRadius[_quality].x, clusterRadius[_quality].y);
			float radius_half = radius * 0.5f;
			while (cluster-- > 0) {
				if (index >= _foliageCount) break;
				
				// The square root of a uniform value spreads points evenly over the disc's area
				// instead of bunching them at its centre; only the x offset is used, so clusters
				// spread along the strip.
				float distance = radius * Mathf.Sqrt(Random.value);
				float angle = Random.value * Mathf.PI * 2;
				float scale = Random.Range(this.scale.x, this.scale.y);
				Vector3 point = position;
				point.x += distance * Mathf.Cos(angle);

				// clamp
				if (point.x > width) point.x = width + Random.Range(-radius_half, 0);
				else if (point.x < -width) point.x = -width + Random.Range(0, radius_half);
				// Mathf.Min pulls a blade at exactly +width into the last column; e.g. with size
				// 10, x = 10.0 floors to 10, becomes column 9 and ground index 19, with delta 1.
				int column = Mathf.Min(Mathf.FloorToInt(point.x), _world.size - 1);
				float delta = point.x - column;
				int ground_index = column + _world.size;

				// adjust height
				point.y = ground.Height(ground_index);

				// translate points near obstacles
				float obstacle_distance = obstacles.DistanceClamped(point.x, point.y);
				float depth;
				// Within two units of an obstacle, lerp runs from 0 to 1 with distance and blends
				// scale, rotation and depth from the obstacle-side value to the far value; e.g.
				// distance 1 gives lerp 0.5. The scaled size is then clamped back into the normal
				// scale range.
				if (obstacle_distance < 2) {
					float lerp = obstacle_distance * 0.5f;
					scale = Mathf.Clamp(
						scale * Mathf.Lerp(
							obstacleScale.x, obstacleScale.y, lerp
						),
						this.scale.x, this.scale.y
					);
					_rotations[index] = Mathf.Lerp(obstacleRotation.x, obstacleRotation.y, lerp);
					depth = Mathf.Lerp(obstacleOffset.x, obstacleOffset.y, lerp);
				} else {
					// ignore rotation, uses default value
					_rotations[index] = 9999;
					depth = 0;
				}

				// adjust depth
				point.z = (scale - this.scale.x) * 2 + depth;

				// randomize rotation
				float tilt = 0;
				// Corner -1 allows only non-negative tilt and corner 1 only non-positive tilt;
				// near the inset edge the blade is lowered by up to cornerOffset to follow
				// Ground's lowered corner vertex, e.g. with inset 0.25 a blade at delta 0.1 on a
				// -1 corner drops 60% of cornerOffset.
				int corner = ground.Corner(ground_index);
				if (corner < 0) {
					tilt = Random.Range(0, rotation.y);
					if (delta <= Ground.CornerInset) point.y -= Mathf.Lerp(0, ground.cornerOffset, (Ground.CornerInset - delta) / Ground.CornerInset);
				} else if (corner > 0) {
					tilt = Random.Range(rotation.x, 0);
					if (delta >= Ground.CornerInset) point.y -= Mathf.Lerp(0, ground.cornerOffset, (delta - Ground.CornerInset) / Ground.CornerInset);
				} else tilt = Random.Range(rotation.x, rotation.y);

				_transforms[index] = Matrix4x4.TRS(
					point,
					Quaternion.AngleAxis(tilt, Vector3.forward),
					Vector3.one * scale
				);
				// ground_index is always in range because point.x is clamped to the strip width
				// and a blade on its right edge counts to the last column.
				_grassDensity[ground_index]++;
				_colors[index] = colors[color];
				index++;
			}
		}

		// update properties
		_materialProperties.SetVectorArray(_varColors, _colors);
		// Colors and rotations reach the shader by blade index, so these arrays must stay parallel
		// to _transforms.
		_materialProperties.SetFloatArray(_varRotation, _rotations);
	}

	public void Configure(World world) {
		// cache quality setting
		QualityLevel quality = Settings.Instance.RenderQuality;
		_world = world;
		_quality = (int) quality;

		// allocate space
		if (Platform.IsMobilePlatform()) _foliageCount = foliageCountMobile[_quality];
		else _foliageCount = foliageCount[_quality];
		// All per-blade arrays share the length _foliageCount, which is also the number of
		// instances LateUpdate draws from _transforms.
		_transforms = new Matrix4x4[_foliageCount];
		_colors = new Vector4[_foliageCount];
		_rotations = new float[_foliageCount];
		_mesh = mesh[_quality];

		// set the material
		if (quality == QualityLevel.Low) _renderParams.material = materialLow;
		else _renderParams.material = materialNormal;

		// the density array is for each column, and cached to allow other classes to query
		_grassDensity = new int[world.size * 2];
	}

	//####################################################################################
	// private functions
	//####################################################################################

	private void LateUpdate() {
		// set the property block variables that will remain constant during rendering
		_materialProperties.SetFloat(_varWorldOffset, transform.position.x);
		// The three components of ColliderInfo are passed to the shader as offset, height and
		// crush size.
		Vector3 crush = _world.ColliderInfo;
		_materialProperties.SetFloat(_varOffset, crush.x);
		_materialProperties.SetFloat(_varHeight, crush.y);
		_materialProperties.SetFloat(_varCrushSize, crush.z);
		Graphics.RenderMeshInstanced(
			_renderParams, _mesh, 0, _transforms
		);
	}

	private void Awake() {
		_materialProperties = new MaterialPropertyBlock();
		_renderParams = new RenderParams(materialNormal);
		_renderParams.matProps = _materialProperties;
		_renderParams.shadowCastingMode = ShadowCastingMode.Off;
		_renderParams.layer = gameObject.layer;

		// cache the value rather than using the string wherever I want to use this property
		_varColors = Shader.PropertyToID("_Colors");
		_varCrushSize = Shader.PropertyToID("_CrushSize");
		_varHeight = Shader.PropertyToID("_Height");
		_varOffset = Shader.PropertyToID("_Offset");
		_varWorldOffset = Shader.PropertyToID("_WorldOffset");
		_varRotation = Shader.PropertyToID("_Rotations");
	}

}
