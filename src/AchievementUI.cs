using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour
{
	public ScrollRect scrollRect;
	public GameObject scrollContents;
	public GameObject rowPrefab;
	public float rowHeight;
	private AchievementRowUI[] _rows;
	private Achievement[] _achievements;

	/// <summary>
	/// ConfigureRows builds rows only on the first call. UpdateRows re-sorts and repositions them
	/// on every load.
	/// </summary>
	public void LoadAchievements()
	{
		// Only configure on first load
		ConfigureRows();

		// Always update rows
		UpdateRows();

		if (Platform.HasTouchInput)
			scrollRect.movementType = ScrollRect.MovementType.Elastic;
		else
			scrollRect.movementType = ScrollRect.MovementType.Clamped;
	}

	/// <summary>
	/// After a reset the rows are re-sorted and their progress refreshed.
	/// </summary>
	public void ButtonReset()
	{
		Platform.ResetAchievements();
		UpdateRows();
	}
	
	// Internal
	void ConfigureRows()
	{
		// A non-null _rows means the rows already exist. Awake clears it.
		if (_rows != null)
			return;

		// Make a copy, we'll sort them into the UI later
		_achievements = Platform.AchievementsCopy();
		
		// Create required rows
		_rows = new AchievementRowUI[_achievements.Length];
		
		// Create and store rows in UI
		Vector2 position = Vector2.zero;
		for (int i = 0; i < _achievements.Length; ++i)
		{
			Achievement a = _achievements[i];
			
			// Create instance and make scroll contents parent
			GameObject rowObject = Instantiate(rowPrefab);
			rowObject.transform.SetParent(scrollContents.transform);
			
			RectTransform r = rowObject.GetComponent<RectTransform>();
			r.offsetMin = Vector2.zero;
			r.offsetMax = new Vector2(0, rowHeight);
			r.anchoredPosition = position;
			r.localScale = Vector3.one;
			
			AchievementRowUI row = rowObject.GetComponent<AchievementRowUI>();
			row.Reset();
			row.title.text = a.Title;
			row.description.text = a.Description;
			row.icon.sprite = a.Image;

			// Store reference
			_rows[i] = row;

			// Move to next row position
			position.y -= rowHeight;
		}

		// Update scroll bounds
		RectTransform t = scrollContents.GetComponent<RectTransform>();
		// Content height is count × rowHeight, so the scroll view reaches the last row; 20 rows of
		// 80 give 1600.
		t.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _achievements.Length * rowHeight);
	}

	/// <summary>
	/// _rows keeps the order of the unsorted copy, where index equals AchievementType. That is why
	/// ConfigureRows must run before the first sort. Sorting moves row positions, never the _rows
	/// order.
	/// </summary>
	void UpdateRows()
	{
		// Sort achievement UI by progress + time
		System.Array.Sort(_achievements, Achievement.Compare);

		// Move UI rows so that they match with our achievements
		Vector2 p = Vector2.zero;
		for (int i = 0; i < _achievements.Length; ++i)
		{
			Achievement a = _achievements[i];

			// Row index corresponds to the achievement type so we don't need to search for it
			AchievementRowUI r = _rows[(int)a.Type];
			r.icon.sprite = a.Image;
			r.SetProgress(a.IsCompleted, (float)a.PercentCompleted, a.Time);

			// This row should be at this position in the UI
			RectTransform t = r.GetComponent<RectTransform>();
			// Row i sits at -rowHeight·i; with rowHeight 80, the third row (i = 2) sits at y =
			// -160.
			p.y = -rowHeight * i;
			t.anchoredPosition = p;
		}
	}

	void Awake()
	{
		// Rows are created on first load
		_rows = null;
		_achievements = null;
	}
}
