/*
 * Fills one row of the achievement list: the caller sets the text and icon, while Reset and
 * SetProgress switch the progress bar and unlock date on or off so that a reused row never shows
 * stale indicators.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementRowUI : MonoBehaviour
{
	public Image icon;
	public TextMeshProUGUI title;
	public TextMeshProUGUI description;
	public TextMeshProUGUI date;
	public Image progressFrame;
	public Image progressFill;
	public TextMeshProUGUI progressText;
	public bool hasImage;

	public void Reset()
	{
		// Make sure progress indicators are off
		progressFrame.gameObject.SetActive(false);
		date.gameObject.SetActive(false);
	}

	public void SetProgress(bool complete, float progress, System.DateTime update)
	{
		// Update progress bar
		if (complete || progress >= 100.0f || progress <= 0.0f)
		{
			progressFrame.gameObject.SetActive(false);
		}
		else
		{
			progressFrame.gameObject.SetActive(true);
			progressFill.fillAmount = progress / 100.0f;
			progressText.text = string.Format("{0}%", (int)progress);
		}

		// Update unlock date
		if (complete)
		{
			date.gameObject.SetActive(true);
			date.text = string.Format("Unlocked: {0:MMM d, yyyy}", update);
		}
		else
		{
			date.gameObject.SetActive(false);
		}
	}
}
