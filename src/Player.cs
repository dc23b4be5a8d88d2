/*
 * Runs the player through a run. Tick advances one frame and returns false when the run ends: a
 * hit stored by OnTriggerEnter, fuel running out, or a wall ahead too tall to clear. Pickups
 * handled in OnTriggerEnter add fuel, shield time and score, and drive a fuel-pickup streak whose
 * pending skip Tick times out. Awake must run before Reset, which uses the cached settings and
 * shader IDs, and Configure must supply the World before the first jump.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    [Header("Fuel")]
    public int initialFuel;
    public int maximumFuel;
    public int jumpCost;
    public int moveCost;

    [Header("Mesh")]
    public float rotationSpeed;
    public MeshRenderer rotationMesh;
    public MeshRenderer shieldMesh;
    public ParticleSystem crashParticles;

    [Header("Interaction")]
    public Vector3 initialPosition;
    public float jumpVelocity;    
    public float jumpGravity;
    public float jumpBuffer;
    public float obstacleBuffer;
    public float cliffBuffer;    
    /// <summary>
    /// Remaining-shield thresholds in seconds, read in order as the shield runs down: each one
    /// crossed advances the index and flips the glow. Reset reads entry 0, so the array must not be
    /// empty.
    /// </summary>
    public float[] shieldFlickerTime;
    public AudioClip shieldFlickerSound;
    public AudioClip shieldEndSound;
    [ColorUsage(true, true)]
    public Color shieldColor;
    /// <summary>
    /// Seconds that a skipped fuel pickup stays collectable for a double streak step; Tick counts
    /// this down in _mangoWaitTime.
    /// </summary>
    public float mangoDoubleTime;
    
    [Header("Sounds")]
    public AudioClip[] audioJumpUp;
    public AudioClip[] audioJumpAir;
    public AudioClip[] audioJumpLand;    
    public AudioClip[] audioCrash;
    public AudioClip audioStart;

    World _world;
    PointerEventData _eventPointer;
    List<RaycastResult> _eventList;
    Vector3 _position;
    float _velocity;
    /// <summary>
    /// Jumps left: 2 on the ground, 1 after the ground jump, 0 after the air jump; landing restores
    /// 2.
    /// </summary>
    int _jumps;
    int _fuel;
    float _shield;
    float _shieldStreak;
    float _shieldAntiStreak;
    float _shieldFlickerNext;
    int _shieldFlickerIndex;
    bool _shieldFlickerValue;
    float _fuelTimer;
    float _rotation;
    float _score;
    int _mangoCount;
    int _shieldCount;
    int _mangoStreak;
    /// <summary>
    /// Counter of the last fuel pickup counted in the streak, or -1 when there is none.
    /// </summary>
    int _mangoLast;
    /// <summary>
    /// Counter of a skipped fuel pickup that can still complete a double step; 0 or -1 means none
    /// is pending.
    /// </summary>
    int _mangoWait;
    float _mangoWaitTime;

    AudioSource _audioSource;
    /// <summary>
    /// Obstacle hit, set by OnTriggerEnter; the next Tick plays the crash and ends the run.
    /// </summary>
    GameObject _collision;

    Settings _settings;
    int _varColor;
    int _varEmission;
    int _varProjected;

    public float Fuel
    {
        get
        {
            return _fuel;
        }
    }
    public int Score
    {
        get
        {
            return (int)_score;
        }
    }
    public int MangoCount
    {
        get
        {
            return _mangoCount;
        }
    }
    public int ShieldCount
    {
        get
        {
            return _shieldCount;
        }
    }
    public int MangoStreak
    {
        get
        {
            return _mangoStreak;
        }
    }
    /// <summary>
    /// Breaks the fuel streak and cancels any pending skip when a fuel-carrying pickup is missed;
    /// pickups with no fuel leave the streak alone.
    /// </summary>
    public void MissedPickup(Pickup pickup)
    {
        if(pickup.fuel > 0)
        {
            _mangoWait = 0;
            _mangoWaitTime = 0;
            _mangoStreak = 0;
            _mangoLast = -1;
        }
    }
    /// <summary>
    /// center_height is the ground under the player, front_height the ground ahead, and speed only
    /// scales the visual spin.
    /// </summary>
    public bool Tick(float center_height, float front_height, float speed)
    {
        // If the skipped pickup is not collected within mangoDoubleTime, the streak falls back to
        // 1 and no last pickup is remembered.
        if(_mangoWait > 0 && _mangoWaitTime > 0)
        {
            _mangoWaitTime -= Time.deltaTime;
            if(_mangoWaitTime < 0)
            {
                _mangoWait = 0;
                _mangoStreak = 1;
                _mangoLast = -1;
            }
        }

        if(_shield > 0)
        {
            _shield -= Time.deltaTime;
            float shieldStreak = _shieldStreak + Time.deltaTime;
            Platform.ReportShieldStreak(_shieldStreak, shieldStreak);
            _shieldStreak = shieldStreak;
            if(_shield <= 0)
            {
                _shield = 0;
                _shieldStreak = 0;
                shieldMesh.gameObject.SetActive(false);
            }
            else if(_shield < _shieldFlickerNext)
            {
                _shieldFlickerIndex++;
                _shieldFlickerNext = shieldFlickerTime[_shieldFlickerIndex];
                _shieldFlickerValue = !_shieldFlickerValue;

                if(_settings.Sound != SoundLevel.None)
                {
                    if(_shieldFlickerIndex >= shieldFlickerTime.Length - 1)
                    {                    
                        _audioSource.PlayOneShot(shieldEndSound, 0.8f);
                    }
                    else if(_shieldFlickerValue)
                    {
                        _audioSource.PlayOneShot(shieldFlickerSound, 0.8f);
                    }
                }

                if(_shieldFlickerValue)
                {
                    shieldMesh.material.SetColor(_varEmission, shieldColor);
                }
                else
                {                    
                    shieldMesh.material.SetColor(_varEmission, Color.black);
                }
            }
        }
        else
        {
            _shieldAntiStreak += Time.deltaTime;
            if(_shieldAntiStreak >= 60.0f)
            {
                Platform.ReportAchievement(AchievementType.NoShield);
            }
        }

        // A recorded hit is handled before score, fuel and movement, so the crashing frame earns
        // nothing; the particles aim from the player toward the obstacle, flattened to the XY
        // plane.
        if(_collision != null)
        {
            if(_settings.Sound != SoundLevel.None)
            {
                _audioSource.PlayOneShot(audioCrash[Random.Range(0, audioCrash.Length)], 0.8f);
            }

            if(_settings.RenderQuality != QualityLevel.Low)
            {
                Vector3 look = _collision.transform.position - transform.position;
                look.z = 0;
                crashParticles.transform.rotation = Quaternion.LookRotation(look);
                crashParticles.Play();
            }

            return false;
        }

        float newScore = _score + Time.deltaTime;
        Platform.ReportScore((int)_score, (int)newScore);
        _score = newScore;

        _rotation += Time.deltaTime * rotationSpeed * speed;
        if(_rotation >= 360)
        {
            _rotation -= 360;
        }
        rotationMesh.gameObject.transform.rotation = Quaternion.AngleAxis(-_rotation, Vector3.forward);

        // Fuel is charged moveCost once the timer passes one second, and the timer restarts at 0,
        // dropping the overshoot. Example: initialFuel 10 and moveCost 1 end the run after about
        // 10 seconds without pickups.
        _fuelTimer += Time.deltaTime;
        if(_fuelTimer > 1)
        {
            _fuel -= moveCost;
            _fuelTimer = 0;
            if(_fuel <= 0)
            {
                return false;
            }
        }

        // A jump needs strictly more fuel than jumpCost, so it never drains the tank to zero;
        // input is only read when a jump is possible. The air jump gets three quarters of
        // jumpVelocity.
        if(_jumps > 0 && _fuel > jumpCost && JumpInput())
        {
            if(_jumps == 2)
            {
                _velocity = jumpVelocity;

                if(_settings.Sound == SoundLevel.Full)
                {
                    _audioSource.PlayOneShot(audioJumpUp[Random.Range(0, audioJumpUp.Length)], 0.3f);
                }
                _world.PlayJump(transform.position, 0);
            }
            else
            {
                _velocity = jumpVelocity * 0.75f;

                if(_settings.Sound != SoundLevel.None)
                {
                    _audioSource.PlayOneShot(audioJumpAir[Random.Range(0, audioJumpAir.Length)], 0.2f);
                }
                _world.PlayJump(transform.position, 1);
            }
            _jumps--;
            _fuel -= jumpCost;
        }

        // Once within jumpBuffer of the ground while falling, jumps refill to 2 before touchdown,
        // so a press just before landing gives a full jump; the landing sound plays only if a jump
        // had been spent.
        if(_position.y >= center_height)
        {
            _velocity -= jumpGravity * Time.deltaTime;
            _position.y += _velocity * Time.deltaTime;
            float buffer = _position.y - center_height;
            if(buffer < jumpBuffer && _velocity < 0)
            {
                if(_jumps < 2 && _settings.Sound == SoundLevel.Full)
                {
                    _audioSource.PlayOneShot(audioJumpLand[Random.Range(0, audioJumpLand.Length)], 0.25f);
                }
                _jumps = 2;
            }
            if(buffer < 0)
            {
                _position.y = center_height;
                _velocity = 0;
            }
        }
        else
        {
            // Below the ground, as when the terrain rises under the player, jumpGravity serves as
            // a climb rate until the player reaches the surface and regains both jumps.
            _position.y += jumpGravity * Time.deltaTime;
            if(_position.y >= center_height)
            {
                _position.y = center_height;
                _jumps = 2;
            }
        }

        // A wall ahead taller than cliffBuffer above the player ends the run; the particles face
        // right, toward the wall.
        if(front_height - _position.y > cliffBuffer)
        {
            if(_settings.Sound != SoundLevel.None)
            {
                _audioSource.PlayOneShot(audioCrash[Random.Range(0, audioCrash.Length)], 0.8f);
            }

            if(_settings.RenderQuality != QualityLevel.Low)
            {
                crashParticles.transform.rotation = Quaternion.LookRotation(Vector3.right);
                crashParticles.Play();
            }

            return false;
        }

        transform.position = _position;
        return true;
    }
    /// <summary>
    /// Counts a Space press or the start of the first touch. A touch over UI still counts unless a
    /// UI raycast hits something on layer 6.
    /// </summary>
    bool JumpInput()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            return true;
        }

        if(Input.touchCount == 0)
        {
            return false;
        }
        Touch touch = Input.GetTouch(0);
        if(touch.phase != TouchPhase.Began)
        {
            return false;
        }
        if(EventSystem.current.IsPointerOverGameObject(touch.fingerId))
        {
            _eventPointer.position = Input.mousePosition;
            EventSystem.current.RaycastAll(_eventPointer, _eventList);
            for(int i=0;i<_eventList.Count;i++)
            {
                if(_eventList[i].gameObject.layer == 6)
                {
                    return false;
                }
            }
            return true;
        }
        return true;
    }
    
    public void Configure(World world)
    {
        _world = world;
    }
    /// <summary>
    /// Starts a new run: clears fuel, shield, score and streak state, places the player at
    /// initialPosition, and recolours the spinning mesh from the chosen colour indices.
    /// </summary>
    public void Reset()
    {
        _velocity = 0;
        _jumps = 2;
        _fuel = initialFuel;
        _fuelTimer = 0;
        _shield = 0.0f;
        _shieldStreak = 0;
        _shieldAntiStreak = 0;
        _shieldFlickerIndex = 0;
        _shieldFlickerNext = shieldFlickerTime[0];
        _shieldFlickerValue = true;
        _rotation = 0;
        _score = 0;
        _collision = null;
        _mangoCount = 0;
        _shieldCount = 0;
        _mangoStreak = 0;
        _mangoWait = -1;
        _mangoLast = -1;

        shieldMesh.gameObject.SetActive(false);

        transform.position = _position = initialPosition;

        if(_settings.Sound != SoundLevel.None)
        {
            _audioSource.PlayOneShot(audioStart, 0.6f);
        }

        rotationMesh.material.SetColor(_varColor, Settings.ColorChoices[_settings.ColorBase]);
        rotationMesh.material.SetColor(_varProjected, Settings.ColorChoices[_settings.ColorHighlight]);

        crashParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    /// <summary>
    /// A collider with a Pickup is collected and released; any other collider is an obstacle
    /// recorded for the next Tick. One pickup can carry both fuel and shield.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        Pickup pickup = collider.GetComponent<Pickup>();
        if(pickup != null) 
        {
            if(pickup.fuel > 0)
            {
                if(_mangoCount == 0)
                {
                    Platform.ReportAchievement(AchievementType.FirstMango);
                }

                _fuel += pickup.fuel;
                if(_fuel > maximumFuel)
                {
                    _fuel = maximumFuel;
                }
                _mangoCount++;

                // A fuel pickup scores 2, or 3 when the streak before it is already 10 or more.
                float newscore = _score;
                if(_mangoStreak >= 10)
                {
                    newscore += 3;
                }
                else
                {
                    newscore += 2;
                }
                Platform.ReportScore((int)_score, (int)newscore);
                _score = newscore;

                // Example with _mangoLast 4: Counter 5 adds 1; Counter 6 instead marks 5 as
                // pending, and collecting 5 in time adds 2 and makes 6 the last; any other Counter
                // restarts the streak at 1, or at 2 if a skip was pending.
                if(_mangoCount == 1)
                {                    
                    _mangoStreak = 1;
                    _mangoLast = pickup.Counter;
                }
                else if(pickup.Counter == _mangoWait)
                {
                    Platform.ReportMangoStreak(_mangoStreak, _mangoStreak+2);
                    _mangoStreak += 2;
                    _mangoWait = -1;
                    _mangoLast = pickup.Counter+1;
                }
                else if(pickup.Counter == _mangoLast + 1)
                {
                    Platform.ReportMangoStreak(_mangoStreak, _mangoStreak+1);
                    _mangoStreak++;
                    _mangoWait = -1;
                    _mangoLast = pickup.Counter;
                }
                else if(pickup.Counter == _mangoLast + 2)
                {
                    _mangoWait = _mangoLast + 1;
                    _mangoWaitTime = mangoDoubleTime;
                }
                else
                {
                    if(_mangoWait > 0)
                    {
                        _mangoStreak = 2;
                    }
                    else
                    {
                        _mangoStreak = 1;
                    }
                    _mangoWait = -1;
                    _mangoLast = pickup.Counter;
                }
            }

            if(pickup.shield > 0)
            {
                if(_shieldCount == 0)
                {
                    Platform.ReportAchievement(AchievementType.FirstShield);
                }

                // Shield time adds up, and a new shield restarts the flicker sequence from its
                // first threshold with the glow lit; it also resets the no-shield timer and scores
                // 1.
                _shield += pickup.shield;
                _shieldAntiStreak = 0;
                _shieldCount++;

                float newscore = _score + 1;
                Platform.ReportScore((int)_score, (int)newscore);
                _score = newscore;

                shieldMesh.gameObject.SetActive(true);
                _shieldFlickerIndex = 0;
                _shieldFlickerNext = shieldFlickerTime[0];
                _shieldFlickerValue = true;
                shieldMesh.material.SetColor(_varEmission, shieldColor);
            }

            if(pickup.sounds.Length > 0 && _settings.Sound != SoundLevel.None)
            {
                _audioSource.PlayOneShot(pickup.sounds[Random.Range(0, pickup.sounds.Length)], 0.8f);
            }

            pickup.Release();
        }
        else
        {
            // Obstacles are ignored while shielded or when more than obstacleBuffer behind the
            // player. Example: player x 10, obstacle x 8.5 and obstacleBuffer 1 give 1.5 > 1, so
            // no crash.
            if(_shield > 0)
            {
                return;
            }

            if(transform.position.x - collider.transform.position.x > obstacleBuffer)
            {
                return;
            }

            _collision = collider.gameObject;
        }
    }

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _settings = Settings.Instance;
        _varColor = Shader.PropertyToID("_Color");
        _varEmission = Shader.PropertyToID("_EmissionColor");
        _varProjected = Shader.PropertyToID("_Projected");
        _eventPointer = new PointerEventData(EventSystem.current);
        _eventList = new List<RaycastResult>();
    }
}
