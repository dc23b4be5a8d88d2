/*
 * Holds one terrain block's generators and its jump particle effects. Configure hands the World to
 * every generator. Generate then builds ground, obstacles, optional pickups, grass and decorations
 * in that order, yielding a frame after each stage so a coroutine can spread the work; later
 * stages read the ground and obstacles already built. Jump scales a particle burst by a density
 * value, and Reset puts the block back where Awake found it and stops its particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {

	//####################################################################################
	// components
	//####################################################################################
	
	[Header("Components")]
	public Decorations decorations;
	public Grass grass;
	public Ground ground;
	public Obstacles obstacles;
	public Pickups pickups;
	
	[Header("Particles")]
	public ParticleSystem rain;
	public JumpEffect[] jumpEffects;
	
	//####################################################################################
	// public functions
	//####################################################################################

	public void Jump(Vector3 position, int index, int density) {
		// With attenuate set, density maps linearly from the density range onto the count range;
		// e.g. density range 2..6, count range 10..30 and density 4 give lerp (4-2)*0.25 = 0.5 and
		// a burst of 20 particles.
		if (jumpEffects[index].attenuate) {
			float lerp = 0;
			if (density >= jumpEffects[index].density.y) lerp = 1;
			else if (density <= jumpEffects[index].density.x) lerp = 0;
			else {
				density -= jumpEffects[index].density.x;
				lerp = density * _particleDivisors[index];
			}

			_particleBursts[index].count = Mathf.FloorToInt(
				Mathf.Lerp(
					jumpEffects[index].count.x,
					jumpEffects[index].count.y,
					lerp
				)
			);
			// The burst is a struct, so the changed copy must be set back on slot 0 of the
			// system's emission for the new count to take effect.
			jumpEffects[index].system.emission.SetBurst(0, _particleBursts[index]);
		}
		jumpEffects[index].system.transform.position = position;
		jumpEffects[index].system.Play();
	}

	public IEnumerator Generate(Block previous, int block_num, bool generate_pickups, int tutorial) {
		// ground is the foundation for all decorations
		// tutorial is a status variable set by ground so is required even for obstacles, pickups and decorations
		if (previous) ground.Generate(previous.ground, block_num, tutorial);
		else ground.Generate(null, block_num, tutorial);
		yield return null;
		// obstacles build off the ground
		obstacles.Generate(ground, block_num, tutorial);
		yield return null;
		// pickups build off the ground and obstacles
		if (generate_pickups) {
			pickups.Generate(ground, obstacles, block_num, tutorial);
			yield return null;
		}
		// grass build off the ground and obstacles
		grass.Generate(ground, obstacles);
		yield return null;
		// decorations build off the ground
		decorations.Generate(ground);
		yield return null;
	}

	public void Configure(World world) {
		ground.Configure(world);
		obstacles.Configure(world);
		pickups.Configure(world);
		grass.Configure(world);
		decorations.Configure(world);
	}

	public void Reset() {
		transform.position = _initialPosition;
		rain.Stop();
		for (int index=0;index<jumpEffects.Length;index++) {
			jumpEffects[index].system.Stop();
		}
	}

	//####################################################################################
	// members
	//####################################################################################

	private Vector3 _initialPosition;
	private float[] _particleDivisors;
	private ParticleSystem.Burst[] _particleBursts;

	//####################################################################################
	// private functions
	//####################################################################################

	private void Awake() {
		// initialize members
		_initialPosition = transform.position;
		_particleDivisors = new float[jumpEffects.Length];
		_particleBursts = new ParticleSystem.Burst[jumpEffects.Length];
		for (int index=0;index<jumpEffects.Length;index++) {
			float divisor = jumpEffects[index].density.y - jumpEffects[index].density.x;
			// The reciprocal of each density range width is cached so Jump multiplies instead of
			// dividing; e.g. range 2..6 stores 0.25.
			_particleDivisors[index] = 1f / divisor;
		}
	}

}
