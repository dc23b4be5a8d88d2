/*
 * Holds references to the text fields, background and transform of one score row.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScoreRowUI : MonoBehaviour
{
    public TextMeshProUGUI rank;
    public TextMeshProUGUI heading;
    public TextMeshProUGUI score;
    public Image background;
    public RectTransform rectTransform;
}
