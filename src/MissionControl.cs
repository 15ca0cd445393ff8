/*
 * Holds the parameters of the selected mission and persists them for other scenes.
 * setMissionParams refreshes the completed flag, picks the mission's objective, enemy types,
 * rewards and targets from a fixed table through setMission, then writes them all to encrypted
 * PlayerPrefsUtility keys. The object survives scene loads, and missionComplete later turns the
 * "name:amount" reward strings into a reward popup and appends the mission number to the saved
 * completed list. updateMissionControl decides AlredyCompleted by looking the current mission
 * number up in that list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MissionControl : MonoBehaviour {

    private int missionNumber;
    private int depth;

    private int locationNumber;

    private int wavesToWin;
    private int enemyCountToWin;
    private int enemyStartWaveCount;
    private int doNotMissEnemy;
    private int captureEnemy;
    private int collectResources;

    /// <summary>
    /// Enemy type names such as "simple", "fast" or "heavy".
    /// </summary>
    private List<string> enemyTypes;
    private string missionType;

    /// <summary>
    /// Entries of the form "name:amount", e.g. "iron:20".
    /// </summary>
    private List<string> reward;

    public int MissionNumber
    {
        get
        {
            return missionNumber;
        }
    }

    public int Depth
    {
        get
        {
            return depth;
        }
    }

    public int LocationNumber
    {
        get
        {
            return locationNumber;
        }
    }

    public int WavesToWin
    {
        get
        {
            return wavesToWin;
        }
    }

    public int EnemyCountToWin
    {
        get
        {
            return enemyCountToWin;
        }
    }

    public int EnemyStartWaveCount
    {
        get
        {
            return enemyStartWaveCount;
        }
    }

    public int DoNotMissEnemy
    {
        get
        {
            return doNotMissEnemy;
        }
    }

    public int CaptureEnemy
    {
        get
        {
            return captureEnemy;
        }
    }

    public int CollectResources
    {
        get
        {
            return collectResources;
        }
    }

    public List<string> EnemiesTypes
    {
        get
        {
            return enemyTypes;
        }
    }

    public string MissionType
    {
        get
        {
            return missionType;
        }
    }

    public List<string> Reward
    {
        get
        {
            return reward;
        }
    }

    /// <summary>
    /// True when the current mission number is already in the saved completed list; this decides
    /// whether rewards are paid.
    /// </summary>
    private bool alredyCompleted;
    private List<string> completedMissionList;

    public bool AlredyCompleted
    {
        get
        {
            return alredyCompleted;
        }
    }

    void Start () {

        // Keeps one instance by destroying the object at index 1 of the found array when more than
        // one exists.
        if (FindObjectsOfType<MissionControl>().Length > 1)
        {
            Destroy(FindObjectsOfType<MissionControl>()[1].gameObject);
        }

        // The lists are created here once and only cleared afterwards, so setMissionParams needs
        // Start to have run first.
        enemyTypes = new List<string>();
        reward = new List<string>();
        
        updateMissionControl();

        // Keeps the selected mission's data alive across scene loads.
        DontDestroyOnLoad(this);
	}

	void Update () {
		
	}

    /// <summary>
    /// Named optional arguments leave every unused target at 0, e.g. mission 0 sets only enemyCount
    /// 5 and startEnemyCount 8.
    /// </summary>
    private void setMission(int _depth, string mType, string[] enemies, string[] rewards, int waves = 0, int enemyCount = 0, int startEnemyCount = 0, int capEnemy = 0, int dnmEnemy = 0, int zmCollect = 0)
    {
        // Clearing first keeps the previous mission's enemies and rewards from piling up.
        enemyTypes.Clear();
        reward.Clear();

        depth = _depth;

        wavesToWin = waves;
        enemyCountToWin = enemyCount;
        enemyStartWaveCount = startEnemyCount;
        captureEnemy = capEnemy;
        doNotMissEnemy = dnmEnemy;
        collectResources = zmCollect;

        missionType = mType;

        enemyTypes.AddRange(enemies);
        reward.AddRange(rewards);
    }

    public void setMissionParams(int missionNum)
    {
        missionNumber = missionNum;

        // Runs after missionNumber is set so AlredyCompleted reflects the newly chosen mission.
        updateMissionControl();

        // Numbers outside 0 to 12 skip setMission, so the previous mission's parameters stay and
        // are saved under the new number.
        switch (missionNumber)
        {
            case 0:
                setMission(0, "beatEnemy", new string[] { "simple" }, new string[] { "credit:2000", "iron:20", "uranium:2", "diamond:5" }, enemyCount: 5, startEnemyCount: 8);
            break;
            case 1:
                setMission(0, "completeWave", new string[] { "simple" }, new string[] { "credit:3000", "iron:30", "uranium:3", "diamond:5" }, waves: 2, startEnemyCount: 5);
            break;
            case 2:
                setMission(0, "capture", new string[] { "simple" }, new string[] { "credit:4000", "iron:40", "uranium:4", "diamond:5" }, startEnemyCount: 10, capEnemy: 2);
                break;
            case 3:
                setMission(0, "doNotMissEnemy", new string[] { "simple" }, new string[] { "credit:5000", "iron:50", "uranium:5", "diamond:5" }, waves: 2, startEnemyCount: 10, dnmEnemy: 1);
                break;
            case 4:
                setMission(0, "collectRes", new string[] { "simple" }, new string[] { "credit:6000", "iron:60", "uranium:6", "diamond:5" }, startEnemyCount: 20, zmCollect: 10);
                break;
            case 5:
                setMission(0, "defeatBoss", new string[] { "simple" }, new string[] { "credit:10000", "iron:100", "uranium:10", "diamond:10" }, startEnemyCount: 1);
                break;

            case 6:
                setMission(0, "beatEnemy", new string[] { "simple", "fast" }, new string[] { "credit:11000", "iron:110", "uranium:11", "diamond:6" }, enemyCount: 30, startEnemyCount: 20);
                break;
            case 7:
                setMission(0, "completeWave", new string[] { "heavy", "fast" }, new string[] { "credit:12000", "iron:120", "uranium:12", "diamond:6" }, waves: 4, startEnemyCount: 10);
                break;
            case 8:
                setMission(0, "doNotMissEnemy", new string[] { "simple", "heavy" }, new string[] { "credit:13000", "iron:130", "uranium:13", "diamond:6" }, waves: 4, startEnemyCount: 10, dnmEnemy: 3);
                break;
            case 9:
                setMission(0, "collectRes", new string[] { "simple", "heavy", "fast" }, new string[] { "credit:14000", "iron:140", "uranium:14", "diamond:6" }, startEnemyCount: 10, zmCollect: 20);
                break;
            case 10:
                setMission(0, "capture", new string[] { "simple", "heavy", "fast" }, new string[] { "credit:15000", "iron:150", "uranium:15", "diamond:6" }, startEnemyCount: 10, capEnemy: 2);
                break;
            case 11:
                setMission(0, "defeatBoss", new string[] { "simple" }, new string[] { "credit:20000", "iron:200", "uranium:20", "diamond:10" }, startEnemyCount: 1);
                break;

            case 12:
                // The endless mode has no rewards and sets its wave and kill targets to
                // int.MaxValue.
                setMission(0, "unlimitedWaves", new string[] { "simple", "fast", "heavy" }, new string[] {}, waves: int.MaxValue, enemyCount: int.MaxValue, startEnemyCount: 10);
                break;
        }

        // Lists are saved "/"-joined, e.g. "credit:2000/iron:20/uranium:2/diamond:5".
        string sReward = string.Join("/", reward.ToArray());
        string sEnemies = string.Join("/", enemyTypes.ToArray());

        // Each field goes to its own key so the Game scene can read the mission back from storage.
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.currentMission, missionNumber.ToString());
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.currentMissionType, missionType);
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.currentMissionReward, sReward);
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.currentMissionEnemiesType, sEnemies);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.currentMissionWaves, wavesToWin);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.currentMissionEnemiesCount, enemyCountToWin);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.currentMissionCaptureEnemies, captureEnemy);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.currentMissionDoNotMiss, doNotMissEnemy);
        PlayerPrefsUtility.SetEncryptedInt(RegistryManager.currentMissionCollectRes, collectResources);
    }

    /// <summary>
    /// Pays the mission's rewards through the reward popup and records the mission as completed;
    /// the action is passed on to the popup.
    /// </summary>
    public void missionComplete(UnityAction actionToPerform)
    {
        // A repeat completion gets no reward and is not appended again; the action runs at once.
        if (alredyCompleted)
        {
            actionToPerform.Invoke();
            return;
        }

        // Two parallel arrays: entry i's type comes from the name before the colon, its amount
        // from the number after it.
        RewardPopUp.RewardItemTypes[] rewardItemTypes = new RewardPopUp.RewardItemTypes[this.Reward.Count];
        int[] amounts = new int[this.Reward.Count];

        // e.g. "uranium:3" gives Uranium with amount 3.
        for (byte i = 0; i < rewardItemTypes.Length; ++i)
        {
            string[] temp = this.Reward[i].Split(':');

            amounts[i] = int.Parse(temp[1]);

            switch (temp[0])
            {
                case "credit":
                    rewardItemTypes[i] = RewardPopUp.RewardItemTypes.Credits;
                    break;
                case "iron":
                    rewardItemTypes[i] = RewardPopUp.RewardItemTypes.Iron;
                    break;
                case "uranium":
                    rewardItemTypes[i] = RewardPopUp.RewardItemTypes.Uranium;
                    break;
                case "diamond":
                    rewardItemTypes[i] = RewardPopUp.RewardItemTypes.Diamonds;
                    break;
            }
        }

        FindObjectOfType<RewardPopUp>().createRewardPanel(rewardItemTypes, amounts, true, actionToPerform);

        string completeMissionSaver = PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions, string.Empty);

        // "-1" means nothing recorded yet, so the list starts with this number alone.
        if (completeMissionSaver == "-1")
        {
            completeMissionSaver = missionNumber.ToString();
        }
        else
        {
            // e.g. "0/1" with mission 2 becomes "0/1/2".
            completeMissionSaver += "/" + missionNumber.ToString();
        }

        PlayerPrefsUtility.SetEncryptedString(RegistryManager.completedMissions, completeMissionSaver);
    }

    private void updateMissionControl()
    {
        completedMissionList = new List<string>(PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions, string.Empty).Split('/'));

        if (completedMissionList.Count > 0)
        {
            // Matches whole entries, e.g. "0/1/2" with mission 1 gives true and with mission 3
            // gives false.
            alredyCompleted = completedMissionList.Contains(missionNumber.ToString());
        }
        else
        {
            if (PlayerPrefsUtility.GetEncryptedString(RegistryManager.completedMissions, string.Empty) == "0")
            {
                alredyCompleted = true;
            }
            else
            {
                alredyCompleted = false;
            }
        }
    }
}
