/*
 * Plays sound effects and looping per-scene music, each gated by sound and music settings read
 * from player prefs. A lazily resolved singleton reuses an existing SoundFXPlayer in the scene or
 * creates one on a new object that persists across scene loads. Start reads the settings,
 * subscribes to scene loads and registers short clips with AudioCenter, keeping the returned ids.
 * On each load, OnSceneLoaded picks a clip by scene name and hands it to playMusic, which restarts
 * the shared source. The flags are cached, so refreshData must be called again after the settings
 * change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundFXPlayer : MonoBehaviour
{
    public AudioClip buySound;
    public AudioClip baseMusic;
    public AudioClip mineMusic;
    public AudioClip refineryMusic;
    public AudioClip shopMusic;
    public AudioClip gameMusic;
    public AudioClip gameMusicLose;
    public AudioClip gameMusicWin;
    public AudioClip weaponBulletImpact;
    public AudioClip weaponRocketImpact;
    public AudioClip reloadWeapon;
    public AudioClip lowHP;
    public AudioClip droidHit;
    public AudioClip closeCombatMonsterHit;
    public AudioClip playerHit;
    public AudioClip playerDead;
    public AudioClip droidDeath;
    public AudioClip boosterQuake;
    public AudioClip boosterFireBarrel;
    public AudioClip boosterIce;
    public AudioClip monsterDeath;
    public AudioClip monsterCloseDeath;
    public AudioClip jumperJump;
    public AudioClip bossApear;
    public AudioClip bossAgroSpawn;
    public AudioClip refineryNoise;
    public AudioClip mineCollectResource;
    public AudioClip refineryCloseCan;

    public AudioSource source;
    public AudioSource source_refinery;

    private static SoundFXPlayer _instance;
    /// <summary>
    /// Both flags stay false until refreshData runs in Start, so any sound or music requested
    /// before then is silently skipped.
    /// </summary>
    private bool soundOn = false;
    private bool musicOn = false;

    /// <summary>
    /// Ids returned by AudioCenter.loadSound in Start; they keep their default of zero until Start
    /// has run.
    /// </summary>
    public int buttonClickID;
    public int mineClickID;

    public int weaponPistolID;
    public int weaponSMGID;
    public int weaponShotgunID;
    public int weaponRocketID;


    public static SoundFXPlayer instance
    {
        get
        {
            // Unity overloads == for its objects, so a destroyed instance also tests as null here
            // and is looked up again.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<SoundFXPlayer>();
                if (_instance == null)
                {
                    // The created component starts with none of its clip or source fields
                    // assigned.
                    GameObject container = new GameObject("SoundFXManager");
                    GameObject.DontDestroyOnLoad(container);
                    _instance = container.AddComponent<SoundFXPlayer>();
                }
            }
            return _instance;
        }
    }

    void Start() {
        refreshData();

        // The handler is removed again in OnDestroy, so a destroyed player is not called on later
        // scene loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
        buttonClickID = AudioCenter.loadSound("ButtonsClick", ".wav");
        mineClickID = AudioCenter.loadSound("MineClick", ".wav");

        weaponPistolID = AudioCenter.loadSound("PistolShoot", ".wav");
        weaponSMGID = AudioCenter.loadSound("SMGShoot", ".wav");
        weaponShotgunID = AudioCenter.loadSound("ShotgunShoot", ".mp3");
        weaponRocketID = AudioCenter.loadSound("RocketShoot", ".mp3");
    }

    void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void refreshData()
    {
        // A missing key reads as false, so sound and music start off until they are saved as on.
        soundOn = PlayerPrefsUtility.GetBool(RegistryManager.sound, false);
        musicOn = PlayerPrefsUtility.GetBool(RegistryManager.music, false);
    }

    public void buttonClick() {
        if (!soundOn)
        {
            return;
        }
        AudioCenter.playSound(buttonClickID);
    }

    public void buySoundPlay() {
        if (!soundOn)
        {
            return;
        }
        // Unlike playSound, this plays at the position of the object tagged MainCamera, at volume
        // 0.5.
        AudioSource.PlayClipAtPoint(buySound, GameObject.FindGameObjectWithTag("MainCamera").transform.position, 0.5f);
    }

    /// <summary>
    /// Clips play once at the main camera's position, with a default volume of 0.1.
    /// </summary>
    public void playSound(AudioClip sound, float vol = 0.1f) {
        if (!soundOn)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, vol);
    }

    /// <summary>
    /// Only the music source is stopped; clips already started by PlayClipAtPoint keep playing.
    /// </summary>
    public void stopAllSound() {
        source.Stop();
    }
    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode){
        switch (scene.name) {
        case "Base":
            if (!musicOn) break;
            playMusic(baseMusic);
            break;
        case "Shop":
            if (!musicOn) break;
            playMusic(shopMusic);
            break;
        // No case here, so whatever music was already playing carries on into this scene.
        case "LevelChoser":
                break;
        case "Game":
            if (!musicOn) break;
            playMusic(gameMusic);
            break;
        case "Mine":
            if (!musicOn) break;
            playMusic(mineMusic);
            break;
        case "Refinery":
            // The refinery source is looked up before the music check, so it is set even when
            // music is off.
            source_refinery = GameObject.FindGameObjectWithTag("refinery_source").GetComponent<AudioSource>();
            if (!musicOn) break;
            playMusic(refineryMusic);
            break;
        }
    }

    /// <summary>
    /// Stops the current track, then loops the new clip at a fixed volume of 0.05.
    /// </summary>
    public void playMusic(AudioClip music) {
        if (!musicOn)
        {
            return;
        }
        source.Stop();
        source.clip = music;
        source.loop = true;
        source.volume = 0.05f;
        source.Play();
    }
}
