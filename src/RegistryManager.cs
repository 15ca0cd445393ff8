/*
 * Keeps the game's saved progress in encrypted player prefs, under the key names declared as
 * static strings, and packs that data into backups. backupAll serializes selected int and string
 * values into one encrypted text, and changeData parses such text and writes each value back.
 * protectBackup keeps a rolling list of timestamped backups. When the clock reads earlier than
 * LastVisit, checkTimeHack restores the newest backup older than the current time. checkAllFields
 * seeds default values for keys not yet saved, so reads after it find a value.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class RegistryManager : MonoBehaviour {
    /// <summary>
    /// Each field holds the player-prefs key for one saved value; the field names match their key
    /// strings, and the lists in backupAll and checkAllFields refer to keys through these fields.
    /// </summary>
    public static string LastVisit = "LastVisit";
    /// <summary>
    /// Key under which protectBackup stores its rolling list of snapshots.
    /// </summary>
    public static string ProtectBackup = "ProtectBackup";
    public static string Iron = "Iron";
    public static string Uranium = "Uranium";
    public static string Diamonds = "Diamonds";
    public static string IronOre = "IronOre";
    public static string UraniumOre = "UraniumOre";
    public static string IronHealth = "IronHealth";
    public static string UraniumHealth = "UraniumHealth";
    public static string IronTapForce = "IronTapForce";
    public static string UraniumTapForce = "UraniumTapForce";
    public static string IronCapacityLevel = "IronCapacityLevel";
    public static string UraniumCapacityLevel = "UraniumCapacityLevel";
    public static string IronMinersDamageLevel = "IronMinersDamageLevel";
    public static string UraniumMinersDamageLevel = "UraniumMinersDamageLevel";
    public static string IronMinersSpeedLevel = "IronMinersSpeedLevel";
    public static string UraniumMinersSpeedLevel = "UraniumMinersSpeedLevel";
    public static string IronTouchLevel = "IronTouchLevel";
    public static string UraniumTouchLevel = "UraniumTouchLevel";
    public static string IronOreCollected = "IronOreCollected";
    public static string UraniumOreCollected = "UraniumOreCollected";
    public static string IronMinersDPS = "IronMinersDPS";
    public static string UraniumMinersDPS = "UraniumMinersDPS";
    public static string IronStartMultiplier = "IronStartMultiplier";
    public static string UraniumStartMultiplier = "UraniumStartMultiplier";
    public static string LastMineVisit = "LastMineVisit";
    public static string IronRefineryQuantity = "IronRefineryQuantity";
    public static string IronRefineryStartTime = "IronRefineryStartTime";
    public static string IronRefineryFinishTime = "IronRefineryFinishTime";
    public static string UraniumRefineryQuantity = "UraniumRefineryQuantity";
    public static string UraniumRefineryStartTime = "UraniumRefineryStartTime";
    public static string UraniumRefineryFinishTime = "UraniumRefineryFinishTime";
    public static string LotteryDate = "LotteryDate";
    public static string completedMissions = "completedMissions";
    public static string currentMission = "currentMission";
    public static string currentMissionType = "currentMissionType";
    public static string currentMissionWaves = "currentMissionWaves";
    public static string currentMissionDoNotMiss = "currentMissionDoNotMiss";
    public static string currentMissionCaptureEnemies = "currentMissionCaptureEnemies";
    public static string currentMissionEnemiesCount = "currentMissionEnemiesCount";
    public static string currentMissionCollectRes = "currentMissionCollectRes";
    public static string currentMissionEnemiesType = "currentMissionEnemiesType";
    public static string currentMissionReward = "currentMissionReward";
    public static string Credits = "Credits";
    public static string weapons = "weapons";
    public static string weapon1 = "weapon1";
    public static string weapon2 = "weapon2";
    public static string fireBarrelPower = "fireBarrelPower";
    public static string icyShowerPower = "icyShowerPower";
    public static string quakePower = "quakePower";
    public static string fireBarrelAmount = "fireBarrelAmount";
    public static string icyShowerAmount = "icyShowerAmount";
    public static string quakeAmount = "quakeAmount";
    public static string fireBarrelLevel = "fireBarrelLevel";
    public static string icyShowerLevel = "icyShowerLevel";
    public static string quakeLevel = "quakeLevel";
    public static string lastBasePhase = "lastBasePhase";
    public static string refineryVisit = "refineryVisit";
    public static string refineInProgress = "refineInProgress";
    public static string refineFinished = "refineFinished";
    public static string tutorialEnd = "tutorialEnd";
    public static string localization = "localization";
    public static string sound = "sound";
    public static string music = "music";

 

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Builds text of the form key:value; for each entry, in three groups separated by &amp;: ints,
    /// then strings, then bools, and then encrypts the whole. For example, Iron at 500 and Uranium
    /// at 40 start the text as Iron:500;Uranium:40; and the int group ends with &amp; before the
    /// first string entry.
    /// </summary>
    public static string backupAll() {
        // Keys listed here are read as ints and changeData parses them back with int.Parse, so
        // moving a key to another list means changing both sides.
        string[] intFields = { Iron, Uranium, Diamonds, Credits,
            IronOre, UraniumOre,
            IronCapacityLevel, IronMinersDamageLevel, IronMinersSpeedLevel, IronTouchLevel,
            UraniumCapacityLevel, UraniumMinersDamageLevel, UraniumMinersSpeedLevel, UraniumTouchLevel,
            IronOreCollected, UraniumOreCollected,
            IronRefineryQuantity, UraniumRefineryQuantity,
            currentMissionEnemiesCount,
            currentMissionWaves,
            currentMissionCaptureEnemies,
            currentMissionDoNotMiss,
            currentMissionCollectRes,
            fireBarrelAmount, icyShowerAmount, quakeAmount,
            fireBarrelLevel, icyShowerLevel, quakeLevel
        };
        string[] floatFields = {
            IronHealth, UraniumHealth,
            IronMinersDPS, UraniumMinersDPS,
            IronTapForce, UraniumTapForce,
            fireBarrelAmount, icyShowerPower, quakePower
        
        };

        string[] stringFields = {
            LastMineVisit,
            IronRefineryStartTime, IronRefineryFinishTime,
            UraniumRefineryStartTime, UraniumRefineryFinishTime,
            completedMissions, currentMission, currentMissionEnemiesType, currentMissionReward, currentMissionType,
            weapons
        };

        // The bool group is empty, so the text ends with a bare & and changeData's last segment
        // holds nothing.
        string[] boolFields = { };

        string backup = string.Empty;

        // The byte counter covers up to 255 entries, well above the lengths of these lists.
        for (byte i = 0; i < intFields.Length; i += 1) {
            backup += intFields[i] + ":" + PlayerPrefsUtility.GetEncryptedInt(intFields[i]) + ";";
        }

        backup += "&";

        for (byte i = 0; i < stringFields.Length; i += 1) {
            // A string value holding ';' would break the split when it is restored.
            backup += stringFields[i] + ":" + PlayerPrefsUtility.GetEncryptedString(stringFields[i]) + ";";
        }

        backup += "&";

        for (byte i = 0; i < boolFields.Length; i += 1) {
            backup += boolFields[i] + ":" + PlayerPrefsUtility.GetEncryptedBool(boolFields[i]) + ";";
        }
        // Encryption runs once over the whole text, so changeData must decrypt before it splits
        // anything.
        backup = Cryptography.Encrypt(backup);
        return backup;
    }

    /// <summary>
    /// Reverses backupAll: it decrypts the text and splits it into groups on &amp;, then each group
    /// into entries on ; and each entry into key and value, writing each value back with the setter
    /// for its group.
    /// </summary>
    public static void changeData(string input) {
        input = Cryptography.Decrypt(input);

        // For a text from backupAll this gives at least three parts: ints first, bools last and
        // the string group in between.
        var backups = input.Split('&');

        var intFields = backups[0].Split(';');
        // Rejoins every middle part with &, so a string value that itself holds & is restored
        // whole; with exactly three parts this is just backups[1].
        var stringFields = string.Join("&", backups, 1, backups.Length - 2).Split(';');
        var boolFields = backups[backups.Length - 1].Split(';');


        // Each group ends with ;, which leaves an empty last element after Split, so the loops
        // stop one short of Length.
        for (byte i = 0; i < intFields.Length - 1; i += 1) {
            // int.Parse throws on a value that is not an integer, which stops the restore partway,
            // with the earlier keys already written.
            PlayerPrefsUtility.SetEncryptedInt(intFields[i].Split(':')[0], int.Parse(intFields[i].Split(':')[1]));
        }

        for (byte i = 0; i < stringFields.Length - 1; i += 1) {
            // Splitting into at most two parts keeps any : inside the value, as in the time part
            // of a stored timestamp.
            PlayerPrefsUtility.SetEncryptedString(stringFields[i].Split(':')[0], stringFields[i].Split(new char[] { ':' }, 2)[1]);
        }

        for (byte i = 0; i < boolFields.Length - 1; i += 1) {
            // With the empty bool group the segment splits into a single empty element, so this
            // loop runs zero times.
            PlayerPrefsUtility.SetEncryptedBool(boolFields[i].Split(':')[0], bool.Parse(boolFields[i].Split(':')[1]));
        }
    }

    /// <summary>
    /// Appends a snapshot of the form time%backup to the $-separated list under ProtectBackup,
    /// using local time in invariant format, and keeps at most 20 entries.
    /// </summary>
    public static void protectBackup() {
        List<string> backups = new List<string>();
        // When the stored list is empty it starts as a new list, instead of holding one blank
        // entry from splitting an empty text.
        if (PlayerPrefsUtility.GetEncryptedString(RegistryManager.ProtectBackup) != string.Empty) {
            backups = new List<string>(PlayerPrefsUtility.GetEncryptedString(RegistryManager.ProtectBackup).Split('$'));
        }
        backups.Add(System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + '%' + backupAll());
        // The list grows by one per call, so it reaches 21 only right after adding to a full list
        // of 20; removing index 0 drops the oldest snapshot.
        if (backups.Count == 21) {
            backups.RemoveAt(0);
        }
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.ProtectBackup, string.Join("$", backups.ToArray()));
    }

    public static void checkTimeHack() {
        if (PlayerPrefsUtility.GetEncryptedString(LastVisit) == string.Empty) {
            return;
        }
        // Snapshots are examined only when the current time is earlier than the stored LastVisit,
        // meaning the clock reads behind the last visit.
        if (System.DateTime.Now < System.DateTime.Parse(PlayerPrefsUtility.GetEncryptedString(LastVisit), System.Globalization.CultureInfo.InvariantCulture)) {
            List<string> backups = new List<string>(PlayerPrefsUtility.GetEncryptedString(RegistryManager.ProtectBackup).Split('$'));

            // Scans from the newest snapshot backwards and restores the first one stamped before
            // now: with snapshots at 10:00, 11:00 and 12:00 and the clock at 11:30, the 11:00 one
            // is applied.
            for (int i = backups.Count - 1; i >= 0; i -= 1) {
                // Each entry is split on %: the timestamp part is parsed with the invariant
                // culture that protectBackup used to write it, and the part after it is the
                // encrypted backup passed to changeData.
                if (System.DateTime.Parse(backups[i].Split('%')[0], System.Globalization.CultureInfo.InvariantCulture) < System.DateTime.Now) {
                    changeData(backups[i].Split('%')[1]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Writes a default for each key whose read returns the sentinel given as the default, so
    /// values already saved are left as they are; the sentinel is -1 for most ints and floats and
    /// empty for strings.
    /// </summary>
    public static void checkAllFields() {

        //ResourceManager
        if (PlayerPrefsUtility.GetEncryptedInt(Iron, -1) == -1) {
            // These four checks give a new save 500 iron, 40 uranium, 20 diamonds and 30000
            // credits; a stored value of exactly -1 is also reset.
            PlayerPrefsUtility.SetEncryptedInt(Iron, 500);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(Uranium, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(Uranium, 40);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(Diamonds, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(Diamonds, 20);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(Credits, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(Credits, 30000);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(IronOre, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(IronOre, 1000);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(UraniumOre, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(UraniumOre, 100);
        }

        //ResourceForming
        if (PlayerPrefsUtility.GetEncryptedFloat(IronHealth, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(IronHealth, 1f);
        }
        if (PlayerPrefsUtility.GetEncryptedFloat(UraniumHealth, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(UraniumHealth, 1f);
        }

        if (PlayerPrefsUtility.GetEncryptedFloat(IronTapForce, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(IronTapForce, 1f);
        }
        if (PlayerPrefsUtility.GetEncryptedFloat(UraniumTapForce, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(UraniumTapForce, 1f);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(IronOreCollected, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(IronOreCollected, 0);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(UraniumOreCollected, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(UraniumOreCollected, 0);
        }

        //MineForming
        if (PlayerPrefsUtility.GetEncryptedString(LastMineVisit, string.Empty) == string.Empty) {
            // The first mine visit is stamped in UTC with the invariant culture, unlike the
            // local-time stamps written by protectBackup.
            PlayerPrefsUtility.SetEncryptedString(LastMineVisit, DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        if (PlayerPrefsUtility.GetEncryptedFloat(IronMinersDPS, 0f) == 0f) {
            // The DPS checks use 0 as the sentinel, so a stored DPS of exactly 0 is also replaced
            // by 0.1.
            PlayerPrefsUtility.SetEncryptedFloat(IronMinersDPS, 0.1f);
        }
        if (PlayerPrefsUtility.GetEncryptedFloat(UraniumMinersDPS, 0f) == 0f) {
            PlayerPrefsUtility.SetEncryptedFloat(UraniumMinersDPS, 0.1f);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(IronCapacityLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(IronCapacityLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(IronMinersDamageLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(IronMinersDamageLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(IronMinersSpeedLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(IronMinersSpeedLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(IronTouchLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(IronTouchLevel, 1);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(UraniumCapacityLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(UraniumCapacityLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(UraniumMinersDamageLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(UraniumMinersDamageLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(UraniumMinersSpeedLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(UraniumMinersSpeedLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(UraniumTouchLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(UraniumTouchLevel, 1);
        }

        //LotteryForming
        if (PlayerPrefsUtility.GetEncryptedString(LotteryDate, string.Empty) == string.Empty) {
            // Stamped one day before the current UTC time, so on a new save the lottery date
            // already lies in the past.
            PlayerPrefsUtility.SetEncryptedString(LotteryDate, DateTime.UtcNow.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        //MissionForming
        if (PlayerPrefsUtility.GetEncryptedString(completedMissions, string.Empty) == string.Empty) {
            // Mission progress is stored as text, starting at -1 or none, while wave and enemy
            // counts are stored as ints starting at 0.
            PlayerPrefsUtility.SetEncryptedString(completedMissions, "-1");
        }
        if (PlayerPrefsUtility.GetEncryptedString(currentMission, string.Empty) == string.Empty) {
            PlayerPrefsUtility.SetEncryptedString(currentMission, "-1");
        }
        if (PlayerPrefsUtility.GetEncryptedString(currentMissionType, string.Empty) == string.Empty) {
            PlayerPrefsUtility.SetEncryptedString(currentMissionType, "none");
        }

        if (PlayerPrefsUtility.GetEncryptedInt(currentMissionWaves, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(currentMissionWaves, 0);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(currentMissionEnemiesCount, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(currentMissionEnemiesCount, 0);
        }
        if (PlayerPrefsUtility.GetEncryptedString(currentMissionEnemiesType, string.Empty) == string.Empty) {
            PlayerPrefsUtility.SetEncryptedString(currentMissionEnemiesType, "none");
        }
        if (PlayerPrefsUtility.GetEncryptedString(currentMissionReward, string.Empty) == string.Empty) {
            PlayerPrefsUtility.SetEncryptedString(currentMissionReward, "none");
        }

        //WeaponStorage
        if (PlayerPrefsUtility.GetEncryptedString(weapons, string.Empty) == string.Empty) {
            PlayerPrefsUtility.SetEncryptedString(weapons, string.Empty);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(weapon1, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(weapon1, 0);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(weapon2, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(weapon2, 1);
        }


        if (PlayerPrefsUtility.GetEncryptedInt(fireBarrelAmount, -1) == -1) {
            // Each of the three powers starts with 3 uses, a power value of 4, 3 or 2, and level
            // 1.
            PlayerPrefsUtility.SetEncryptedInt(fireBarrelAmount, 3);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(icyShowerAmount, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(icyShowerAmount, 3);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(quakeAmount, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(quakeAmount, 3);
        }

        if (PlayerPrefsUtility.GetEncryptedFloat(fireBarrelPower, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(fireBarrelPower, 4f);
        }
        if (PlayerPrefsUtility.GetEncryptedFloat(icyShowerPower, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(icyShowerPower, 3f);
        }
        if (PlayerPrefsUtility.GetEncryptedFloat(quakePower, -1f) == -1f) {
            PlayerPrefsUtility.SetEncryptedFloat(quakePower, 2f);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(fireBarrelLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(fireBarrelLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(icyShowerLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(icyShowerLevel, 1);
        }
        if (PlayerPrefsUtility.GetEncryptedInt(quakeLevel, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(quakeLevel, 1);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(lastBasePhase, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(lastBasePhase, 0);
        }

        //UI
        if (PlayerPrefsUtility.GetEncryptedInt(tutorialEnd, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(tutorialEnd, 0);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(refineryVisit, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(refineryVisit, 0);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(refineInProgress, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(refineInProgress, 0);
        }

        if (PlayerPrefsUtility.GetEncryptedInt(refineFinished, -1) == -1) {
            PlayerPrefsUtility.SetEncryptedInt(refineFinished, 0);
        }

        //Settings
        if (PlayerPrefsUtility.GetString(localization, "none") == "none") {
            // Settings use the unencrypted getters and setters; a missing localization key, read
            // back as none, is set to -.
            PlayerPrefsUtility.SetString(localization, "-");
        }
        if (PlayerPrefsUtility.GetBool(sound, true)) {
            // Any read of true, including the default for a missing key, writes true, while a
            // stored false is left alone, so this only fills in missing switches.
            PlayerPrefsUtility.SetBool(sound, true);
        }
        if (PlayerPrefsUtility.GetBool(music, true)) {
            PlayerPrefsUtility.SetBool(music, true);
        }
    }
}
