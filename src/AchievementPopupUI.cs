using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementPopupUI : MonoBehaviour, IAchievementHandler
{
	public Image icon;
	public TextMeshProUGUI title;
	public Image background;
	public Vector2 verticalRange;
	public float timeMax;
	public Vector2 timeVertical;
	private AudioSource _source;
	private RectTransform _transform;
	private Settings _settings;
	private Coroutine _coroutine;

	/// <summary>
	/// A new achievement stops any popup already running and restarts the slide from
	/// verticalRange.x, so popups replace each other and never queue.
	/// </summary>
	public void AchievementCompleted(Achievement achievement)
	{
		// End coroutine if necessary
		if (_coroutine != null)
			StopCoroutine(_coroutine);

		// Start new popup
		_coroutine = StartCoroutine(PopupAnimation());
		
		// Show the achievement details
		icon.sprite = achievement.Image;
		title.text = achievement.Title;
		
		// Play popup sound
		if (_settings.Sound != SoundLevel.None)
			_source.Play();
	}
	
	// Internal
	System.Collections.IEnumerator PopupAnimation()
	{
		float time = 0;
		Vector2 position = Vector2.zero;

		// Start below the screen
		position.y = verticalRange.x;

		// Move up
		while (true)
		{
			// Time is added before the check, so the loop leaves on the first frame past
			// timeVertical.x, and the snap below sets the exact top height.
			time += Time.deltaTime;
			if (time > timeVertical.x)
				break;

			// With timeVertical.x of 0.5, a time of 0.25 gives t = 0.5, halfway between the two
			// heights.
			float t = time / timeVertical.x;
			position.y = Mathf.Lerp(verticalRange.x, verticalRange.y, t);
			_transform.anchoredPosition = position;

			yield return null;
		}

		// End at the top
		position.y = verticalRange.y;
		_transform.anchoredPosition = position;

		// Delay at max height
		time = 0;
		while (time < timeMax)
		{
			time += Time.deltaTime;
			yield return null;
		}

		// Move back down
		time = 0;
		while (true)
		{
			time += Time.deltaTime;
			if (time > timeVertical.y)
				break;

			float t = time / timeVertical.y;
			position.y = Mathf.Lerp(verticalRange.y, verticalRange.x, t);
			_transform.anchoredPosition = position;

			yield return null;
		}

		// End below screen
		position.y = verticalRange.x;
		_transform.anchoredPosition = position;

		// Finished
		_coroutine = null;
	}

	/// <summary>
	/// Needs an AudioSource and a RectTransform on this object. The popup starts parked at
	/// verticalRange.x until the first achievement.
	/// </summary>
	void Awake()
	{
		_source = GetComponent<AudioSource>();
		_transform = GetComponent<RectTransform>();
		_settings = Settings.Instance;

		// Reset position
		Vector2 p = Vector2.zero;
		p.y = verticalRange.x;
		_transform.anchoredPosition = p;

		// No animation started yet
		_coroutine = null;
	}
}
