/*
 * Drives the mission-select screen. Awake reads the encrypted save to unlock and colour mission
 * buttons, builds one button per unlocked weapon and restores the two equipped weapon slots.
 * Opening a mission asks MissionControl to load that mission's parameters, then rebuilds the
 * objective text, enemy icons and reward icons from them. Enemy icons open a monster info panel
 * filled from the prefab's EnemyInfo, with the zoo camera moved along z to frame that monster.
 * Weapon choice goes through gunNum, set by openWeaponChoser, then setWeapon, which writes both
 * slots back to PlayerPrefsUtility.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelChoserManager : MonoBehaviour {

    public bool isTutorial { get; set; }

    public PanelManager panelManager;

    public GameObject missionChoserPanel;
    public Button[] missionBTNs;
    /// <summary>
    /// Image on the second child of each mission button, tinted green when that mission is done.
    /// </summary>
    private Image[] missionImages;
    public Button specialMission;
    public Button backToBase;

    public Button startButton;
    public Button cancelButton;

    public GameObject missionPanel;
    public GameObject equipPanel;
    public GameObject weaponChosePanel;
    public GameObject monsterInfoPanel;
    public GameObject zooCamera;

    public Text missionDetailLocal;
    public Text primeWeaponLocal;
    public Text secWeaponLocal;
    public Text missionSelectLocal;

    public Text missionDetail;
    public Text missionNumberText;

    public RectTransform enemyContentPanel;
    public RectTransform rewardContentPanel;
    public RectTransform weaponContentPanel;

    public Sprite[] rewardPics;
    public Sprite[] enemiesPics;

    public GameObject rewardPrefab;
    public GameObject[] enemyPrefabs;
    public GameObject[] captureEnemyPrefab;
    public GameObject weaponPrefab;

    private string completedMissions;
    private string[] completeDataArray;

    private MissionControl missionInfo;

    /// <summary>
    /// Scratch reference reused by every instantiation loop in this class.
    /// </summary>
    private GameObject tempGO;
    private string[] tempAr;

    /// <summary>
    /// Slot that setWeapon writes: 1 for the first slot, any other value for the second.
    /// </summary>
    private int gunNum;

    private Weapons weapons;

    public RectTransform weapon1;
    public RectTransform weapon2;

    /// <summary>
    /// Ids parsed from the saved unlocked-weapons string; only weapons listed here get a button.
    /// </summary>
    private List<float> weaponsId = new List<float>();
    /// <summary>
    /// Filled in step with buttonList, so entry k holds the weapon id of button k.
    /// </summary>
    private List<float> ids = new List<float>();

    private List<Button> buttonList = new List<Button>();

    [Space(10)]
    [Header("Monster Info Panel")]
    public Text monsterHealthText;
    public Text monsterHealthAmount;
    public Text monsterSpeedText;
    public Text monsterSpeedAmount;
    public Text monsterPowerText;
    public Text monsterPowerAmount;
    public Text monsterRewardText;
    public Text monsterRewardAmount;
    public Text monsterDescriptionText;

    public Animator tutorialAnimator;
    public GameObject tutorialSMPoiner;

    private void Awake()
    {
        weapons = FindObjectOfType<Weapons>();
        missionInfo = FindObjectOfType<MissionControl>();

        missionImages = new Image[missionBTNs.Length];
        for (int i = 0; i < missionBTNs.Length; ++i)
        {
            // The images are indexed like missionBTNs, so both arrays must stay the same length
            // and order.
            missionImages[i] = missionBTNs[i].gameObject.transform.GetChild(1).GetComponent<Image>();
        }

        completedMissions = PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions, string.Empty);

        // "-1" stands for nothing completed, so only the first mission is playable.
        if (completedMissions == "-1")
        {
            missionBTNs[0].interactable = true;
        }
        else
        {
            // A lone "0" means mission 0 is done: it turns green and mission 1 unlocks.
            if (completedMissions == "0")
            {
                missionBTNs[0].interactable = true;
                missionImages[0].color = Color.green;
                missionBTNs[1].interactable = true;
            }
            else
            {
                // Otherwise each "/"-separated entry marks one more button as done, counted from
                // the start, e.g. "0/1/2" makes buttons 0 to 2 green.
                completeDataArray = completedMissions.Split('/');

                for (int i = 0; i < completeDataArray.Length; ++i)
                {
                    missionBTNs[i].interactable = true;
                    missionImages[i].color = Color.green;
                }

                // The button after the last completed one is unlocked unless every mission is
                // done, e.g. three entries unlock button 3.
                if (completeDataArray.Length != missionBTNs.Length)
                {
                    missionBTNs[completeDataArray.Length].interactable = true;
                }
            }

        }

        missionPanel.SetActive(false);
        missionChoserPanel.SetActive(true);

        // The saved string is "&"-separated entries of the form id:rest; the loop stops one short
        // because the last piece after a trailing "&" holds no id, e.g. "0:a&3:b&" yields ids 0
        // and 3.
        string[] unlockedWeapons = PlayerPrefsUtility.GetEncryptedString(RegistryManager.weapons, string.Empty).Split('&');
        for(int i = 0; i < unlockedWeapons.Length - 1; i++)
        {
            string[] tempString = unlockedWeapons[i].Split(':');
            weaponsId.Add(float.Parse(tempString[0]));
        }

        for (int i = 0; i < Weapons.weapons.Length; i++)
        {
            if (weaponsId.Contains(Weapons.weapons[i].id))
            {
                tempGO = Instantiate(weaponPrefab, weaponContentPanel);
                tempGO.transform.GetChild(0).GetComponent<Image>().sprite = Weapons.weapons[i].weaponIcon;
                // Copied into a local so each listener captures its own id rather than the loop
                // variable.
                int id = Weapons.weapons[i].id;
                tempGO.transform.GetComponent<Button>().onClick.AddListener(() => { setWeapon(id); });
                buttonList.Add(tempGO.transform.GetComponent<Button>());
                ids.Add(id);
            }
        }

        // Setting gunNum before each call makes setWeapon draw the saved weapon into the right
        // slot icon.
        gunNum = 1;
        setWeapon(PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon1, 0));
        gunNum = 2;
        setWeapon(PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon2, 0));

        primeWeaponLocal.text = Localisation.instance.localDictionary["levelchoser_prime_weapon"];
        secWeaponLocal.text = Localisation.instance.localDictionary["levelchoser_sec_weapon"];
        missionSelectLocal.text = Localisation.instance.localDictionary["mission_select"];
    }

    private void Update()
    {
        
    }

    public void openMissionPanel(int missionNum)
    {
        missionDetailLocal.text = Localisation.instance.localDictionary["mission_detail_text"]; 
        SoundFXPlayer.instance.buttonClick();
        missionChoserPanel.SetActive(false);

        // During the tutorial, opening a mission advances both the help popup and the tutorial
        // sub-phase.
        if (isTutorial)
        {
            FindObjectOfType<Tutorial>().popupPanel.nextHelp();
            FindObjectOfType<Tutorial>().nextSubPhase();
        }

        // Must run before any missionInfo property below is read, since it loads the chosen
        // mission's values.
        missionInfo.setMissionParams(missionNum);

        // The passed callback turns the mission chooser back on.
        panelManager.openPanel(missionPanel, () => { missionChoserPanel.SetActive(true); }, isTutorial);

        if (rewardContentPanel.childCount != 0)
        {
            // The decrement and increment cancel out, so i stays 0: each pass destroys child 0,
            // and DestroyImmediate shrinks childCount at once until the panel is empty.
            for (int i = 0; i < rewardContentPanel.childCount; --i, ++i)
            {
                DestroyImmediate(rewardContentPanel.GetChild(i).gameObject);
            }
        }

        if (enemyContentPanel.childCount != 0)
        {
            for (int i = 0; i < enemyContentPanel.childCount; --i, ++i)
            {
                DestroyImmediate(enemyContentPanel.GetChild(i).gameObject);
            }
        }

        missionNumberText.text = "MISSION " + missionInfo.MissionNumber.ToString();

        // Each mission type builds its objective text from localised pieces plus the matching
        // count; an unknown type leaves the previous text in place.
        switch (missionInfo.MissionType)
        {
            case "beatEnemy":
                missionDetail.text = Localisation.instance.localDictionary["mission_kill_enemy"] + " " + missionInfo.EnemyCountToWin + " " + Localisation.instance.localDictionary["mission_kill_enemy_add"];
                break;
            case "completeWave":
                missionDetail.text = Localisation.instance.localDictionary["mission_clear_waves"] + " " + missionInfo.WavesToWin + " " + Localisation.instance.localDictionary["mission_clear_waves_add"];
                break;
            case "doNotMissEnemy":
                missionDetail.text = Localisation.instance.localDictionary["mission_clear_waves"] + " " + missionInfo.WavesToWin + " " + Localisation.instance.localDictionary["mission_clear_waves_add"] + " " + Localisation.instance.localDictionary["mission_do_not_miss"] + " " + Localisation.instance.localDictionary["mission_kill_enemy_add"];
                break;
            case "capture":
                missionDetail.text = Localisation.instance.localDictionary["mission_capture"] + missionInfo.CaptureEnemy + " " + Localisation.instance.localDictionary["mission_kill_enemy_add"] + " " + Localisation.instance.localDictionary["mission_capture_add"];
                break;
            case "collectRes":
                missionDetail.text = Localisation.instance.localDictionary["mission_collect_zm"] + " " + missionInfo.CollectResources + " " + Localisation.instance.localDictionary["mission_collect_zm_add"];
                break;
            case "defeatBoss":
                missionDetail.text = Localisation.instance.localDictionary["mission_defeat_boss"];
                break;
            case "unlimitedWaves":
                missionDetail.text = Localisation.instance.localDictionary["mission_unlimited_waves"];
                break;
        }

        // Maps the enemy-type string to an index into enemyPrefabs: simple 0, fast 1, heavy 2; an
        // unknown string reuses the previous value of e.
        byte e = 0;
        for (int i = 0; i < missionInfo.EnemiesTypes.Count; ++i)
        {
            switch (missionInfo.EnemiesTypes[i])
            {
                case "simple":
                    e = 0;
                    break;
                case "fast":
                    e = 1;
                    break;
                case "heavy":
                    e = 2;
                    break;
            }

            // A fresh local per iteration, so each icon's listener keeps its own index even though
            // e changes.
            byte enemyIndex = e;
            tempGO = Instantiate(enemyPrefabs[e], enemyContentPanel);
            tempGO.AddComponent<Button>().onClick.AddListener(() => { monsterInfo(enemyIndex); });
            tempGO.transform.localScale = Vector3.one;
        }

        // Capture missions add the capture-target icon, which monsterInfo handles as type 4.
        if (missionInfo.MissionType == "capture")
        {
            tempGO = Instantiate(captureEnemyPrefab[0], enemyContentPanel);
            tempGO.AddComponent<Button>().onClick.AddListener(() => { monsterInfo(4); });
            tempGO.transform.localScale = Vector3.one;
        }

        // Every mission except 0 and 1 also lists the enemyPrefabs[3] monster.
        if (missionNum != 0 && missionNum != 1)
        {
            byte enemyIndex = 3;
            tempGO = Instantiate(enemyPrefabs[3], enemyContentPanel);
            tempGO.AddComponent<Button>().onClick.AddListener(() => { monsterInfo(enemyIndex); });
            tempGO.transform.localScale = Vector3.one;
        }

        // Rewards are listed only for missions not yet completed.
        if (!missionInfo.AlredyCompleted)
        {
            for (int i = 0; i < missionInfo.Reward.Count; ++i)
            {
                // Each reward is "name:amount", e.g. "credit:2000" picks rewardPics[3] and shows
                // the label 2000.
                tempAr = missionInfo.Reward[i].Split(':');
                tempGO = Instantiate(rewardPrefab, rewardContentPanel);
                tempGO.transform.localScale = Vector3.one;
                switch (tempAr[0])
                {
                    case "iron":
                        tempGO.GetComponent<Image>().sprite = rewardPics[0];
                        break;
                    case "uranium":
                        tempGO.GetComponent<Image>().sprite = rewardPics[1];
                        break;
                    case "diamond":
                        tempGO.GetComponent<Image>().sprite = rewardPics[2];
                        break;
                    case "credit":
                        tempGO.GetComponent<Image>().sprite = rewardPics[3];
                        break;
                 }
                tempGO.transform.GetChild(0).GetComponent<Text>().text = (tempAr[1]);
            }
        }
    }

    public void monsterInfo (int type)
    {
        monsterHealthText.text = Localisation.instance.localDictionary["monster_health"];
        monsterSpeedText.text = Localisation.instance.localDictionary["monster_speed"];
        monsterPowerText.text = Localisation.instance.localDictionary["monster_power"];

        // The reward row is shown only for mission 12.
        monsterRewardText.gameObject.SetActive(missionInfo.MissionNumber == 12);
        if (missionInfo.MissionNumber == 12)
        {
            monsterRewardText.text = Localisation.instance.localDictionary["monster_reward"];
            monsterRewardAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().reward.ToString();
        }

        SoundFXPlayer.instance.buttonClick();

        panelManager.openPanel(monsterInfoPanel, false);

        Vector3 cameraPosition = zooCamera.transform.position;

        // Types 0 to 3 read stats from enemyPrefabs[type], type 4 from the capture prefab; each
        // case also sets a fixed z for the zoo camera to frame that monster.
        switch (type)
        {
            case 0:
                monsterHealthAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().health.ToString();
                monsterSpeedAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().speed.ToString();
                monsterPowerAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().power.ToString();
                monsterDescriptionText.text = enemyPrefabs[type].GetComponent<EnemyInfo>().getDescription();
                cameraPosition.z = -271;
                break;
            case 1:
                monsterHealthAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().health.ToString();
                monsterSpeedAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().speed.ToString();
                monsterPowerAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().power.ToString();
                monsterDescriptionText.text = enemyPrefabs[type].GetComponent<EnemyInfo>().getDescription();
                cameraPosition.z = -276.3f;
                break;
            case 2:
                monsterHealthAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().health.ToString();
                monsterSpeedAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().speed.ToString();
                monsterPowerAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().power.ToString();
                monsterDescriptionText.text = enemyPrefabs[type].GetComponent<EnemyInfo>().getDescription();
                cameraPosition.z = -290;
                break;
            case 3:
                monsterHealthAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().health.ToString();
                monsterSpeedAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().speed.ToString();
                monsterPowerAmount.text = enemyPrefabs[type].GetComponent<EnemyInfo>().power.ToString();
                monsterDescriptionText.text = enemyPrefabs[type].GetComponent<EnemyInfo>().getDescription();
                cameraPosition.z = -280.9f;
                break;
            case 4:
                monsterHealthAmount.text = captureEnemyPrefab[0].GetComponent<EnemyInfo>().health.ToString();
                monsterSpeedAmount.text = captureEnemyPrefab[0].GetComponent<EnemyInfo>().speed.ToString();
                monsterPowerAmount.text = captureEnemyPrefab[0].GetComponent<EnemyInfo>().power.ToString();
                monsterDescriptionText.text = captureEnemyPrefab[0].GetComponent<EnemyInfo>().getDescription();
                cameraPosition.z = -285.5f;
                break;
        }

        // Only z changes; x and y keep the camera's current values.
        zooCamera.transform.position = cameraPosition;
    }

    public void closeMonsterInfo()
    {
        SoundFXPlayer.instance.buttonClick();
        panelManager.closeLastPanel(true);
    }

    public void closeMissionPanel()
    {
        SoundFXPlayer.instance.buttonClick();
        panelManager.closeLastPanel(true);
        // Reactivated here because the panel opener hid the chooser.
        missionChoserPanel.SetActive(true);
    }

    public void openWeaponChoser(int weaponNum)
    {
        SoundFXPlayer.instance.buttonClick();
        // Remembers which slot the next setWeapon call fills.
        gunNum = weaponNum;
        panelManager.openPanel(weaponChosePanel, null, false);
    }

    /// <summary>
    /// Writes the chosen id to the active slot; if the other slot already holds that id, the two
    /// slots swap, so both slots never end up with the same weapon. Icons are looked up by using
    /// the id as an index into Weapons.weapons.
    /// </summary>
    public void setWeapon(int weaponID)
    {
        SoundFXPlayer.instance.buttonClick();

        if (gunNum == 1)
        {
            // e.g. slots 2 and 5, choosing 5 for slot 1: slot 2 takes the old 2, slot 1 becomes 5.
            if (PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon2, 0) == weaponID)
            {
                weapon2.GetChild(0).GetComponent<Image>().sprite = Weapons.weapons[PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon1, 0)].weaponIcon;
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.weapon2, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon1, 0));
            }

            weapon1.GetChild(0).GetComponent<Image>().sprite = Weapons.weapons[weaponID].weaponIcon;
            PlayerPrefsUtility.SetEncryptedInt(RegistryManager.weapon1, weaponID);
        }
        else
        {
            if (PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon1, 0) == weaponID)
            {
                weapon1.GetChild(0).GetComponent<Image>().sprite = Weapons.weapons[PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon2, 0)].weaponIcon;
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.weapon1, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.weapon2, 0));
            }

            weapon2.GetChild(0).GetComponent<Image>().sprite = Weapons.weapons[weaponID].weaponIcon;
            PlayerPrefsUtility.SetEncryptedInt(RegistryManager.weapon2, weaponID);
        }

    }

    public void startMission()
    {
        SoundFXPlayer.instance.buttonClick();
        // The mission chosen earlier reaches the Game scene only through the values
        // setMissionParams saved.
        LoadManager.instance.loadScene("Game");
    }

    public void toBase()
    {
        SoundFXPlayer.instance.buttonClick();
        LoadManager.instance.loadScene("Base");
    }
}
