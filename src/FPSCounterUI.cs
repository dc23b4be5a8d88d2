/*
 * Shows a frames-per-second readout averaged over a ring of recent samples, using number strings
 * built once in Awake so Update assigns cached text instead of formatting every frame.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class FPSCounterUI : MonoBehaviour
{
    public int averageFromAmount = 30;
    public int cacheNumbersAmount = 500;

    private Dictionary<int, string> _cachedNumberStrings;
    private string _cachedNumberOverflow;
    private int[] _frameRateSamples;
    private int _averageCounter;
    private TextMeshProUGUI _text;

    private void Update()
    {
        // Overwrites the oldest sample; with 30 in the ring, the first 29 frames average against
        // zeros and read low.
        _frameRateSamples[_averageCounter] = Mathf.RoundToInt(1.0f / Time.smoothDeltaTime);

        float average = 0.0f;
        for (int x = 0; x < averageFromAmount; x++)
        {
            average += _frameRateSamples[x];
        }
        // The mean is rounded to a whole number so it can key the cache; e.g. samples summing to
        // 1795 over 30 give 59.83, shown as 60.
        average = Mathf.RoundToInt(average / averageFromAmount);
        _averageCounter = (_averageCounter + 1) % averageFromAmount;

        // Averages at or above cacheNumbersAmount, 500 by default, show the fixed overflow text
        // ">500", since the cache only holds keys 0 to 499.
        if (average >= cacheNumbersAmount)
        {
            _text.text = _cachedNumberOverflow;
        }
        else if (average >= 0)
        {
            _text.text = _cachedNumberStrings[(int)average];
        }
        else
        {
            _text.text = "fps: < 0";
        }
    }

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
        _cachedNumberStrings = new Dictionary<int, string>();

        for (int x = 0; x < cacheNumbersAmount; x++)
        {
            _cachedNumberStrings[x] = string.Format("{0}", x);
        }

        _cachedNumberOverflow = string.Format(">{0}", cacheNumbersAmount);
        _frameRateSamples = new int[averageFromAmount];
    }
}
