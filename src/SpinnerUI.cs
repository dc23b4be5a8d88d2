/*
 * Rotates the spinner about Z at speed degrees per second, wrapping the accumulated angle after
 * 360.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinnerUI : MonoBehaviour
{
    public RectTransform spinner;
    public float speed;

    float _degrees;

    void Update()
    {
        _degrees += Time.deltaTime * speed;
        if (_degrees > 360)
        {
            _degrees -= 360;
        }
        spinner.rotation = Quaternion.Euler(0, 0, _degrees);
    }

    void Awake()
    {
        _degrees = 0;
    }
}
