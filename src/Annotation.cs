/*
 * Hides a tutorial hint once it scrolls left of offset or, when timeout is positive, once its
 * countdown from Start runs out; either way it advances Settings.TutorialStep past step and never
 * lowers it.
 */
using UnityEngine;

public class Annotation : MonoBehaviour {
	public float offset;
	public float timeout;
	public int step;


	private float _timer;


	void Update() {
		if (transform.position.x < offset) {
			gameObject.SetActive(false);
			Settings settings = Settings.Instance;
			// adjust tutorial step
			if (settings.TutorialStep <= step) settings.TutorialStep = step + 1;
		}
		// check timeout
		if (timeout > 0) {
			_timer -= Time.deltaTime;
			if (_timer < 0) {
				gameObject.SetActive(false);
				Settings settings = Settings.Instance;
				// adjust tutorial step
				if (settings.TutorialStep <= step) settings.TutorialStep = step + 1;
			}
		}
	}

	void Start() {
		_timer = timeout;
	}

}
