/*
 * Runs one battle scene. Start reads the mission settings from MissionControl and the saved prefs,
 * then opens wave 1. Each frame, Update calls checkWin and then spawns at most one regular enemy
 * while canSpawn is true; a coroutine turns canSpawn back on after enemyCooldownTime. checkWin
 * picks its rule by the missionType string. On an end state or a cleared wave it sets victory or
 * lose, shows the exit panel and sets Time.timeScale to 0. nextWave, restartLevel, toBase and exit
 * put time back to 1. checkWin only reads enemyKilled, enemyMissed, enemyCaptured and
 * bossDefeated; nothing in this class changes them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMechanic : MonoBehaviour
{
    [Header("Кнопки игровые")]
    public Button pauseButton;
    public Button zoomButton;
    public Button weaponSwapButton;
    public GameObject fireButton;
    public GameObject joystick;
    public Button toBaseButton;
    
    [Space(10)]
    public GameObject controlArrow;
    public GameObject fireArrow;
    public GameObject swapArrow;
    public GameObject healthArrow;
    [Space(10)]
    public GameObject gameField;
    public GameObject bossHealth;
    public GameObject jumper { get; set; }
    public LinkLibrary links;
    /// <summary>
    /// Counts jumpers spawned by generateEnemyByType and is never reset here. Update tries a jumper
    /// only while it is 0, 1 or 2, so a scene gets at most three jumpers.
    /// </summary>
    private int jumperCount = 0;
    /// <summary>
    /// When true, Update never tries to spawn a jumper, and a beatEnemy win also advances the
    /// Tutorial sub-phase.
    /// </summary>
    public bool isTutorial { get; set; }
    public AudioSource source;
    
    /// <summary>
    /// Prefab pool for regular enemies, looked up by Enemy.getType(). The random index picked in
    /// generateEnemy only supplies the spawn position passed to Instantiate.
    /// </summary>
    public List<GameObject> enemy = new List<GameObject>();
    public List<GameObject> enemyForCaptureList = new List<GameObject>();
    /// <summary>
    /// Index 0 is spawned for mission number 5 and index 1 for mission number 11.
    /// </summary>
    public List<GameObject> bossesList = new List<GameObject>();
    /// <summary>
    /// Compared with Random.Range(0, 101), which gives 101 values (0 to 100), so 5 means a 5 in 101
    /// chance for each spawn pass.
    /// </summary>
    public int jumperSpawnChance = 5;
    /// <summary>
    /// The wait uses WaitForSeconds, which runs on scaled time, so spawning also stays stopped
    /// while timeScale is 0.
    /// </summary>
    public float enemyCooldownTime = 2f;
    [HideInInspector] public List<Enemy> enemyList = new List<Enemy>();
    [HideInInspector] public PlayerControl playerControl;

    public Text enemyCountText;
    public Text waveCountText;

    /// <summary>
    /// Copied from MissionControl in Start and passed to every Enemy.set call.
    /// </summary>
    [HideInInspector] private float depth;

    public GameObject exitPanel;

    public GameObject nextWaveButton;
    public GameObject restartBtn;
    public GameObject onBaseBtn;
    public Text exitPanelText;
    public GameObject pauseMenu;
    public GameObject tapPanel;
    public ResourcesPanel resources;

    /// <summary>
    /// The spawn gate. Every spawn path except the boss branch clears it, and enemyCooldown sets it
    /// again.
    /// </summary>
    [HideInInspector] public bool canSpawn = true;
    private int randomEnemy;
    private float randomEnemyZAngle;
    private GameObject tempGO;
    private Vector3 startEnemyPosition;

    /// <summary>
    /// Regular spawns left in the current wave. Update decrements it once per spawn pass; nextWave
    /// recomputes it.
    /// </summary>
    public int enemyCount = 0;
    /// <summary>
    /// Enemy counter shown on screen. It is set to enemyCount at each wave start and raised by one
    /// for each jumper, because jumpers do not use up enemyCount.
    /// </summary>
    [HideInInspector] public int enemyStay = 0;
    [HideInInspector] public int enemyKilled = 0;
    [HideInInspector] public int enemyMissed = 0;
    [HideInInspector] public int enemyCaptured = 0;
    [HideInInspector] public int resourceCollected = 0;
    /// <summary>
    /// Starts at 0 and becomes 1 when Start calls nextWave, so it holds the number of the wave
    /// being played.
    /// </summary>
    public int waveCount = 0;

    /// <summary>
    /// Saved credits read in Start. For unlimitedWaves, the reward shown is this value minus the
    /// value stored in prefs. restartLevel always writes it back, and toBase writes it back only
    /// for unlimitedWaves.
    /// </summary>
    [HideInInspector] public int credits = 0;

    /// <summary>
    /// victory is also set for the between-wave panel, and nextWave clears it. lose is never
    /// cleared here, so only loading a scene ends a lost state.
    /// </summary>
    [HideInInspector] public bool victory, lose, bossDefeated;
    private bool bossSpawned;
    public Text missionGoal;
    private MissionControl missionControl;
    private string missionType;

    //mission info
    private int waveToWin;
    private int enemyToWin;
    private string[] enemyTypes;
    private int missedEnemiesToLose;
    /// <summary>
    /// Used only in capture missions and starts at 0. Random.Range(0, 100) gives 0 to 99, and a
    /// capture enemy spawns when the roll is at or below this value. At 0 the chance is 1/100;
    /// after ten regular spawns it is 11/100. A capture spawn resets it to 0.
    /// </summary>
    private int specialEnemyChance;
    private int enemyCaptureToWin;
    private int collectResourceToWin;

    public GameObject getResourceImg;
        

    [Header("Localisation")] [Space(10)] 
    public Text ButtonRestartText;
    public Text ButtonNextWaveText;
    public Text ButtonExitText;
    public Text ButtonPauseExitText;
    public Text ButtonPauseResumeText;
    public Text MissionInfoText;
    public Text EnemyLeft;
    public Text tapOnScreenText;
    
    // Start is called before the first frame update
    void Start()
    {
        // Sets normal speed because earlier end or pause states leave timeScale at 0.
        Time.timeScale = 1;
        // Snapshot of saved credits. The unlimitedWaves reward is worked out against the value
        // still in prefs.
        credits = PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits, 0);
        enemyCountText.text = enemyStay.ToString();
        playerControl = FindObjectOfType<PlayerControl>();
        missionControl = FindObjectOfType<MissionControl>();
        joystick.SetActive(true);
        
        missionType = PlayerPrefsUtility.GetEncryptedString(RegistryManager.currentMissionType, string.Empty);
        waveToWin = missionControl.WavesToWin;
        enemyToWin = missionControl.EnemyCountToWin;
        // nextWave below overwrites this right away, using waveCount 1 and a cap of 30.
        enemyCount = missionControl.EnemyStartWaveCount;
        missedEnemiesToLose = missionControl.DoNotMissEnemy;
        enemyCaptureToWin = missionControl.CaptureEnemy;
        collectResourceToWin = missionControl.CollectResources;
        // getRandomEnemy indexes this array, so the mission needs at least one enemy type for the
        // spawning missions that use it.
        enemyTypes = missionControl.EnemiesTypes.ToArray();
        depth = missionControl.Depth;
        bossHealth.SetActive(missionType == "defeatBoss");
        
        // Must run after missionControl is found, because it reads EnemyStartWaveCount. It also
        // hides the exit panel and starts the game music.
        nextWave();
        updateMissionInfo();

        ButtonRestartText.text = Localisation.instance.localDictionary["exitmenu_restart_button"];
        ButtonExitText.text = Localisation.instance.localDictionary["exitmenu_exit_button"];
        ButtonPauseExitText.text = Localisation.instance.localDictionary["pausemenu_exit_button"];
        ButtonNextWaveText.text = Localisation.instance.localDictionary["exitmenu_next_wave_button"];
        MissionInfoText.text = Localisation.instance.localDictionary["pausemenu_mission_info"];
        EnemyLeft.text = Localisation.instance.localDictionary["game_enemy_left"];
        ButtonPauseResumeText.text = Localisation.instance.localDictionary["pausemenu_resume_button"];
        tapOnScreenText.text = Localisation.instance.localDictionary["jumper_tap"];

        // When the tutorial is finished the hint arrows are destroyed. Otherwise they are only
        // deactivated, so they stay in the scene.
        if (PlayerPrefsUtility.GetEncryptedInt(RegistryManager.tutorialEnd, 0) == 1)
        {
            Destroy(controlArrow);
            Destroy(fireArrow);
            Destroy(swapArrow);
            Destroy(healthArrow);
        }
        else
        {
            controlArrow.SetActive(false);
            fireArrow.SetActive(false);
            swapArrow.SetActive(false);
            healthArrow.SetActive(false);
        }

        tapPanel.SetActive(false);
        
        resources.hide();
    }

    // Update is called once per frame
    void Update()
    {
        // After an end state or a cleared wave, no checks or spawns run until nextWave clears
        // victory.
        if (victory || lose)
            return;
        // Runs before spawning, so a death reported by PlayerControl is caught before any new
        // enemy is added this frame.
        checkWin();
        
        enemyCountText.text = enemyStay.ToString();
        if (canSpawn)
        {
            // A fully spawned wave leaves canSpawn true. From then on only checkWin acts, waiting
            // for enemyList to empty.
            if (enemyCount == 0)
                return;

            // A jumper attempt is separate from the regular spawn. Both can happen in the same
            // frame, and only the regular spawn uses up enemyCount.
            if (UnityEngine.Random.Range(0, 101) < jumperSpawnChance && jumperCount <= 2 && !isTutorial)
            {
                generateEnemyByType("jumper");
            }

            generateEnemy();

            // A cooldown starts on every pass. In defeatBoss missions generateEnemy leaves
            // canSpawn true, so enemyCount drops by one per frame until it reaches zero, and the
            // boss appears on the first pass only.
            StartCoroutine(enemyCooldown());
            enemyCount--;
        }
        else
        {
            return;
        }
    }

    private IEnumerator enemyCooldown()
    {
        yield return new WaitForSeconds(enemyCooldownTime);
        canSpawn = true;
    }
    
    /// <summary>
    /// Chooses a prefab by mission type, parents it under gameField, sets its scale, local start
    /// position and Z spin, adds it to enemyList and calls set with a start point and a target
    /// point. Callers in Update decrement enemyCount after this returns.
    /// </summary>
    private void generateEnemy()
    {
        if (missionType == "capture")
        {
            var random = UnityEngine.Random.Range(0, 100);

            // A regular enemy is picked when the roll is above specialEnemyChance. Raising the
            // counter makes a capture enemy more likely on later passes.
            if (random > specialEnemyChance)
            {
                specialEnemyChance++;
                canSpawn = false;
                randomEnemy = UnityEngine.Random.Range(0, enemy.Count);
                // Range(0, 37) gives 0 to 36, so the angle is 0 to 360 in steps of 10. Both ends
                // give the same facing.
                randomEnemyZAngle = UnityEngine.Random.Range(0, 37) * 10;
                // Local (0,3,0) inside gameField. The target passed to set is (0,-1,0), keeping
                // the same x and z.
                startEnemyPosition = new Vector3(0, 3, 0);

                tempGO = Instantiate(getRandomEnemy(enemyTypes), enemy[randomEnemy].transform.position, new Quaternion());
                // Parenting happens first, so the scale and localPosition set next are relative to
                // gameField.
                tempGO.transform.SetParent(gameField.transform);
                tempGO.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                tempGO.transform.localPosition = startEnemyPosition;
                tempGO.transform.eulerAngles = new Vector3(0, 0, randomEnemyZAngle);
                enemyList.Add(tempGO.GetComponent<Enemy>());
                tempGO.GetComponent<Enemy>().set(startEnemyPosition, new Vector3(startEnemyPosition.x, -1, startEnemyPosition.z), depth, links);
            }
            else
            {
                specialEnemyChance = 0;
                canSpawn = false;
                randomEnemy = UnityEngine.Random.Range(0, enemyForCaptureList.Count);
                randomEnemyZAngle = UnityEngine.Random.Range(0, 37) * 10;
                startEnemyPosition = new Vector3(0, 3, 0);

                tempGO = Instantiate(enemyForCaptureList[randomEnemy], enemyForCaptureList[randomEnemy].transform.position, new Quaternion());
                tempGO.transform.SetParent(gameField.transform);
                tempGO.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                tempGO.transform.localPosition = startEnemyPosition;
                tempGO.transform.eulerAngles = new Vector3(0, 0, randomEnemyZAngle);
                enemyList.Add(tempGO.GetComponent<Enemy>());
                tempGO.GetComponent<Enemy>().set(startEnemyPosition, new Vector3(startEnemyPosition.x, -1, startEnemyPosition.z), depth, links);
            }
        }
        else if (missionType == "defeatBoss")
        {
            // Only mission numbers 5 and 11 place a boss, and bossSpawned stops any repeat. For
            // other mission numbers this branch spawns nothing.
            if (!bossSpawned)
            {
                if (missionControl.MissionNumber == 5)
                {
                    tempGO = Instantiate(bossesList[0], bossesList[0].transform.position, new Quaternion());
                    tempGO.transform.SetParent(gameField.transform);
                    tempGO.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    tempGO.transform.localPosition = new Vector3(0f, 1, 0f);
                    bossSpawned = true;
                }

                if (missionControl.MissionNumber == 11)
                {
                    tempGO = Instantiate(bossesList[1], bossesList[1].transform.position, new Quaternion());
                    tempGO.transform.SetParent(gameField.transform);
                    tempGO.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    tempGO.transform.localPosition = new Vector3(0f, 0f, 0f);
                    bossSpawned = true;
                }
            }
        }
        else
        {
            canSpawn = false;
            randomEnemy = UnityEngine.Random.Range(0, enemy.Count);
            randomEnemyZAngle = UnityEngine.Random.Range(0, 37) * 10;
            startEnemyPosition = new Vector3(0, 3, 0);

            tempGO = Instantiate(getRandomEnemy(enemyTypes), enemy[randomEnemy].transform.position, new Quaternion());
            tempGO.transform.SetParent(gameField.transform);
            tempGO.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            tempGO.transform.localPosition = startEnemyPosition;
            tempGO.transform.eulerAngles = new Vector3(0, 0, randomEnemyZAngle);
            enemyList.Add(tempGO.GetComponent<Enemy>());
            tempGO.GetComponent<Enemy>().set(startEnemyPosition, new Vector3(startEnemyPosition.x, -1, startEnemyPosition.z), depth, links);
        }
    }

    /// <summary>
    /// Picks one type string at random, then scans the whole pool, so the last prefab with a
    /// matching type wins. If no prefab matches, index stays 0 and the first prefab is returned.
    /// Example: for types {"a","b"} with "b" rolled and a pool [a1, b1], the result is b1.
    /// </summary>
    private GameObject getRandomEnemy(string[] types)
    {
        string randomType = types[UnityEngine.Random.Range(0, types.Length)];
        int index = 0;
        foreach (var enemyPrefab in enemy)
        {
            if(enemyPrefab.GetComponent<Enemy>().getType() == randomType)
                index = enemy.IndexOf(enemyPrefab);
        }
        return enemy[index];
    }

    /// <summary>
    /// Same scan as getRandomEnemy but for a given type. It falls back to the first prefab when
    /// nothing matches.
    /// </summary>
    private GameObject getEnemyByType(string type)
    {
        int index = 0;
        foreach (var enemyPrefab in enemy)
        {
            if(enemyPrefab.GetComponent<Enemy>().getType() == type)
                index = enemy.IndexOf(enemyPrefab);
        }
        return enemy[index];
    }
    
    private void generateEnemyByType(string type)
    {
        // Refuses to spawn while any "jumper" is in enemyList, whatever type was passed in. This
        // keeps at most one listed jumper at a time.
        foreach (var enemyScript in enemyList)
        {
            if (enemyScript.getType() == "jumper")
            {
                return;
            }
        }

        canSpawn = false;
        randomEnemyZAngle = UnityEngine.Random.Range(0, 37) * 10;
        startEnemyPosition = new Vector3(0, 3, 0);

        // Spawned at the origin, then moved by the local position below. It is flatter on Z than
        // regular enemies.
        tempGO = Instantiate(getEnemyByType(type), new Vector3(), new Quaternion());
        tempGO.transform.SetParent(gameField.transform);
        tempGO.transform.localScale = new Vector3(0.1f, 0.1f, 0.05f);
        tempGO.transform.localPosition = startEnemyPosition;
        tempGO.transform.eulerAngles = new Vector3(0, 0, randomEnemyZAngle);
        enemyList.Add(tempGO.GetComponent<Enemy>());
        tempGO.GetComponent<Enemy>().set(startEnemyPosition, new Vector3(startEnemyPosition.x, -1, startEnemyPosition.z), depth, links);

        // Jumpers are extra to the wave, so the on-screen count goes up here and enemyCount does
        // not change.
        enemyStay++;
        jumperCount++;
    }

    public void checkWin()
    {
        // The lose check comes before every mission rule, so death or base loss wins over any goal
        // met in the same frame.
        if (playerControl.dead || playerControl.baseDestroyed)
        {
            if (missionType == "unlimitedWaves")
            {
                // In unlimitedWaves a reward popup first shows the credits earned this run. The
                // exit panel only appears from the popup's callback.
                FindObjectOfType<RewardPopUp>()
                    .createRewardPanel(new RewardPopUp.RewardItemTypes[] { RewardPopUp.RewardItemTypes.Credits },
                        new int[] { (credits - PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits, 0)) },
                        true, () =>
                        {
                            exitPanel.SetActive(true);
                            nextWaveButton.SetActive(false);
                            onBaseBtn.SetActive(true);
                            restartBtn.SetActive(true);
                            onBaseBtn.SetActive(true);
                        });
            }
            else
            {
                exitPanel.SetActive(true);
                nextWaveButton.SetActive(false);
                onBaseBtn.SetActive(true);
                restartBtn.SetActive(true);
            }

            exitPanelText.text = Localisation.instance.localDictionary["exitmenu_fail"];
            // Plays playerDead when the base was destroyed, otherwise droidDeath.
            SoundFXPlayer.instance.playSound(playerControl.baseDestroyed ? 
                SoundFXPlayer.instance.playerDead : SoundFXPlayer.instance.droidDeath, 0.1f);
            SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicLose);
            lose = true;
            // Freezing time stops enemy cooldowns. Setting lose makes Update skip all later
            // frames.
            Time.timeScale = 0;
            return;
        }

        // beatEnemy wins as soon as enemyKilled reaches enemyToWin, even in the middle of a wave.
        // Otherwise a cleared and fully spawned wave shows the next-wave panel.
        if (missionType == "beatEnemy")
        {
            if (enemyKilled >= enemyToWin)
            {
                if (isTutorial)
                {
                    FindObjectOfType<Tutorial>().nextSubPhase();
                }
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_succes"];
                // The success panel is shown from missionComplete's callback, not at once. The
                // text and timeScale are set straight away.
                missionControl.missionComplete(() =>
                {
                    exitPanel.SetActive(true);
                    nextWaveButton.SetActive(false);
                    restartBtn.SetActive(false);
                    onBaseBtn.SetActive(true);
                });
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                Time.timeScale = 0;
            }
            else if (enemyList.Count == 0 && enemyCount == 0)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_next_wave"];
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                exitPanel.SetActive(true);
                restartBtn.SetActive(false);
                onBaseBtn.SetActive(false);
                Time.timeScale = 0;
            }
        }
        else if (missionType == "completeWave")
        {
            if (enemyList.Count == 0 && enemyCount == 0)
            {
                // waveCount already counts the current wave. With waveToWin 3, the third cleared
                // wave is a success and the first two show the next-wave button.
                if (waveCount >= waveToWin)
                {

                    exitPanelText.text = Localisation.instance.localDictionary["exitmenu_succes"];
                    missionControl.missionComplete(() =>
                    {
                        exitPanel.SetActive(true);
                        nextWaveButton.SetActive(false);
                        restartBtn.SetActive(false);
                        onBaseBtn.SetActive(true);
                    });
                    SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                    victory = true;
                    Time.timeScale = 0;
                }
                else
                {
                    exitPanelText.text = Localisation.instance.localDictionary["exitmenu_next_wave"];
                    SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                    victory = true;
                    exitPanel.SetActive(true);
                    restartBtn.SetActive(false);
                    nextWaveButton.SetActive(true);
                    onBaseBtn.SetActive(false);
                    Time.timeScale = 0;
                }
            }
        }
        else if (missionType == "doNotMissEnemy")
        {
            // A wave counts as cleared only while enemyMissed is below the limit. This makes it
            // exclusive with the lose check below in the same call.
            if (enemyList.Count == 0 && enemyCount == 0 && enemyMissed < missedEnemiesToLose)
            {
                if (waveCount >= waveToWin)
                {
                    exitPanelText.text = Localisation.instance.localDictionary["exitmenu_succes"];
                    missionControl.missionComplete(() =>
                    {
                        exitPanel.SetActive(true);
                        nextWaveButton.SetActive(false);
                        restartBtn.SetActive(false);
                        onBaseBtn.SetActive(true);
                    });
                    SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                    victory = true;
                    Time.timeScale = 0;
                }
                else
                {
                    exitPanelText.text = Localisation.instance.localDictionary["exitmenu_next_wave"];
                    SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                    victory = true;
                    exitPanel.SetActive(true);
                    restartBtn.SetActive(false);
                    onBaseBtn.SetActive(false);
                    Time.timeScale = 0;
                }
            }

            // The miss limit is checked every frame, not just at wave end. With a limit of 3, the
            // third miss loses at once.
            if (enemyMissed >= missedEnemiesToLose)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_fail"];
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicLose);
                lose = true;
                exitPanel.SetActive(true);
                nextWaveButton.SetActive(false);
                onBaseBtn.SetActive(true);
                restartBtn.SetActive(true);
                Time.timeScale = 0;
            }
        }
        else if (missionType == "capture")
        {
            // Capture wins on reaching the capture target. A cleared wave without enough captures
            // offers the next wave.
            if (enemyCaptured >= enemyCaptureToWin)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_succes"];
                missionControl.missionComplete(() =>
                {
                    exitPanel.SetActive(true);
                    nextWaveButton.SetActive(false);
                    restartBtn.SetActive(false);
                    onBaseBtn.SetActive(true);
                });
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                Time.timeScale = 0;
            }
            else if (enemyList.Count == 0 && enemyCount == 0)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_next_wave"];
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                exitPanel.SetActive(true);
                restartBtn.SetActive(false);
                onBaseBtn.SetActive(false);
                nextWaveButton.SetActive(true);
                Time.timeScale = 0;
            }
        }
        else if (missionType == "collectRes")
        {
            // resourceCollected is raised by showResources.
            if (resourceCollected >= collectResourceToWin)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_succes"];
                missionControl.missionComplete(() =>
                {
                    exitPanel.SetActive(true);
                    nextWaveButton.SetActive(false);
                    restartBtn.SetActive(false);
                    onBaseBtn.SetActive(true);
                });
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                Time.timeScale = 0;
            }
            else if (enemyList.Count == 0 && enemyCount == 0)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_next_wave"];
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                exitPanel.SetActive(true);
                restartBtn.SetActive(false);
                onBaseBtn.SetActive(false);
                Time.timeScale = 0;
            }
        }
        else if (missionType == "defeatBoss")
        {
            // Success also needs enemyList to be empty, so enemies left over after the boss falls
            // delay the win.
            if (bossDefeated && enemyList.Count == 0)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_succes"];
                missionControl.missionComplete(() =>
                {
                    exitPanel.SetActive(true);
                    nextWaveButton.SetActive(false);
                    restartBtn.SetActive(false);
                    onBaseBtn.SetActive(true);
                });
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                Time.timeScale = 0;
            }
        }
        else if (missionType == "unlimitedWaves")
        {
            // This mode has no success branch. Every cleared wave offers the next one, and the run
            // ends only through the lose check.
            if (enemyList.Count == 0 && enemyCount == 0)
            {
                exitPanelText.text = Localisation.instance.localDictionary["exitmenu_next_wave"];
                SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusicWin);
                victory = true;
                exitPanel.SetActive(true);
                nextWaveButton.SetActive(true);
                restartBtn.SetActive(false);
                Time.timeScale = 0;
            }
        }
    }

    /// <summary>
    /// Saves credits for every mission type before reloading the Game scene.
    /// </summary>
    public void restartLevel()
    {
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, credits);
        Time.timeScale = 1;
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Credits are saved only for unlimitedWaves. exit below saves nothing.
    /// </summary>
    public void toBase()
    {
        if (missionType == "unlimitedWaves")
        {
            PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, credits);
        }

        Time.timeScale = 1;
        LoadManager.instance.loadScene("Base");
    }

    public void exit()
    {
        Time.timeScale = 1;
        LoadManager.instance.loadScene("Base");
    }

    /// <summary>
    /// Starts the next wave: waveCount goes up by one, spawns are reset and play resumes.
    /// </summary>
    public void nextWave()
    {
        waveCount++;
        // Wave size grows with the wave number and is capped at 30. With EnemyStartWaveCount 4,
        // waves 1, 2 and 8 get 4, 8 and min(32, 30) = 30.
        enemyCount = Mathf.Min(waveCount * missionControl.EnemyStartWaveCount,30);
        enemyStay = enemyCount;
        victory = false;
        // Hides the between-wave panel. Clearing victory on the line above lets Update spawn
        // again.
        exitPanel.SetActive(false);
        SoundFXPlayer.instance.playMusic(SoundFXPlayer.instance.gameMusic);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Builds the goal text from localised prefixes and current counters. Start calls it once, and
    /// PauseManager calls it before showing the pause menu.
    /// </summary>
    public void updateMissionInfo()
    {
        if (missionType == "beatEnemy")
        {
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_beat"] +
                               this.enemyKilled + "/" + this.enemyToWin;
        }
        else if (missionType == "completeWave")
        {
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_waves"] +
                               this.waveCount + "/" + this.waveToWin;
        }
        else if (missionType == "doNotMissEnemy")
        {
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_do_not_miss"] +
                               this.waveCount + "/" + this.waveToWin + "\n" +
                               Localisation.instance.localDictionary["pausemenu_mission_info_do_not_miss_add"] +
                               this.enemyMissed;
        }
        else if (missionType == "capture")
        {
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_capture"] +
                               this.enemyCaptured + "/" + this.enemyCaptureToWin;
        }
        else if (missionType == "collectRes")
        {
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_collect"] +
                               this.resourceCollected + "/" + this.collectResourceToWin;
        }
        else if (missionType == "defeatBoss")
        {
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_defeat_boss"];
        }
        else if (missionType == "unlimitedWaves")
        {
            // Shows credits earned in this run as the gap between current credits and the saved
            // value.
            missionGoal.text = Localisation.instance.localDictionary["pausemenu_mission_info_unlimited"]
                               + "\n" + Localisation.instance.localDictionary["pausemenu_mission_info_unlimited_reward"]
                               + " " + (credits - PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits, 0));
        }
    }

    /// <summary>
    /// Does something only in collectRes missions, checked through missionControl.MissionType. On a
    /// 1-in-5 roll (Range(0, 5) gives 0 to 4), it spawns an icon at parent, moves it under
    /// gameField and counts one collected resource.
    /// </summary>
    public void showResources(Transform parent)
    {
        if(missionControl.MissionType != "collectRes")
            return;
        if (UnityEngine.Random.Range(0, 5) == 0)
        {
            GameObject icon = Instantiate(getResourceImg, parent.position, parent.rotation, parent);
            // SetParent keeps the world position by default, so the icon stays where parent was.
            icon.transform.SetParent(gameField.transform);
            resourceCollected++;
        }
    }
}
