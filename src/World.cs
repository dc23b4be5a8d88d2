/*
 * Runs a scrolling run across a fixed set of ground blocks that move left at a growing speed. A
 * block that scrolls off the left wraps to the right and is regenerated from a neighbouring block.
 * Each frame Update handles pause and game-over input, moves an optional critter along the ground,
 * ticks the player, weather and UI, then scrolls the blocks. Height and PlayJump map a world x to
 * the block covering it and to a column inside that block. Awake sets up state that Start uses:
 * Start fills the per-prefab object pools, configures blocks, UI and player, and calls Reset to
 * begin a run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class World : MonoBehaviour
{
        [Header("Geometry")]
        public int size;

        public float speed;

        /// <summary>
        /// Added to the current speed each time a block wraps, and itself raised by
        /// speedAcceleration. With speed 5, velocity 0.1 and acceleration 0.01, three wraps give
        /// 5.1, 5.21 and 5.33.
        /// </summary>
        public float speedVelocity;

        public float speedAcceleration;

        [Header("Components")]
        public GameUI gameUI;

        public Player player;

        public Weather weather;

        public Block[] blocks;

        public Volume volume;

        [Header("Prefabs")]
        public GameObject[] prefabs;

        public int prefabPoolSize;

        [Header("Critter")]
        public GameObject critter;

        public ParticleSystem critterParticles;

        public GameObject[] critterCarry;

        /// <summary>
        /// Added to ground height to give the critter's resting height.
        /// </summary>
        public float critterOffset;

        public float critterChance;

        public float critterDelay;

        /// <summary>
        /// Seconds the critter must live before rising ground can shift it in depth or remove it.
        /// </summary>
        public float critterMinimum;

        public float critterFade;

        public Vector2 critterDepthRange;

        public Vector2 critterSpawnRange;

        public Vector2 critterSpeedRange;

        [Header("Configuration")]
        public bool generatePickups;

        public bool showTutorial;

        /// <summary>
        /// Seconds after game over before Space can restart.
        /// </summary>
        public float replayTimeout;

        private Settings _settings;

        private Vignette _vignette;

        private Bloom _bloom;

        /// <summary>
        /// Block positions are kept here and written to the transforms each frame in UpdateBlocks.
        /// </summary>
        private Vector3[] _blockOffsets;

        private float _blockWidth;

        private int _numBlocks;

        private float _currentSpeed;

        private float _currentSpeedVelocity;

        private float _time;

        private float _replayTimer;

        /// <summary>
        /// Exposed as ColliderInfo: x and y give a position and z a clamped extent. Each frame it
        /// is reset to 0, 999 and 2, then set from the critter, then overwritten from the player
        /// whenever a player exists.
        /// </summary>
        private Vector3 _colliderInfo;

        private float _critterSpeed;

        private float _critterFall;

        private float _critterTimeout;

        private float _critterLife;

        /// <summary>
        /// The carry choice of the last critter; Reset sets it to -1 so the first critter may take
        /// any choice.
        /// </summary>
        private int _critterIndex;

        private bool _hasCritter;

        private WorldState _state;

        private List<GameObject> _annotations;

        private Dictionary<GameObject, CountedPool> _pools;

        public Vector3 ColliderInfo => _colliderInfo;

        /// <summary>
        /// The pool's count rises on every allocation and is not lowered on release, so it works as
        /// a running serial number stored in the instance. The prefab is stored so PoolRelease can
        /// find the right pool.
        /// </summary>
        public PoolInstance PoolAllocate(GameObject prefab)
        {
            var pool = PrefabPool(prefab);
            pool.count++;

            var instance = default(PoolInstance);
            instance.count = pool.count;
            instance.prefab = prefab;
            instance.instance = pool.pool.Get();
            return instance;
        }

        public void PoolRelease(PoolInstance instance)
        {
            // A default PoolInstance has no instance, so releasing one that was never allocated
            // does nothing. A prefab that was never pooled would make the dictionary lookup throw.
            if (instance.instance == null)
            {
                return;
            }

            _pools[instance.prefab].pool.Release(instance.instance);
        }

        /// <summary>
        /// Annotations are destroyed and forgotten on the next Reset.
        /// </summary>
        public void AddAnnotation(GameObject annotation)
        {
            _annotations.Add(annotation);
        }

        public void Reset()
        {
            // With the tutorial off, 9999 keeps the tutorial < 4 check below false.
            int tutorial = showTutorial ? _settings.TutorialStep : 9999;
            _currentSpeed = speed;
            _currentSpeedVelocity = speedVelocity;
            if (tutorial < 4)
            {
                // The first tutorial steps run 0.75 slower.
                _currentSpeed -= 0.75f;
            }

            _time = 0f;
            _state = WorldState.Playing;
            _colliderInfo.x = 0f;
            _colliderInfo.y = 999f;
            _colliderInfo.z = 2.0f;
            if (critter != null)
            {
                critter.SetActive(false);
            }

            _hasCritter = false;
            _critterTimeout = 0f;
            _critterIndex = -1;
            for (int i = 0; i < _annotations.Count; i++)
            {
                Destroy(_annotations[i]);
            }

            _annotations.Clear();
            for (int j = 0; j < blocks.Length; j++)
            {
                blocks[j].Reset();
                if (j == 0)
                {
                    // Block 0 is generated without a predecessor and each later block from the one
                    // before it. Generation runs as a coroutine, so it may finish on later frames.
                    StartCoroutine(blocks[j].Generate(null, 0, generatePickups, tutorial));
                }
                else
                {
                    StartCoroutine(blocks[j].Generate(blocks[j - 1], 1, generatePickups, tutorial));
                }

                // Offsets are read back from the transforms so scrolling continues from where the
                // blocks now stand.
                _blockOffsets[j] = blocks[j].transform.position;
            }

            // Blocks 0 and 1 were generated with indices 0 and 1; a recycle raises the count
            // before generating, so the first recycled block gets index 3.
            _numBlocks = 2;
            if (player != null)
            {
                player.Reset();
                gameUI.ShowGameUI();
            }

            weather.Reset(rainy: false);
            if (_bloom)
            {
                // Bloom is off at Low quality. On mobile the vignette is shown only at High
                // quality; elsewhere it is always on.
                _bloom.active = _settings.RenderQuality != QualityLevel.Low;
            }

            if (_vignette)
            {
                if (Platform.IsMobilePlatform())
                {
                    _vignette.active = _settings.RenderQuality == QualityLevel.High;
                }
                else
                {
                    _vignette.active = true;
                }
            }
        }

        public void Resume()
        {
            _state = WorldState.Playing;
            gameUI.ShowGameUI();
        }

        public void Pause()
        {
            _state = WorldState.Paused;
            gameUI.ShowPauseUI();
        }

        /// <summary>
        /// Skipped at Low quality. Otherwise it finds the first block whose span covers position.x
        /// and passes that block's grass density at the matching column to the block's Jump.
        /// </summary>
        public void PlayJump(Vector3 position, int index)
        {
            if (_settings.RenderQuality == QualityLevel.Low)
            {
                return;
            }

            for (int i = 0; i < _blockOffsets.Length; i++)
            {
                float localX = position.x - _blockOffsets[i].x;
                if (Mathf.Abs(localX) <= size)
                {
                    int density = blocks[i].grass.Density(Mathf.FloorToInt(localX) + size);
                    blocks[i].Jump(position, index, density);
                    break;
                }
            }
        }

        public CountedPool PrefabPool(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out var countedPool))
            {
                countedPool = new CountedPool();
                // Arguments are the create, get, release and destroy callbacks, the collection
                // check, prefabPoolSize as default capacity, and 100 as the most objects kept.
                // Releasing more than that destroys the extra object through OnDestroy.
                countedPool.pool = new ObjectPool<GameObject>(() => Instantiate(prefab), OnGet, OnRelease, OnDestroy, collectionCheck: true, prefabPoolSize, 100);
                countedPool.count = 0;
                _pools[prefab] = countedPool;
            }

            void OnGet(GameObject obj)
            {
                    obj.SetActive(true);
            }

            void OnRelease(GameObject obj)
            {
                    obj.SetActive(false);
            }

            void OnDestroy(GameObject obj)
            {
                    Destroy(obj);
            }

            return countedPool;
        }

        /// <summary>
        /// Returns ground height at a world x by finding the first block whose span contains it.
        /// With size 10, a block at x -3 and an offset of 2.4, local x is 5.4 and the column is
        /// floor(5.4) + 10 = 15.
        /// </summary>
        private float Height(float offset)
        {
            for (int i = 0; i < _blockOffsets.Length; i++)
            {
                float localX = offset - _blockOffsets[i].x;
                if (Mathf.Abs(localX) <= size)
                {
                    int index = Mathf.FloorToInt(localX) + size;
                    return blocks[i].ground.Height(index);
                }
            }

            // Returned when no block covers the offset, so anything compared against it lies above
            // it.
            return -9999f;
        }

        private void Update()
        {
            // During game over nothing else updates. Space is read only once the replay timer has
            // run out, and the frame the timer reaches zero still returns.
            if (_state == WorldState.Over)
            {
                if (_replayTimer > 0f)
                {
                    _replayTimer -= Time.deltaTime;
                    return;
                }
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    Reset();
                    return;
                }
            }
            else
            {
                // Escape toggles pause, and the frame of the toggle does no other work.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (_state == WorldState.Playing)
                    {
                        Pause();
                    }
                    else if (_state == WorldState.Paused)
                    {
                        Resume();
                    }

                    return;
                }

                if (_state == WorldState.Paused)
                {
                    return;
                }

                _time += Time.deltaTime;
                // Cleared every frame so a removed critter leaves no stale values.
                _colliderInfo.x = 0f;
                _colliderInfo.y = 999f;
                _colliderInfo.z = 2.0f;
                if (critter != null)
                {
                    Vector3 position = critter.transform.position;
                    if (!_hasCritter)
                    {
                        // After the delay, the spawn chance is rolled once per frame until it
                        // succeeds.
                        if (_critterTimeout > 0f)
                        {
                            _critterTimeout -= Time.deltaTime;
                        }
                        else if (Random.value < critterChance)
                        {
                            _hasCritter = true;
                            critter.SetActive(true);
                            int critterIndex;
                            // Choosing from Length+1 lets the extra index mean carrying nothing;
                            // the loop avoids repeating the last choice when there is another.
                            do
                            {
                                critterIndex = Random.Range(0, critterCarry.Length + 1);
                            }
                            while (critterIndex == _critterIndex && critterCarry.Length > 0);
                            _critterIndex = critterIndex;
                            for (int i = 0; i < critterCarry.Length; i++)
                            {
                                critterCarry[i].SetActive(i == _critterIndex);
                            }

                            position.x = Random.Range(critterSpawnRange.x, critterSpawnRange.y);
                            position.z = Random.Range(critterDepthRange.x, critterDepthRange.y);
                            // Spawning one unit above ground lets the fall branch below settle the
                            // critter onto it.
                            position.y = Height(position.x) + 1f;
                            _critterSpeed = Random.Range(critterSpeedRange.x, critterSpeedRange.y);
                            _critterFall = 0f;
                            _critterLife = 0f;
                        }
                    }

                    if (_hasCritter)
                    {
                        // The critter moves right, scaled by the world's current speed, and is
                        // removed past x 20.
                        position.x += Time.deltaTime * _currentSpeed * _critterSpeed;
                        _critterLife += Time.deltaTime;
                        if (position.x > 20f)
                        {
                            critter.SetActive(false);
                            _hasCritter = false;
                            _critterTimeout = critterDelay;
                        }
                        else
                        {
                            float groundHeight = Height(position.x) + critterOffset;
                            // When the ground three units ahead is higher, the critter drifts in
                            // depth at critterFade per second.
                            if (Height(position.x + 3f) + critterOffset > groundHeight && _critterLife > critterMinimum)
                            {
                                position.z += critterFade * Time.deltaTime;
                            }

                            // Ground that has risen above the critter removes it and restarts the
                            // spawn delay.
                            if (groundHeight > position.y && _critterLife > critterMinimum)
                            {
                                critter.SetActive(false);
                                _hasCritter = false;
                                _critterTimeout = critterDelay;
                            }
                            else if (groundHeight < position.y - 0.1f)
                            {
                                // Fall speed grows by 0.15 * deltaTime each frame and is applied
                                // as a per-frame drop. The clamp stops the critter at ground level
                                // and never lets it rise.
                                _critterFall -= 0.15f * Time.deltaTime;
                                position.y = Mathf.Clamp(position.y + _critterFall, groundHeight, position.y);
                            }
                            else
                            {
                                position.y = groundHeight;
                                _critterFall = 0f;
                            }

                            critter.transform.position = position;
                            _colliderInfo.x = position.x;
                            _colliderInfo.y = position.y;
                            // Depth becomes the collider extent: z 0.5 gives 0.5, and z -2 gives
                            // 3, which is clamped to 1.75.
                            _colliderInfo.z = Mathf.Clamp(1f - position.z, 0.15f, 1.75f);
                            // The particles play only on mouse release when a ray from the cursor
                            // hits the critter itself within 100 units.
                            if (Input.GetMouseButtonUp(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hitInfo, 100f) && hitInfo.collider.gameObject == critter)
                            {
                                critterParticles.Play();
                            }
                        }
                    }
                }

                float playerHeight = 0f;
                if (player != null)
                {
                    float centerHeight = Height(0f);
                    float frontHeight = Height(1f);
                    // The player gets the ground height at its own x, 0, and one unit ahead; a
                    // false result ends the run.
                    if (!player.Tick(centerHeight, frontHeight, speed))
                    {
                        _state = WorldState.Over;
                        // On game over the score is stored locally to get its rank and reported to
                        // the platform. It is also posted online if sharing is on and the account
                        // is authenticated, and the started coroutine is handed to the scores
                        // panel.
                        _replayTimer = replayTimeout;
                        Account account = Platform.CurrentAccount();
                        HighScore score = new HighScore(account.Name, player.Score);
                        int rank = _settings.AddScore(score);
                        Platform.ReportGame(player.MangoCount, score, _settings.ShareScores);
                        if (_settings.ShareScores && account.Authenticated)
                        {
                            Coroutine coroutine = StartCoroutine(Scoreboard.PostScore(gameUI.gameOverScores, account.ID, score));
                            gameUI.gameOverScores.PostScore(coroutine);
                        }

                        gameUI.ShowOverUI(_time, player, score.score, rank);
                        // Returning here skips weather, block scrolling and the UI tick for the
                        // game-over frame.
                        return;
                    }

                    playerHeight = player.transform.position.y;
                    _colliderInfo.x = 0f;
                    _colliderInfo.y = player.transform.position.y;
                    _colliderInfo.z = 2f;
                }

                // When weather.Tick returns true, rain is restarted or stopped on every block: it
                // plays only when rainy and quality is above Low.
                if (weather.Tick(playerHeight))
                {
                    for (int j = 0; j < blocks.Length; j++)
                    {
                        if (weather.Rainy && _settings.RenderQuality != QualityLevel.Low)
                        {
                            blocks[j].rain.Play();
                        }
                        else
                        {
                            blocks[j].rain.Stop();
                        }
                    }
                }

                UpdateBlocks();
                if (player != null)
                {
                    gameUI.Tick(player);
                }
            }
        }

        /// <summary>
        /// Moves each block left by deltaTime * current speed and wraps any block that has passed a
        /// full block width off the left.
        /// </summary>
        private void UpdateBlocks()
        {
            float distance = Time.deltaTime * _currentSpeed;
            int tutorial = showTutorial ? _settings.TutorialStep : 9999;
            for (int i = 0; i < _blockOffsets.Length; i++)
            {
                _blockOffsets[i].x -= distance;
                // On a wrap the block moves right by two block widths. With size 10 the width is
                // 20, so a block at -20.3 moves to 19.7.
                if (_blockOffsets[i].x <= -_blockWidth)
                {
                    if (_currentSpeedVelocity > 0f)
                    {
                        _currentSpeed += _currentSpeedVelocity;
                        _currentSpeedVelocity += speedAcceleration;
                    }

                    // The count is raised before use and regenerates the block from the next one
                    // in the array, which with two blocks is the block it now follows.
                    _blockOffsets[i].x += _blockWidth * 2f;
                    _numBlocks++;
                    StartCoroutine(blocks[i].Generate(blocks[(i + 1) % blocks.Length], _numBlocks, generatePickups, tutorial));
                }

                blocks[i].transform.position = _blockOffsets[i];
            }
        }

        private void Start()
        {
            // Each prefab's pool is filled up front with prefabPoolSize instances; releasing them
            // runs OnRelease, which leaves them inactive.
            for (int i = 0; i < prefabs.Length; i++)
            {
                CountedPool countedPool = PrefabPool(prefabs[i]);
                for (int j = 0; j < prefabPoolSize; j++)
                {
                    // Releasing a fresh instance adds it to the pool without going through Get.
                    countedPool.pool.Release(Instantiate(prefabs[i]));
                }
            }

            for (int k = 0; k < blocks.Length; k++)
            {
                blocks[k].Configure(this);
            }

            if (gameUI != null)
            {
                gameUI.Configure(this);
            }

            if (player != null)
            {
                player.Configure(this);
            }

            Reset();
        }

        /// <summary>
        /// Runs before Start, so the pools, annotation list and block offsets exist before Start
        /// and Reset use them.
        /// </summary>
        private void Awake()
        {
            _settings = Settings.Instance;
            if (volume)
            {
                // TryGet leaves the field null when the profile lacks the override; Reset checks
                // for that.
                volume.profile.TryGet<Vignette>(out _vignette);
                volume.profile.TryGet<Bloom>(out _bloom);
            }

            _pools = new Dictionary<GameObject, CountedPool>();
            _annotations = new List<GameObject>();
            _blockOffsets = new Vector3[blocks.Length];
            for (int i = 0; i < blocks.Length; i++)
            {
                _blockOffsets[i] = blocks[i].transform.position;
            }

            _blockWidth = size * 2f;
        }
}
