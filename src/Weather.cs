/*
 * Blends the sun, ambient light, sky colours, fog and rain sound between a clear and a rainy look.
 * Reset applies one look at once and picks fog and sky materials by render quality. Tick, called
 * each frame, leaves the weather alone for duration seconds, then each frame flips it with
 * probability changeChance and returns true on that frame. Following Ticks blend every value over
 * transitionTime seconds.
 */
using UnityEngine;

public class Weather : MonoBehaviour
{
    [Header("Components")]
    public Light sun;
    public MeshRenderer fog;
    public MeshRenderer sky;
    public AudioSource rainSource;
    public Material[] fogMaterials;
    public Material[] skyMaterials;

    [Header("Duration")]
    public float duration;
    public float transitionTime;
    public float changeChance;

    [Header("Sounds")]
    public AudioClip[] rainySounds;

    [Header("Clear")]
    public Color clearTop;
    public Color clearBottom;
    public Color clearSun;
    public Color clearClouds;
    public Color clearAmbient;
    public Color clearBackdrop;
    public float clearBrightness;
    public float clearTemperature;
    public float clearFog;

    [Header("Rainy")]
    public Color rainyTop;
    public Color rainyBottom;
    public Color rainySun;
    public Color rainyClouds;
    public Color rainyAmbient;
    public Color rainyBackdrop;
    public float rainyBrightness;
    public float rainyTemperature;
    public float rainyFog;
    public float rainyVolume;

    Settings _settings;
    float _time;
    /// <summary>
    /// Seconds into the current blend, held at transitionTime when no blend is running.
    /// </summary>
    float _transition;
    bool _rainy;

    Material[] _fogMaterials;
    Material[] _skyMaterials;

    int _varTopColor;
    int _varBottomColor;
    int _varSunColor;
    int _varCloudColor;
    int _varBackdropColor;
    int _varAlphaScale;
    int _varHeight;
    
	public bool Rainy 
    {
		get 
        {
			return _rainy;
		}
	}
    public void Reset(bool rainy)
    {
        _rainy = rainy;
        // Setting _transition to transitionTime marks the look as settled, so Tick starts counting
        // toward the next change.
        _transition = transitionTime;
        _time = 0;

        // The material index is the quality value, moved up one on non-mobile platforms unless
        // quality is already High; both material arrays need an entry at that index.
        int mode = (int)_settings.RenderQuality;
        if(!Platform.IsMobilePlatform() && _settings.RenderQuality != QualityLevel.High)
        {
            mode++;
        }

        // These are the copies made in Awake, so the fog alpha written through sharedMaterial
        // changes the copy rather than the project asset.
        fog.sharedMaterial = _fogMaterials[mode];
        sky.sharedMaterial = _skyMaterials[mode];
        
        if(_rainy)
        {
            sun.intensity = rainyBrightness;
            sun.colorTemperature = rainyTemperature;
            RenderSettings.ambientLight = rainyAmbient;

            sky.material.SetColor(_varTopColor, rainyTop);
            sky.material.SetColor(_varBottomColor, rainyBottom);
            sky.material.SetColor(_varSunColor, rainySun);
            sky.material.SetColor(_varCloudColor, rainyClouds);
            sky.material.SetColor(_varBackdropColor, rainyBackdrop);

            fog.sharedMaterial.SetFloat(_varAlphaScale, rainyFog);
            fog.gameObject.SetActive(true);
            if(_settings.Sound == SoundLevel.Full)
            {
                rainSource.clip = rainySounds[Random.Range(0, rainySounds.Length)];
                rainSource.volume = rainyVolume;
                rainSource.Play();
            }
        }
        else
        {
            sun.intensity = clearBrightness;
            sun.colorTemperature = clearTemperature;
            RenderSettings.ambientLight = clearAmbient;

            sky.material.SetColor(_varTopColor, clearTop);
            sky.material.SetColor(_varBottomColor, clearBottom);
            sky.material.SetColor(_varSunColor, clearSun);
            sky.material.SetColor(_varCloudColor, clearClouds);
            sky.material.SetColor(_varBackdropColor, clearBackdrop);

            fog.sharedMaterial.SetFloat(_varAlphaScale, clearFog);
            fog.gameObject.SetActive(false);
            rainSource.clip = null;
            rainSource.Stop();
        }
    }
    public bool Tick(float player_height)
    {       
        _time += Time.deltaTime;        
        
        // player_height reaches the sky shader every frame, even while the weather is settled.
        sky.material.SetFloat(_varHeight, player_height);

        // While settled, nothing else changes until duration passes; after that each frame rolls
        // changeChance, so the wait depends on frame rate. Example: changeChance 0.01 at 60 frames
        // per second flips after about 1.7 seconds on average.
        if(_transition >= transitionTime)
        {
            if(_time < duration)
            {
                return false;
            }
            if(Random.value < changeChance)
            {
                _time = 0;
                _transition = 0;
                _rainy = !_rainy;

                // Turning rainy shows the fog and starts rain at volume 0 for the blend to raise;
                // turning clear keeps both until the blend finishes.
                if(_rainy)
                {
                    fog.gameObject.SetActive(true);
                    if(_settings.Sound == SoundLevel.Full)
                    {
                        rainSource.clip = rainySounds[Random.Range(0, rainySounds.Length)];
                        rainSource.volume = 0;
                        rainSource.Play();
                    }
                }

                // The flip frame returns before blending, so the blend starts on the next Tick.
                return true;
            }
        }
        else
        {
            _transition += Time.deltaTime;
            if(_transition >= transitionTime)
            {
                _transition = transitionTime;
                if(!_rainy)
                {
                    fog.gameObject.SetActive(false);
                    rainSource.clip = null;
                    rainSource.Stop();
                }
            }
        }

        // value is 0 for the clear look and 1 for rainy. Example: halfway through turning clear,
        // the ratio is 0.5 and value becomes 1 - 0.5 = 0.5; at the start of clearing it is 1, full
        // rain.
        float value = _transition / transitionTime;
        if(!_rainy)
        {
            value = 1.0f-value;
        }

        sun.intensity = Mathf.Lerp(clearBrightness, rainyBrightness, value);
        sun.colorTemperature = Mathf.Lerp(clearTemperature, rainyTemperature, value);
        RenderSettings.ambientLight = Color.Lerp(clearAmbient, rainyAmbient, value);

        sky.material.SetColor(_varTopColor, Color.Lerp(clearTop, rainyTop, value));
        sky.material.SetColor(_varBottomColor, Color.Lerp(clearBottom, rainyBottom, value));
        sky.material.SetColor(_varSunColor, Color.Lerp(clearSun, rainySun, value));
        sky.material.SetColor(_varCloudColor, Color.Lerp(clearClouds, rainyClouds, value));
        sky.material.SetColor(_varBackdropColor, Color.Lerp(clearBackdrop, rainyBackdrop, value));

        fog.sharedMaterial.SetFloat(_varAlphaScale, Mathf.Lerp(clearFog, rainyFog, value));
        // Rain volume follows the blend, reaching rainyVolume when fully rainy.
        rainSource.volume = value * rainyVolume;
        return false;
    }
    void Awake()
    {
        _varTopColor = Shader.PropertyToID("_SkyTopColor");
        _varBottomColor = Shader.PropertyToID("_SkyBottomColor");
        _varSunColor = Shader.PropertyToID("_SunColor");
        _varCloudColor = Shader.PropertyToID("_CloudColor");
        _varBackdropColor = Shader.PropertyToID("_BackdropColor");
        _varAlphaScale = Shader.PropertyToID("_AlphaScale");
        _varHeight = Shader.PropertyToID("_Height");

        _settings = Settings.Instance;
       
        // Fog and sky materials are copied here so runtime changes affect only these copies.
        _fogMaterials = new Material[fogMaterials.Length];
        for(int i=0;i<fogMaterials.Length;i++)
        {
            _fogMaterials[i] = new Material(fogMaterials[i]);
        }

        _skyMaterials = new Material[skyMaterials.Length];
        for(int i=0;i<skyMaterials.Length;i++)
        {
            _skyMaterials[i] = new Material(skyMaterials[i]);
        }
    }
}
