/*
 * Controls a networked player ship built on Photon Fusion. Start reads upgrade levels from
 * PlayerPrefs and derives health, energy, thrust, laser speed, damage and reload time from them.
 * FixedUpdate then runs each physics step, but only on the copy with input authority. That loop
 * drains and regenerates energy and health, reads keyboard keys and on-screen touch areas, ticks
 * the two weapon cooldowns, and routes fire input into RPC methods that spawn lasers or missiles
 * aimed at the nearest radar object. Incoming hits go through TakeDamage, which can start
 * DyingSlowly to shut down the runner and load another scene. Audio settings are kept in
 * PlayerPrefs, and progress is posted to a web form every saveInterval seconds.
 */
using UnityEngine;
using Fusion;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using System.Collections;
using TMPro;

public class SpaceshipController : NetworkBehaviour
{
    public bool canFire = true;  // Flag to check if the player can fire
    /// <summary>
    /// Copied into cooldown after each laser or missile shot. Start lowers it by RELODINGLVL / 10,
    /// so RELODINGLVL 30 turns the default 10 into 7 seconds.
    /// </summary>
    public float reloadTime = 10.0f;  // Time between each missile fire
    /// <summary>
    /// Copied into cooldownSkill after a skill shot from RPC_FireYamatoMissile or
    /// RPC_FireSerBigLaser. Unlike reloadTime, no upgrade level changes it.
    /// </summary>
    public float reloadTimeS = 100.0f;  // Time between each missile fire
    /// <summary>
    /// Endpoint that SaveData posts its form to.
    /// </summary>
    private string SaveDataURL = "https://game-save.example/SaveData.php";

    private Rigidbody rb;  // Reference to the Rigidbody component
    /// <summary>
    /// Prefab spawned by RPC_FireSerBigLaser. RPC_FireLaser picks among the laserPrefab fields
    /// below by SLVL and uses laserPrefab1 for any SLVL other than 20, 40, 60, 80 or 100.
    /// </summary>
    [SerializeField] public GameObject SerBigLaser;
    [SerializeField] public GameObject laserPrefab1;
    [SerializeField] public GameObject laserPrefab20;
    [SerializeField] public GameObject laserPrefab40;
    [SerializeField] public GameObject laserPrefab60;
    [SerializeField] public GameObject laserPrefab80;
    [SerializeField] public GameObject laserPrefab100;
    /// <summary>
    /// RPC_Explosion spawns ExploPrefab during DyingSlowly. RPC_MiniExplosion and
    /// RPC_SpawnExplosion spawn ExplPrefab on hits.
    /// </summary>
    [SerializeField] public GameObject ExploPrefab;
    [SerializeField] public GameObject ExplPrefab;
    /// <summary>
    /// laserSpawnPoint is the origin for lasers, skill shots, coins and explosions.
    /// laserSpawnPoint1 to laserSpawnPoint19 serve only as extra missile origins when
    /// RPC_FireMissile fires a volley.
    /// </summary>
    [SerializeField] public Transform laserSpawnPoint;
    [SerializeField] public Transform laserSpawnPoint1;
    [SerializeField] public Transform laserSpawnPoint2;
    [SerializeField] public Transform laserSpawnPoint3;
    [SerializeField] public Transform laserSpawnPoint4;
    [SerializeField] public Transform laserSpawnPoint5;
    [SerializeField] public Transform laserSpawnPoint6;
    [SerializeField] public Transform laserSpawnPoint7;
    [SerializeField] public Transform laserSpawnPoint8;
    [SerializeField] public Transform laserSpawnPoint9;
    [SerializeField] public Transform laserSpawnPoint10;
    [SerializeField] public Transform laserSpawnPoint11;
    [SerializeField] public Transform laserSpawnPoint12;
    [SerializeField] public Transform laserSpawnPoint13;
    [SerializeField] public Transform laserSpawnPoint14;
    [SerializeField] public Transform laserSpawnPoint15;
    [SerializeField] public Transform laserSpawnPoint16;
    [SerializeField] public Transform laserSpawnPoint17;
    [SerializeField] public Transform laserSpawnPoint18;
    [SerializeField] public Transform laserSpawnPoint19;
    /// <summary>
    /// For the input-authority ship, Start replaces this inspector value with (LASERSPEEDLVL + 1) *
    /// 3 * SLVL + 50.
    /// </summary>
    [SerializeField] float laserSpeed = 50f;  // Speed of the laser beam
    [SerializeField] public float nextFireTime;
    /// <summary>
    /// Seconds left before RPC_FireLaser or RPC_FireMissile can fire. FixedUpdate counts it down
    /// and clamps it to exactly 0, and 0 is the only value those methods accept.
    /// </summary>
    [SerializeField] public float cooldown;
    /// <summary>
    /// Skill counterpart of cooldown, gating RPC_FireYamatoMissile and RPC_FireSerBigLaser.
    /// FixedUpdate counts it down only when choosechar is 0 or 2 and SLVL is 100.
    /// </summary>
    [SerializeField] public float cooldownSkill;
    /// <summary>
    /// Start overwrites it from SPEEDLVL. ApplyMovement applies it as an acceleration, so the
    /// ship's mass has no effect.
    /// </summary>
    [SerializeField] private float forceMagnitude = 10f;  // Magnitude of force applied for movement
    [SerializeField] float boostMultiplier = 2f;  // Multiplier for boost force
    [SerializeField] float lookSensitivity = 10f;  // Mouse look sensitivity
    [SerializeField] float smoothTime = 0.1f;  // Smooth time for camera rotation
    /// <summary>
    /// Recomputed in Start. FixedUpdate clamps energy to 0..MaxEnergy each step, and reaching
    /// exactly 0 ends the game.
    /// </summary>
    [SerializeField] public float MaxEnergy = 100f;
    [SerializeField] public UnityEngine.UI.Image energyBarFill;
    [SerializeField] public UnityEngine.UI.Text energyBarText;
    /// <summary>
    /// Loaded from PlayerPrefs "Money" in Start and written back there by AddCoins.
    /// </summary>
    [SerializeField] public float Coins;
    [SerializeField] private InputActionReference moveActiveToUse;
    [SerializeField] private float speedActionMove;
    /// <summary>
    /// Seconds of accumulated FixedUpdate time between SaveData posts.
    /// </summary>
    [SerializeField] public float saveInterval = 60f;
    /// <summary>
    /// Boost effect, played while R or the on-screen speed area is held.
    /// </summary>
    public ParticleSystem particleSystem;
    public ParticleSystem Explotion;
    public ParticleSystem Expl;
    /// <summary>
    /// Set from PlayerPrefs "PlayerName" by the input authority in Start, with a capacity of 32 as
    /// NetworkString&lt;_32&gt;. It is also the shooter name handed to every projectile.
    /// </summary>
    [Networked, SerializeField]
    public NetworkString<_32> NetworkPlayerName { get; set; }

    /// <summary>
    /// Networked base damage, set in Start and added to every laser, missile and skill shot this
    /// ship fires.
    /// </summary>
    [Networked]
    private float laserDamage { get; set; }

    /// <summary>
    /// Networked current health, kept within 0..MaxHealth by TakeDamage and by the regeneration in
    /// FixedUpdate.
    /// </summary>
    [Networked, SerializeField]
    public float health { get; set; }

    [SerializeField] public float MaxHealth;  // Maximum health of the spaceship
    [SerializeField] public UnityEngine.UI.Text healthBarText;  // Reference to the health bar text
    [SerializeField] public UnityEngine.UI.Image healthBarFill;  // Reference to the health bar fill
    /// <summary>
    /// Latch for CheckHealth, so alarmSound starts once on entering the low band and stops once on
    /// leaving it.
    /// </summary>
    private bool isAlarmPlaying = false;

    [Networked, SerializeField]
    public float LASERSIZE { get; set; }



    /// <summary>
    /// Set to 1 the first time the on-screen speed area is touched. Once it is 1, the no-R branch
    /// in FixedUpdate stops neither the boost particles nor the sound, and nothing in this class
    /// sets it back.
    /// </summary>
    private int AllowPStoPlay = 0;
    /// <summary>
    /// Accumulated yaw (x) and pitch (y) in degrees, used to rebuild the ship's local rotation each
    /// step. rotationVelocity holds the SmoothDamp velocity for each axis.
    /// </summary>
    private Vector2 currentRotation;
    private Vector2 rotationVelocity;
    private GameObject childObject;




    /// <summary>
    /// Panel shown by DyingSlowly or when energy hits 0. Its active state also keeps FixedUpdate
    /// from starting a second energy death.
    /// </summary>
    public GameObject gameOver;



    [SerializeField] private UnityEngine.UI.Text speedText;
    [SerializeField] private UnityEngine.UI.Text RelodingTimeCool;
    [SerializeField] public UnityEngine.UI.Text CoinText;
    [SerializeField] public float energy;
    [SerializeField] public GameObject playerCamera;
    private float timer;            // Timer to keep track of elapsed time.
    /// <summary>
    /// On-screen log text. FixedUpdate empties it once it exceeds 3000 characters.
    /// </summary>
    public UnityEngine.UI.Text logs;
    [SerializeField] public AudioSource alarmSound;
    public AudioSource CoinCollected;
    public AudioSource DamagedRecived;
    public AudioSource EnemyTargetOurSpaceship;
    public AudioSource Fire;
    public AudioSource LetsGo;
    public AudioSource OurSpacshipDetroyed;
    public AudioSource TargetDestroy;
    public AudioSource WeHitTheTarget;
    public AudioSource SpeedSound;
    public AudioSource BGmusic;
    public AudioSource LowEneregy;
    public AudioSource LowHP;
    public AudioSource FireMissileSound;
    [SerializeField] public GameObject coinPrefab;
    /// <summary>
    /// Flag of 0 or 1 recording whether SpeedSound was started, so holding boost does not restart
    /// the clip every step.
    /// </summary>
    public float isPlaying = 0;
    public GameObject ESC;
    [SerializeField] private UnityEngine.UI.Slider volumSlider;
    [SerializeField] private Slider MusicVolumeSlider;
    [SerializeField] private Slider LookSensitivitySlider; // New Slider for look sensitivity

    /// <summary>
    /// Latches so the low-HP and low-energy cues play once per dip rather than every step.
    /// </summary>
    private bool HPLow = false;
    private bool EnergyLow = false;

    public UnityEngine.UI.Text RelodingTimeCoolS;

    [SerializeField] private NetworkObject missilePrefab; // Prefab for the missile
    [SerializeField] private NetworkObject YamatoMissilePrefab; // Prefab for the missile
    public Transform missileLaunchPoint; // Starting point for missile

    /// <summary>
    /// Source of the missile target: the missile RPCs call FindNearestObject on it.
    /// </summary>
    private RadarUI radarUI;

    /// <summary>
    /// Restores the music volume and track from PlayerPrefs, defaulting to volume 1 and track 1
    /// (musicTrack2). Setting the slider and dropdown values can fire the listeners added in Start,
    /// which save the volume and re-run SelectMusicTrack. PlaySelectedMusic then starts playback
    /// either way.
    /// </summary>
    public void LoadMusic()
    {
        MusicVolumeSlider.value = PlayerPrefs.GetFloat("MusicVolumeSlider", 1.0f);
        selectedMusic = PlayerPrefs.GetInt("SelectedMusic", 1);

        BGmusic.volume = MusicVolumeSlider.value;
        MusicDropdown.value = selectedMusic;
        PlaySelectedMusic();
    }

    // Change look sensitivity from the slider
    public void UpdateLookSensitivity()
    {
        // Read only by HandleMouseLookPC and HandleTouchLook. The value is not written to
        // PlayerPrefs.
        lookSensitivity = LookSensitivitySlider.value; // Adjust sensitivity based on slider value
    }

    /// <summary>
    /// 0 selects musicTrack1 and 1 selects musicTrack2. Any other value leaves BGmusic's current
    /// clip in place.
    /// </summary>
    int selectedMusic = 0; // Variable to store selected music track
    public AudioClip musicTrack1; // Assign this via Unity Inspector
    public AudioClip musicTrack2; // Assign this via Unity Inspector

    public TMPro.TMP_Dropdown MusicDropdown; // Assign this in the Unity Inspector

    /// <summary>
    /// Registered on MusicDropdown in Start. The dropdown index passes straight through as the
    /// track number.
    /// </summary>
    public void OnMusicDropdownValueChanged(int MusicNum)
    {
        SelectMusicTrack(MusicNum);
    }

    /// <summary>
    /// SaveMusic also writes the current slider volume, so picking a track stores both settings.
    /// </summary>
    public void SelectMusicTrack(int trackNumber)
    {
        selectedMusic = trackNumber;
        PlaySelectedMusic();
        SaveMusic(); // Save after selecting new music
    }

    /// <summary>
    /// Always turns on looping and restarts BGmusic, even when the clip is unchanged.
    /// </summary>
    private void PlaySelectedMusic()
    {
        if (selectedMusic == 0)
        {
            BGmusic.clip = musicTrack1;        }
        else if (selectedMusic == 1)
        {
            BGmusic.clip = musicTrack2;        }

        BGmusic.loop = true;
        BGmusic.Play();
    }

    // Save the selected music and volume
    public void SaveMusic()
    {
        PlayerPrefs.SetFloat("MusicVolumeSlider", MusicVolumeSlider.value);
        PlayerPrefs.SetInt("SelectedMusic", selectedMusic); // Save selected music track
        // Writes the keys to disk now rather than waiting for Unity to flush them.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Scatters hit explosions around laserSpawnPoint with a spread that grows with SLVL. For
    /// example, SLVL 20 spawns within ±20 on x and z, and SLVL 100 within ±100 on x and ±300 on z;
    /// y always varies by ±5. SLVL 80 matches two blocks and so spawns two explosions, and any
    /// unlisted SLVL spawns none. The final wait comes after all spawns, so it delays nothing.
    /// </summary>
    private IEnumerator SpawnParticlesRandomly()
    {
        // Read without a default, so a missing key gives 0 and no explosion.
        float lvl = PlayerPrefs.GetFloat("SLVL");

        if (lvl == 100)
        {
            float randomX = Random.Range(-100f, 100f);  // Random X offset
            float randomY = Random.Range(-5f, 5f);    // Random Y offset
            float randomZ = Random.Range(-300f, 300f);  // Random Z offset

            Vector3 spawnPosition = laserSpawnPoint.position + new Vector3(randomX, randomY, randomZ);
            RPC_SpawnExplosion(spawnPosition);
        }

        if (lvl == 80)
        {
            float randomX = Random.Range(-100f, 100f);  // Random X offset
            float randomY = Random.Range(-5f, 5f);    // Random Y offset
            float randomZ = Random.Range(-100f, 100f);  // Random Z offset

            Vector3 spawnPosition = laserSpawnPoint.position + new Vector3(randomX, randomY, randomZ);
            RPC_SpawnExplosion(spawnPosition);
        }
        if (lvl == 80)
        {
            float randomX = Random.Range(-50f, 50f);  // Random X offset
            float randomY = Random.Range(-5f, 5f);    // Random Y offset
            float randomZ = Random.Range(-50f, 50f);  // Random Z offset

            Vector3 spawnPosition = laserSpawnPoint.position + new Vector3(randomX, randomY, randomZ);
            RPC_SpawnExplosion(spawnPosition);
        }
        if (lvl == 60)
        {
            float randomX = Random.Range(-40f, 40f);  // Random X offset
            float randomY = Random.Range(-5f, 5f);    // Random Y offset
            float randomZ = Random.Range(-40f, 40f);  // Random Z offset

            Vector3 spawnPosition = laserSpawnPoint.position + new Vector3(randomX, randomY, randomZ);
            RPC_SpawnExplosion(spawnPosition);
        }
        if (lvl == 40)
        {
            float randomX = Random.Range(-20f, 20f);  // Random X offset
            float randomY = Random.Range(-5f, 5f);    // Random Y offset
            float randomZ = Random.Range(-40f, 40f);  // Random Z offset

            Vector3 spawnPosition = laserSpawnPoint.position + new Vector3(randomX, randomY, randomZ);
            RPC_SpawnExplosion(spawnPosition);
        }
        if (lvl == 20)
        {
            float randomX = Random.Range(-20f, 20f);  // Random X offset
            float randomY = Random.Range(-5f, 5f);    // Random Y offset
            float randomZ = Random.Range(-20f, 20f);  // Random Z offset

            Vector3 spawnPosition = laserSpawnPoint.position + new Vector3(randomX, randomY, randomZ);
            RPC_SpawnExplosion(spawnPosition);
        }

        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f)); // Random delay between particles
    }

    /// <summary>
    /// Sets the global AudioListener volume, which scales every AudioSource, then records the
    /// slider through Save. Save sets the key but does not call PlayerPrefs.Save.
    /// </summary>
    public void ChangeVolume()
    {
        AudioListener.volume = volumSlider.value;
        Save();
    }

    /// <summary>
    /// Unlike ChangeVolume, this changes only BGmusic and flushes PlayerPrefs through SaveMusic.
    /// </summary>
    public void ChangeMusicVolume()
    {
        BGmusic.volume = MusicVolumeSlider.value;
        SaveMusic();
    }
    public void Save()
    {
        PlayerPrefs.SetFloat("volumSlider", volumSlider.value);
    }

    public void Load()
    {
        // Restores only the slider position, defaulting to 1.
        volumSlider.value = PlayerPrefs.GetFloat("volumSlider", 1f);
    }

    public void gotoESC()
    {
        ESC.SetActive(true);
    }

    public void backfromESC()
    {
        ESC.SetActive(false);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    // Method to increase coins
    public void AddCoins(int amount)
    {
        // The amount added comes from Random.Range(10, 30) rather than the amount argument. It is
        // logged to one decimal place, and the new total goes to PlayerPrefs "Money", which
        // SaveData later posts.
        CoinCollected.Play();
        float Amount = Random.Range(10.0f, 30.0f);
        logs.text += $" \r\n <color=#FFD700>We Got {Amount:F1} Coins </color>";
        Coins += Amount;
        PlayerPrefs.SetFloat("Money", Coins);
    }

    private void UpdateEnergyBar()
    {
        // Fill is the energy ratio; for example, 50 of 201 gives about 0.25.
        float fillAmount = energy / MaxEnergy;
        energyBarFill.fillAmount = fillAmount; // Update fill amount
    }
    private void UpdateHealthBar()
    {
        float fillAmount = health / MaxHealth;
        healthBarFill.fillAmount = fillAmount; // Update fill amount
    }

    public void AddLog(string log)
    {
        // Chooses a cue by case-sensitive substring: "Destroy" or "destroyed" plays TargetDestroy,
        // and "Take" or "took" plays WeHitTheTarget. A message matching two keys calls Play twice
        // on the same source, which restarts the clip.
        logs.text += log;
        if (log.Contains("Destroy"))
        {
            TargetDestroy.Play();
        }
        if (log.Contains("destroyed"))
        {
            TargetDestroy.Play();
        }
        if (log.Contains("Take"))
        {
            WeHitTheTarget.Play();
        }
        if (log.Contains("took"))
        {
            WeHitTheTarget.Play();
        }
    }

    public bool TakeDamage(float damageAmount, string shooterName)
    {
        // Log when TakeDamage is called
        Debug.Log($"TakeDamage called: {damageAmount} from {shooterName}");
        // Effects, sounds and the log line play on every call. The server side also spawns a
        // scatter explosion and a mini explosion. The method returns true when the hit leaves
        // health at 0.
        Expl.Play();
        DamagedRecived.Play();

        logs.text += $" \r\n <color=red>Damage Taken from {shooterName} Dealt {damageAmount:F1}</color>";

        if (Runner.IsServer)
        {
            StartCoroutine(SpawnParticlesRandomly());
            RPC_MiniExplosion();
        }
        // Reduce health and clamp to avoid going below zero
        health -= damageAmount;
        // The clamp keeps health at 0 rather than negative. For example, health 30 hit for 50
        // becomes 0, not -20, so the check below sees exactly 0.
        health = Mathf.Clamp(health, 0f, MaxHealth);
        Debug.Log($"New health after damage: {health}");
        UpdateHealthBar();

        // Ensure health check occurs after damage is applied
        if (health <= 0)
        {
            // Only the server spawns the six coins, each through RPC_Coin at its own random
            // offset.
            if (Runner.IsServer)
            {
                for (int i = 0; i < 6; i++)
                {
                    RPC_Coin();
                }
            }
            Explotion.Play();
                logs.text += $" \r\n {NetworkPlayerName} has been destroyed by {shooterName}";
                // Health stays 0 afterwards, so a later hit also reaches this branch, returns true
                // again and starts another DyingSlowly.
                StartCoroutine(DyingSlowly(5, "Explode"));
                return true; // Indicates ship destruction
            }
            return false; // Ship is still alive
    }
    IEnumerator DyingSlowly(float delay, string way)
    {
        // The "Explode" path shows gameOver, has the server spawn two explosions three seconds
        // apart, waits one more second and then stops the local effect, about four seconds in all.
        // Any other way, such as "Energy", only waits one second.
        if (way == "Explode")
        {
            OurSpacshipDetroyed.Play();
            gameOver.SetActive(true);
            if (Runner.IsServer)
            {
                RPC_Explosion();
            }
            yield return new WaitForSeconds(1.0f);
            yield return new WaitForSeconds(1.0f);
            yield return new WaitForSeconds(1.0f);
            if (Runner.IsServer)
            {
                RPC_Explosion();
            }
            yield return new WaitForSeconds(1.0f);
            Explotion.Stop();
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
        }


        // Only the owning client leaves. It shuts down its runner, then loads build index 0 if the
        // stored player name contains "Guest" and index 1 otherwise, the same rule backToLobby
        // uses.
        if (Object.HasInputAuthority)
        {
            Runner.Shutdown();
            if (PlayerPrefs.GetString("PlayerName").Contains("Guest"))
            {
                SceneManager.LoadScene(0);
            }
            else
            {
                SceneManager.LoadScene(1);
            }
        }
    }

    private IEnumerator SaveData()
    {
        // Everything posted is read from PlayerPrefs rather than from fields, so a value reaches
        // the server only after it is written there, as Money is by AddCoins.
        string playername = PlayerPrefs.GetString("PlayerName");
        float Choosechar = PlayerPrefs.GetFloat("choosechar");
        float SLVL = PlayerPrefs.GetFloat("SLVL");
        float Money = PlayerPrefs.GetFloat("Money");
        float LASERLVL = PlayerPrefs.GetFloat("LASERLVL");
        float MAXHPLVL = PlayerPrefs.GetFloat("MAXHPLVL");
        float SPEEDLVL = PlayerPrefs.GetFloat("SPEEDLVL");
        float LASERSPEEDLVL = PlayerPrefs.GetFloat("LASERSPEEDLVL");
        float DAMAGELVL = PlayerPrefs.GetFloat("DAMAGELVL");
        float ENERGYLVL = PlayerPrefs.GetFloat("ENERGYLVL");
        float RELODINGLVL = PlayerPrefs.GetFloat("RELODINGLVL");
        string allShipsBuyChecker = PlayerPrefs.GetString("AllShipBuyChecker");

        // Numbers are formatted with float.ToString(), which uses the current culture's decimal
        // separator.
        WWWForm form = new WWWForm();
        form.AddField("choosechar", Choosechar.ToString());
        form.AddField("SLVL", SLVL.ToString());
        form.AddField("money", Money.ToString());
        form.AddField("LASERLVL", LASERLVL.ToString());
        form.AddField("MAXHPLVL", MAXHPLVL.ToString());
        form.AddField("SPEEDLVL", SPEEDLVL.ToString());
        form.AddField("LASERSPEEDLVL", LASERSPEEDLVL.ToString());
        form.AddField("DAMAGELVL", DAMAGELVL.ToString());
        form.AddField("ENERGYLVL", ENERGYLVL.ToString());
        form.AddField("PNPost", playername);
        form.AddField("RELODINGLVL", RELODINGLVL.ToString());
        form.AddField("AllShipBuyChecker", allShipsBuyChecker);


        using (UnityWebRequest www = UnityWebRequest.Post(SaveDataURL, form))
        {
            yield return www.SendWebRequest();

            // Only success is reported. A failed request ends the coroutine without a message, and
            // the next attempt comes saveInterval seconds later.
            if (www.result == UnityWebRequest.Result.Success)
            {
                logs.text += " \r\n <color=blue>Data Saved</color>";

            }
        }

    }
    void Die()
    {
    }

    public string GetPlayerName()
    {
        return NetworkPlayerName.ToString();
    }

    /// <summary>
    /// Runs on every copy of the ship. Every copy that reaches the platform check has looked up
    /// RadarUI and the Rigidbody, but only the input-authority copy loads settings, derives its
    /// stats and enables its camera; other copies disable theirs.
    /// </summary>
    void Start()
    {
        if (radarUI == null)
    {
        // Finds any RadarUI in the scene. The input-authority branch below replaces it with the
        // one on this GameObject, which is null if that object has none.
        radarUI = FindObjectOfType<RadarUI>();
        if (radarUI == null)
        {
            Debug.LogError("RadarUI not found in the scene. Please assign it.");
        }
    }
        // The child "HiSpeedTrails" must exist: transform.Find returns null otherwise, and
        // .gameObject then throws before the Rigidbody is read.
        logs.text = "";

        // Find the child object by its name
        childObject = transform.Find("HiSpeedTrails").gameObject;
        // Get the Rigidbody component attached to this GameObject
        rb = GetComponent<Rigidbody>();

        // Set up the Rigidbody for smooth movement and rotation
        if (rb == null)
        {
            // Without a Rigidbody, the rest of Start, including the camera and stat setup, is
            // skipped.
            return;
        }

        // Interpolate the Rigidbody for smooth movement between fixed frames
        rb.interpolation = RigidbodyInterpolation.Interpolate;

        // Check if the game is running on PC
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            Debug.Log("Running on PC");
        }
        // Check if the game is running on Android
        else if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("Running on Android");
        }
        else
        {
            Debug.Log("Running on an unsupported platform");
        }
        if (Object.HasInputAuthority)
        {
            MusicDropdown.onValueChanged.AddListener(OnMusicDropdownValueChanged);
            Load();
            ESC.SetActive(false);

            // This default is 0, while LoadMusic defaults to 1. On a first run the music is silent
            // until LoadMusic runs after the LetsGo clip.
            float savedVolume = PlayerPrefs.GetFloat("MusicVolumeSlider", 0f);

            MusicVolumeSlider.value = savedVolume;
            BGmusic.volume = savedVolume;
            // The listener is added after the initial value is set, so restoring that value does
            // not re-save it. Later changes, including LoadMusic's, are saved immediately.
            MusicVolumeSlider.onValueChanged.AddListener(delegate (float value)
            {
                BGmusic.volume = value;   // Update music volume
                PlayerPrefs.SetFloat("MusicVolumeSlider", value);  // Save new value
                PlayerPrefs.Save();
            });


            radarUI = GetComponent<RadarUI>(); // Assuming the radar is on the same GameObject


            LetsGo.Play();
            float SLVL = PlayerPrefs.GetFloat("SLVL");
            float CHOOSECHAR = PlayerPrefs.GetFloat("choosechar");
            // Background music starts only after the LetsGo clip's full length has elapsed.
            StartCoroutine(PlayBGMusicAfterLetsGo());

            float Money = PlayerPrefs.GetFloat("Money");
            Coins = Money;
            gameOver.SetActive(false);
            float MAXHPLVL = PlayerPrefs.GetFloat("MAXHPLVL");
            // choosechar 0 multiplies MAXHPLVL by ten. With MAXHPLVL 2 and SLVL 20 it gets 100 +
            // 21 * 10 * 20 = 4300, while other values get 100 + 3 * 10 * 20 = 700. SLVL 0, the
            // GetFloat default, leaves 100 either way.
            if (CHOOSECHAR == 0)
            {
                MaxHealth = 100 + (10 * MAXHPLVL + 1) * 10 * SLVL;
            }
            else
            {
                MaxHealth = 100 + (MAXHPLVL + 1) * 10 * SLVL;
            }
            health = MaxHealth;
            float SPEEDLVL = PlayerPrefs.GetFloat("SPEEDLVL");
            // With SPEEDLVL 8, choosechar 2 gets 1 + 8 / 4 = 3 and the others get 1 + 8 / 5 = 2.6.
            if (CHOOSECHAR == 2)
            {
                forceMagnitude = 1 + SPEEDLVL / 4;
            }
            else
            {
                forceMagnitude = 1 + SPEEDLVL / 5;
            }
            float LASERSPEEDLVL = PlayerPrefs.GetFloat("LASERSPEEDLVL");
            // For example, LASERSPEEDLVL 1 and SLVL 20 give 2 * 3 * 20 + 50 = 170.
            laserSpeed = (LASERSPEEDLVL + 1) * 3 * SLVL + 50;
            float DAMAGELVL = PlayerPrefs.GetFloat("DAMAGELVL");
            // With DAMAGELVL 5 and SLVL 20, choosechar 2 gets 5 + 400 = 405 and the others get 5 +
            // 200 = 205.
            if (CHOOSECHAR == 2)
            {
                laserDamage = DAMAGELVL + 20 * SLVL;
            }
            else
            {
                laserDamage = DAMAGELVL + 10 * SLVL;
            }
            float ENERGYLVL = PlayerPrefs.GetFloat("ENERGYLVL");
            // With ENERGYLVL 0 and SLVL 20, this is 100 + (5 * 1 * 20 + 1) = 201.
            MaxEnergy = 100 + (5 * (ENERGYLVL + 1) * SLVL + 1);
            energy = MaxEnergy;
            float RELODINGLVL = PlayerPrefs.GetFloat("RELODINGLVL");
            reloadTime -= RELODINGLVL / 10;
            UpdateHealthBar();
            NetworkPlayerName = PlayerPrefs.GetString("PlayerName");
            playerCamera.SetActive(true);
            // The GameObject is renamed to the player name as well.
            gameObject.name = NetworkPlayerName.ToString();
        }
        else
        {
            playerCamera.SetActive(false);
        }
    }
    private IEnumerator PlayBGMusicAfterLetsGo()
    {
        // Wait for the length of the LetsGo clip
        yield return new WaitForSeconds(LetsGo.clip.length);

        // Load and play the background music
        LoadMusic();

    }
    /// <summary>
    /// FixedUpdate calls this through Invoke by name, so renaming the method silently breaks that
    /// call.
    /// </summary>
    private void PlayLowHPSound()
    {
        LowHP.Play();

    }
    void FixedUpdate()
    {
        // The per-step loop runs only on the input-authority copy. Upkeep (health, energy, saving,
        // death) comes before input, so the energy death check sees the value clamped at the end
        // of the previous step. Weapons fire before movement and look are applied.
        if (Object.HasInputAuthority)
        {
            if (ESC.activeSelf) // Check if the panel is active
            {
                // Unlock the cursor when the panel is active
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }

            CheckHealth();
            float healthPercentage = health / MaxHealth;
            healthBarFill.fillAmount = healthPercentage; // Update fill amount

            // choosechar and SLVL are read from PlayerPrefs every step rather than cached.
            float CHOOSECHAR = PlayerPrefs.GetFloat("choosechar");
            float SLVL = PlayerPrefs.GetFloat("SLVL");

            // Low-health threshold as a fraction of MaxHealth: SLVL 20 to 100 map to 0.2 to 0.99,
            // and any other value keeps 0.1. For example, SLVL 40 with health 250 of 700 gives
            // 0.357, below 0.4, so regeneration runs.
            float Shaking = 0.1f;

            if (SLVL == 20)
            {
                Shaking = 0.2f;
            }
            else if (SLVL == 40)
            {
                Shaking = 0.4f;
            }
            else if (SLVL == 60)
            {
                Shaking = 0.6f;
            }
            else if (SLVL == 80)
            {
                Shaking = 0.8f;
            }
            else if (SLVL == 100)
            {
                Shaking = 0.99f;
            }
            // Below the threshold, health regenerates at 0.8 per second, capped at MaxHealth, at a
            // cost of 0.8 energy per second; Time.deltaTime is the fixed step here. The low-HP
            // sound is queued with a one-second Invoke only on the first step of each dip.
            if (healthPercentage < Shaking)
            {
                if (HPLow == false)
                {
                    Invoke("PlayLowHPSound", 1.0f);
                }
                HPLow = true;
                energy -= 0.8f * Time.deltaTime;
                health = Mathf.Min(health + 0.8f * Time.deltaTime, MaxHealth);
            }
            else
            {
                HPLow = false;
            }
            // Warning latch below 20 energy. It rearms once energy is back at 20 or more.
            if (energy < 20)
            {
                if (EnergyLow == false)
                {
                    LowEneregy.Play();
                }
                EnergyLow = true;
            }
            else
            {
                EnergyLow = false;
            }
            // Clears the whole log at once rather than trimming old lines.
            if (logs.text.Length > 3000)
            {
                logs.text = "";
            }

            timer += Time.deltaTime;    // Increment the timer with the time since the last frame.

            // Check if the elapsed time has reached the save interval.
            if (timer >= saveInterval)
            {
                // SaveData is a coroutine, so the request runs over later frames while the timer
                // restarts here.
                StartCoroutine(SaveData());
                timer = 0f;     // Reset the timer after saving.
            }

            CoinText.text = Coins.ToString("F1");

            // Energy can be exactly 0 only after the clamp below, so this fires on the step after
            // energy runs out. The gameOver check prevents starting DyingSlowly again on later
            // steps.
            if (energy == 0 && !gameOver.activeSelf)
            {
                gameOver.SetActive(true);
                StartCoroutine(DyingSlowly(5, "Energy"));
            }

            // Passive drain of 0.1 energy per second. With MaxEnergy 201 and no other costs, a
            // full bar lasts 2010 seconds.
            energy -= 0.1f * Time.deltaTime;
            energy = Mathf.Clamp(energy, 0, MaxEnergy);
            UpdateEnergyBar();

            energyBarText.text = energy.ToString("F1");

            healthBarText.text = health.ToString("F1");

            // Screen-pixel rectangles act as on-screen controls while button 0 is held. Movement
            // is on the left: up at y 300–500, down at y 0–200, and left at x 0–200 and right at x
            // 200–500, both at y 200–300. Fire is at x 2000–2500, y 0–500, skill is above it at y
            // 501–1000, and speed is at x 1500–1999, y 0–500. Bounds are exclusive, so x exactly
            // 200 is neither left nor right.
            Vector2 mousePos = Input.mousePosition;

            if (Input.GetMouseButton(0))
            {
                // Check if touch is in the UP button area
                if (mousePos.x > 0 && mousePos.x < 400 && mousePos.y > 300 && mousePos.y < 500) // Adjust area as needed
                {
                    OnUpButtonPressed();
                }
                // Check if touch is in the DOWN button area
                if (mousePos.x > 0 && mousePos.x < 400 && mousePos.y > 0 && mousePos.y < 200) // Adjust area as needed
                {
                    OnDownButtonPressed();
                }
                // Check if touch is in the RIGHT button area
                if (mousePos.x > 200 && mousePos.x < 500 && mousePos.y > 200 && mousePos.y < 300) // Adjust area as needed
                {
                    OnRightButtonPressed();
                }
                // Check if touch is in the LEFT button area
                if (mousePos.x > 0 && mousePos.x < 200 && mousePos.y > 200 && mousePos.y < 300) // Adjust area as needed
                {
                    OnLeftButtonPressed();
                }
                // Check if touch is in the Fire button area
                if (mousePos.x > 2000 && mousePos.x < 2500 && mousePos.y > 0 && mousePos.y < 500) // Adjust area as needed
                {
                    OnFireButtonPressed();
                }
                // Check if touch is in the Skill button area
                if (mousePos.x > 2000 && mousePos.x < 2500 && mousePos.y > 501 && mousePos.y < 1000) // Adjust area as needed
                {
                    OnSkillButtonPressed();
                }

                // Check if touch is in the Special Move button area
                if (mousePos.x > 1500 && mousePos.x < 1999 && mousePos.y > 0 && mousePos.y < 500) // Adjust area as needed
                {
                    // Holding button 0 anywhere outside the speed area stops the speed sound and
                    // particles each step, including while another control is pressed.
                    OnSpeedButtonPressed();
                    particleSystem.Play();
                    AllowPStoPlay = 1;
                }
                else
                {
                    OnSpeedReleasedButtonPressed();
                    particleSystem.Stop();
                }
            }
            else
            {
                // With button 0 released, the speed sound survives only while R is held. The
                // particles stop here, and R restarts them later in the same step.
                if(!Input.GetKey(KeyCode.R))
                {
                    isPlaying = 0;
                    SpeedSound.Stop();
                }
                particleSystem.Stop();
            }
            // Update the cooldown timer
            if (cooldown > 0)
            {
                // Counts down in fixed-step seconds. The clamp makes it land on exactly 0, the
                // value the fire methods test for.
                cooldown -= 1 * Time.deltaTime;
                if (cooldown < 0)
                {
                    cooldown = 0;
                }
            }

            float timeRemaining = cooldown;

            if (cooldown == 0)
            {
                // When ready, the label shows the full reloadTime in green; otherwise it shows the
                // remaining seconds in red.
                RelodingTimeCool.text = $"<color=green>Reloading : {reloadTime:F1} s</color>";
            }
            else
            {
                RelodingTimeCool.text = $"<color=red>Reloading : {timeRemaining:F1} s</color>";
            }
            // The skill cooldown ticks down, and its label updates, only for choosechar 0 or 2 at
            // SLVL 100. Elsewhere cooldownSkill keeps its value, and a skill shot is possible only
            // while it is already 0.
            if (CHOOSECHAR == 0 || CHOOSECHAR == 2)
            {
                if (SLVL == 100)
                {
                    // Update the cooldown timer
                    if (cooldownSkill > 0)
                    {
                        cooldownSkill -= 1 * Time.deltaTime;
                        if (cooldownSkill < 0)
                        {
                            cooldownSkill = 0;
                        }
                    }

                    float timeRemainingS = cooldownSkill;

                    if (cooldownSkill == 0)
                    {
                        RelodingTimeCoolS.text = $"<color=green>Reloading : {reloadTimeS:F1} s</color>";
                    }
                    else
                    {
                        RelodingTimeCoolS.text = $"<color=red>Reloading : {timeRemainingS:F1} s</color>";
                    }
                }
            }


            // Check for missile fire input (assuming "F" key for firing)
            if (Input.GetKey(KeyCode.F) || Input.GetMouseButton(1))
            {
                // Holding F or the right button calls the RPC every step, and the cooldown inside
                // the RPC limits the actual shots. choosechar 1 fires missiles; every other value
                // fires lasers.
                if (CHOOSECHAR == 1)
                {
                    RPC_FireMissile();
                } // Fire missile
                else
                {
                    RPC_FireLaser();
                }
            }

            if (Input.GetKey(KeyCode.Z) || Input.GetMouseButton(2))
            {
                // Z or the middle button triggers the skill: choosechar 2 fires the Yamato
                // missile, 0 fires the big laser, and 1 does nothing.
                if (CHOOSECHAR == 2)
                {
                    RPC_FireYamatoMissile();
                }
                else if (CHOOSECHAR == 0)
                {
                    RPC_FireSerBigLaser();
                }
            }

            if (Input.GetKey(KeyCode.Escape))
            {
                // Escape only opens the ESC panel; backfromESC closes it.
                ESC.SetActive(true);
            }

            Vector3 direction = Vector3.zero;  // Initialize direction for movement

            // Working copy, so the R boost scales only this step's force and never forceMagnitude
            // itself.
            float currentForceMagnitude = forceMagnitude;

            // Move forward (W)
            if (Input.GetKey(KeyCode.W))
            {
                direction += transform.forward;
            }
            if (Input.GetKey(KeyCode.R))
            {
                // R adds forward again on top of W. ApplyMovement normalizes the direction, so the
                // boost changes only the force, e.g. 2.6 becomes 5.2 with boostMultiplier 2.
                // Boosting also costs 0.2 energy per second.
                if (isPlaying == 0)
                {
                    SpeedSound.Play();
                    isPlaying = 1;
                }
                energy -= 0.2f * Time.deltaTime;
                particleSystem.Play();
                currentForceMagnitude *= boostMultiplier;
                direction += transform.forward;
            }
            else if( AllowPStoPlay != 1)
            {
                // With R up, the boost effect and sound are stopped, unless AllowPStoPlay is 1.
                particleSystem.Stop();
                SpeedSound.Stop();
                isPlaying = 0;
            }
            if (Input.GetKey(KeyCode.S))
            {
                // Opposing keys cancel: W with S leaves a zero vector, which ApplyMovement
                // ignores.
                direction -= transform.forward;
            }
            if (Input.GetKey(KeyCode.A))
            {
                direction -= transform.right;

            }
            if (Input.GetKey(KeyCode.D))
            {
                direction += transform.right;

            }
            if (Input.GetKey(KeyCode.Q))
            {
                direction += transform.up;

            }
            if (Input.GetKey(KeyCode.E))
            {
                direction -= transform.up;

            }
            // Apply force to the Rigidbody for movement
            ApplyMovement(direction, currentForceMagnitude);

            // Handle mouse look (spaceship rotation)
            HandleMouseLook();

            // Update the speed display
            UpdateSpeedDisplay();

        }
    }
    private void CheckHealth()
    {
        // Alarm band is health at or below 20% of MaxHealth, e.g. 140 of 700, independent of the
        // regeneration threshold in FixedUpdate. The latch makes Play and Stop run only when
        // health crosses the boundary.
        if (health <= MaxHealth * 0.2f)
        {
            if (!isAlarmPlaying)
            {
                alarmSound.Play(); // Play sound in a loop
                isAlarmPlaying = true;
            }
        }
        else
        {
            if (isAlarmPlaying)
            {
                alarmSound.Stop(); // Stop the sound
                isAlarmPlaying = false;
            }
        }
    }
    public void backToLobby()
    {
        // Same exit rule as DyingSlowly, but with no death sequence and no input-authority check.
        Object.Runner.Shutdown();

        if (PlayerPrefs.GetString("PlayerName").Contains("Guest"))
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            SceneManager.LoadScene(1);
        }
    }
    [Rpc(RpcSources.InputAuthority, RpcTargets.InputAuthority)]
    private void RPC_FireMissile()
    {
        // Declared as sent from and run on the input authority. Energy drops by 1 whenever
        // cooldown is 0, even if no target is found. With a target, it fires 2, 4, 6, 8 or 20
        // missiles for SLVL 20 to 100, and 1 for any other value.
        if (cooldown == 0)
        {
            NetworkObject nearestObject = radarUI.FindNearestObject();
            energy -= 1;
            if (nearestObject != null)
            {
                int missileCount = 1;
                float SLVL = PlayerPrefs.GetFloat("SLVL");
                if (SLVL == 20)
                {
                    missileCount = 2;
                }
                else if (SLVL == 40)
                {
                    missileCount = 4;
                }
                else if (SLVL == 60)
                {
                    missileCount = 6;
                }
                else if (SLVL == 80)
                {
                    missileCount = 8;
                }
                else if (SLVL == 100)
                {
                    missileCount = 20;
                }
                else
                {
                    missileCount = 1;
                }

                for (int i = 0; i < missileCount; i++)
                {
                    // Index 0 uses laserSpawnPoint and index i from 1 to 19 uses laserSpawnPoint
                    // i, so the 20 missiles at SLVL 100 use every spawn point once.
                    Vector3 spawnPoint = new Vector3(0, 0, 0);
                    if (i == 1)
                    {
                        spawnPoint = laserSpawnPoint1.position;
                    }
                    else if (i == 2)
                    {
                        spawnPoint = laserSpawnPoint2.position;
                    }
                    else if (i == 3)
                    {
                        spawnPoint = laserSpawnPoint3.position;
                    }
                    else if (i == 4)
                    {
                        spawnPoint = laserSpawnPoint4.position;
                    }
                    else if (i == 5)
                    {
                        spawnPoint = laserSpawnPoint5.position;
                    }
                    else if (i == 6)
                    {
                        spawnPoint = laserSpawnPoint6.position;
                    }
                    else if (i == 7)
                    {
                        spawnPoint = laserSpawnPoint7.position;
                    }
                    else if (i == 8)
                    {
                        spawnPoint = laserSpawnPoint8.position;
                    }
                    else if (i == 9)
                    {
                        spawnPoint = laserSpawnPoint9.position;
                    }
                    else if (i == 10)
                    {
                        spawnPoint = laserSpawnPoint10.position;
                    }
                    else if (i == 11)
                    {
                        spawnPoint = laserSpawnPoint11.position;
                    }
                    else if (i == 12)
                    {
                        spawnPoint = laserSpawnPoint12.position;
                    }
                    else if (i == 13)
                    {
                        spawnPoint = laserSpawnPoint13.position;
                    }
                    else if (i == 14)
                    {
                        spawnPoint = laserSpawnPoint14.position;
                    }
                    else if (i == 15)
                    {
                        spawnPoint = laserSpawnPoint15.position;
                    }
                    else if (i == 16)
                    {
                        spawnPoint = laserSpawnPoint16.position;
                    }
                    else if (i == 17)
                    {
                        spawnPoint = laserSpawnPoint17.position;
                    }
                    else if (i == 18)
                    {
                        spawnPoint = laserSpawnPoint18.position;
                    }
                    else if (i == 19)
                    {
                        spawnPoint = laserSpawnPoint19.position;
                    }
                    else
                    {
                        spawnPoint = laserSpawnPoint.position;
                    }
                    NetworkObject missile = Runner.Spawn(missilePrefab, spawnPoint, laserSpawnPoint.rotation, Object.InputAuthority);
                    if (missile != null)
                    {
                        MilitaryMissile missileScript = missile.GetComponent<MilitaryMissile>();
                        if (missileScript != null)
                        {
                            // Each missile deals its prefab damage plus laserDamage, is credited
                            // to this player's name and is aimed at nearestObject.
                            missileScript.SetMissileProperties(missileScript.damage + laserDamage, NetworkPlayerName.ToString(), nearestObject);
                        }
                        else
                        {
                            Debug.LogError("Missile script not found on spawned object!");
                        }

                        Rigidbody missileRb = missile.GetComponent<Rigidbody>();
                        if (missileRb != null)
                            missileRb.velocity = laserSpawnPoint.forward * 1f;
                        // Set after each spawned missile. Every iteration writes the same
                        // reloadTime, so the whole volley shares one cooldown.
                        cooldown = reloadTime;
                    }
                }
            }
            else
            {
                Debug.Log("No target found in range to fire the missile.");
            }
        }
        else
        {
            Debug.Log("Missile is reloading... Please wait.");
        }
    }
    [Rpc(RpcSources.InputAuthority, RpcTargets.InputAuthority)]
    private void RPC_FireYamatoMissile()
    {
        // Skill version of the missile: gated by cooldownSkill instead of cooldown, with no energy
        // cost. It fires one missile from laserSpawnPoint dealing 5000 plus laserDamage, e.g. 5405
        // when laserDamage is 405.
        if (cooldownSkill == 0)
        {
            NetworkObject nearestObject = radarUI.FindNearestObject();
            if (nearestObject != null)
            {
                int missileCount = 1;

                // Fire the missiles
                for (int i = 0; i < missileCount; i++)
                {
                    NetworkObject missile = Runner.Spawn(YamatoMissilePrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);
                    if (missile != null)
                    {
                        MilitaryMissile missileScript = missile.GetComponent<MilitaryMissile>();
                        if (missileScript != null)
                        {
                            missileScript.SetMissileProperties(5000 + laserDamage, NetworkPlayerName.ToString(), nearestObject);
                        }
                        else
                        {
                            Debug.LogError("Missile script not found on spawned object!");
                        }

                        Rigidbody missileRb = missile.GetComponent<Rigidbody>();
                        if (missileRb != null)
                            missileRb.velocity = laserSpawnPoint.forward * 1f;
                        cooldownSkill = reloadTimeS;
                    }
                }
            }
            else
            {
                Debug.Log("No target found in range to fire the missile.");
            }
        }
        else
        {
            Debug.Log("Missile is reloading... Please wait.");
        }
    }


    // Function to fire a laser beam
    [Rpc(RpcSources.InputAuthority, RpcTargets.InputAuthority)]
    private void RPC_FireLaser()
    {
        // Check if enough time has passed since the last fire event
        if (cooldown == 0)
        {
            // The sound and energy cost come before the spawn, so they apply even if Spawn returns
            // null, while cooldown is set only once a laser exists.
            Fire.Play();
            energy -= 1;
            float CHOOSECHAR = PlayerPrefs.GetFloat("choosechar");
            float SLVL = PlayerPrefs.GetFloat("SLVL");
            GameObject laserPrefab = laserPrefab1;
            if (SLVL == 20)
            {
                laserPrefab = laserPrefab20;
            }
            else if (SLVL == 40)
            {
                laserPrefab = laserPrefab40;
            }
            else if (SLVL == 60)
            {
                laserPrefab = laserPrefab60;
            }
            else if (SLVL == 80)
            {
                laserPrefab = laserPrefab80;
            }
            else if (SLVL == 100)
            {
                laserPrefab = laserPrefab100;
            }
            // Spawn the laser beam at the spawn point
            NetworkObject laser = Runner.Spawn(laserPrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);

            if (laser != null)
            {
                Rigidbody laserRb = laser.GetComponent<Rigidbody>();
                Laser laserScript = laser.GetComponent<Laser>();


                if (laserScript != null)
                {
                    laserScript.SetDamage(laserDamage, NetworkPlayerName.ToString());
                }
                // Set the laser's direction and speed
                if (laserRb != null)
                {
                    // Lasers get the full laserSpeed, e.g. 170 units per second, whereas missiles
                    // start at 1.
                    laserRb.velocity = laserSpawnPoint.forward * laserSpeed;
                }


                cooldown = reloadTime;
            }
        }
    }
    // Function to fire a laser beam
    [Rpc(RpcSources.InputAuthority, RpcTargets.InputAuthority)]
    private void RPC_FireSerBigLaser()
    {
        // Check if enough time has passed since the last fire event
        if (cooldownSkill == 0)
        {
            // Shares laserDamage and laserSpeed with the normal laser, but spawns SerBigLaser,
            // passes damage through LaserForSerBigMagic, and uses cooldownSkill with reloadTimeS.
            Fire.Play();
            energy -= 1;
            // Spawn the laser beam at the spawn point
            NetworkObject laser = Runner.Spawn(SerBigLaser, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);

            if (laser != null)
            {
                Rigidbody laserRb = laser.GetComponent<Rigidbody>();
                LaserForSerBigMagic laserScript = laser.GetComponent<LaserForSerBigMagic>();


                if (laserScript != null)
                {
                    laserScript.SetDamage(laserDamage, NetworkPlayerName.ToString());
                }
                // Set the laser's direction and speed
                if (laserRb != null)
                {
                    laserRb.velocity = laserSpawnPoint.forward * laserSpeed;
                }


                cooldownSkill = reloadTimeS;
            }
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    void RPC_Coin()
    {
        // Declared as sent from and run on the state authority. It spawns one coin at a random
        // point in a ±5 unit cube around laserSpawnPoint, with this ship's input authority.
        float spawnRadius = 5f;
        Vector3 randomOffset = new Vector3(
            Random.Range(-spawnRadius, spawnRadius),
            Random.Range(-spawnRadius, spawnRadius),
            Random.Range(-spawnRadius, spawnRadius)
        );
        Runner.Spawn(coinPrefab, laserSpawnPoint.position +randomOffset, laserSpawnPoint.rotation, Object.InputAuthority);
    }


    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    void RPC_MiniExplosion()
    {
        // One explosion at the muzzle on each hit. RPC_Explosion below does the same with
        // ExploPrefab during DyingSlowly.
        Runner.Spawn(ExplPrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    void RPC_Explosion()
    {
        Runner.Spawn(ExploPrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);
    }
    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    void RPC_SpawnExplosion(Vector3 spawnPosition)
    {
        // Used by SpawnParticlesRandomly. The caller computes the position, and the rotation is
        // identity.
        Runner.Spawn(ExplPrefab, spawnPosition, Quaternion.identity, Object.InputAuthority);
    }

    // Coroutine to destroy the laser after a few seconds
    private IEnumerator DestroyLaserAfterDelay(NetworkObject laserObject, float delay)
    {
        yield return new WaitForSeconds(delay);
        Runner.Despawn(laserObject);
    }

    public void OnUpButtonPressed()
    {
        // The on-screen movement helpers apply force directly, on top of the keyboard force
        // applied later in the same step.
        ApplyMovement(transform.forward, forceMagnitude);
    }

    public void OnDownButtonPressed()
    {
        ApplyMovement(-transform.forward, forceMagnitude);
    }

    public void OnLeftButtonPressed()
    {
        ApplyMovement(-transform.right, forceMagnitude);
    }

    public void OnRightButtonPressed()
    {
        ApplyMovement(transform.right, forceMagnitude);
    }
    public void OnSkillButtonPressed()
    {
        // Same mapping as the Z key in FixedUpdate.
        float CHOOSECHAR = PlayerPrefs.GetFloat("choosechar");
        if (CHOOSECHAR == 2)
        {
            RPC_FireYamatoMissile();
        }
        else if (CHOOSECHAR == 0)
        {
            RPC_FireSerBigLaser();
        }
    }
    public void OnFireButtonPressed()
    {
        // Same mapping as the F key in FixedUpdate.
        float CHOOSECHAR = PlayerPrefs.GetFloat("choosechar");
        if (CHOOSECHAR == 1)
        {
            RPC_FireMissile();
        } // Fire missile
        else
        {
            RPC_FireLaser();
        }
    }
    public void OnSpeedButtonPressed()
    {
        // Forward boost at forceMagnitude times boostMultiplier, costing 0.2 energy per second.
        // Time.deltaTime is the fixed step because FixedUpdate calls this.
        if (isPlaying == 0)
        {
            SpeedSound.Play();
            isPlaying = 1;
        }
        ApplyMovement(transform.forward, forceMagnitude * boostMultiplier);
        energy -= 0.2f * Time.deltaTime;
    }
    public void OnSpeedReleasedButtonPressed()
    {
        // Resetting isPlaying lets the next press restart the sound.
        SpeedSound.Stop();
        isPlaying = 0;
    }

    private void ApplyMovement(Vector3 direction, float currentForceMagnitude)
    {
        // choosechar 1 scales the force by SLVL / 10, so 2.6 at SLVL 20 becomes 5.2. SLVL defaults
        // to 1 here, which gives a tenth of the force. The direction is normalized, so diagonals
        // are no faster.
        float SLVL = PlayerPrefs.GetFloat("SLVL", 1f); // Default to 1 if not found
        float CHOOSECHAR = PlayerPrefs.GetFloat("choosechar");
        if (CHOOSECHAR == 1)
        {
            currentForceMagnitude = currentForceMagnitude * SLVL / 10f;
        }
        if (rb != null && direction != Vector3.zero)
        {
            // Apply a continuous force for smooth acceleration
            rb.AddForce(direction.normalized * currentForceMagnitude, ForceMode.Acceleration);
        }
    }

    private void HandleMouseLook()
    {
        // Check for platform
        if (Application.platform == RuntimePlatform.Android)
        {
            // Android uses touch deltas; every other platform uses the mouse axes.
            HandleTouchLook(); // Handle touch look for Android
        }
        else
        {
            HandleMouseLookPC(); // Handle mouse look for PC
        }
    }

    // Handle mouse movement for camera look on PC
    private void HandleMouseLookPC()
    {
        // Get mouse movement, apply sensitivity multiplier
        float mouseX = Input.GetAxis("Mouse X") * lookSensitivity;
        // SmoothDamp moves only part of the way toward the target each step, spreading input over
        // about smoothTime seconds. Yaw is unbounded, pitch is clamped to ±90, and the Euler
        // rebuild always resets roll to 0.
        float mouseY = Input.GetAxis("Mouse Y") * lookSensitivity;

        // Apply smoothing to the mouse movement
        currentRotation.x = Mathf.SmoothDamp(currentRotation.x, currentRotation.x + mouseX, ref rotationVelocity.x, smoothTime);
        currentRotation.y = Mathf.SmoothDamp(currentRotation.y, currentRotation.y - mouseY, ref rotationVelocity.y, smoothTime); // Invert Y

        // Clamp vertical look to prevent flipping over
        currentRotation.y = Mathf.Clamp(currentRotation.y, -90f, 90f);

        // Apply the smoothed rotation to the camera (local rotation)
        transform.localRotation = Quaternion.Euler(currentRotation.y, currentRotation.x, 0);
    }

    // Handle touch movement for camera look on Android
    private void HandleTouchLook()
    {
        // Check for touch input
        for (int i = 0; i < Input.touchCount; i++)
        {
            // Every moving touch rotates the ship, including fingers on the on-screen control
            // areas. Touch deltas are scaled by Time.deltaTime, unlike the PC mouse path.
            Touch touch = Input.GetTouch(i);
            if (touch.phase == UnityEngine.TouchPhase.Moved)
            {
                float touchX = touch.deltaPosition.x * lookSensitivity * Time.deltaTime;
                float touchY = touch.deltaPosition.y * lookSensitivity * Time.deltaTime;

                // Apply smoothing for touch movement
                currentRotation.x = Mathf.SmoothDamp(currentRotation.x, currentRotation.x + touchX, ref rotationVelocity.x, smoothTime);
                currentRotation.y = Mathf.SmoothDamp(currentRotation.y, currentRotation.y - touchY, ref rotationVelocity.y, smoothTime); // Invert Y

                // Clamp vertical look to prevent flipping over
                currentRotation.y = Mathf.Clamp(currentRotation.y, -90f, 90f);

                // Apply the smoothed rotation to the camera (local rotation)
                transform.localRotation = Quaternion.Euler(currentRotation.y, currentRotation.x, 0);
            }
        }
    }
    private void UpdateSpeedDisplay()
    {
        if (speedText != null && rb != null)
        {
            // The shown value is velocity magnitude times 100, so 2.5 units per second reads
            // "Speed: 250 KM/h". Nothing is shown without speedText or a Rigidbody.
            float speed = rb.velocity.magnitude * 100;
            speedText.text = $"Speed: {speed:F0} KM/h";  // Move to UI text component if needed
        }
    }
}
