/*
 * Tracks which weapons the player owns and each weapon's parameter string, kept in a static
 * dictionary and saved as an encrypted player pref. Start parses the saved string into
 * id-to-params entries and calls loadParameters on each owned weapon. It then publishes the
 * inspector array as the static weapons array. add, upgrade and setParams index that array by id,
 * so they rely on Start having run and on each id matching a position in it. add and upgrade save
 * after every change; setParams does not.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Weapons : MonoBehaviour {
    #region public fields
    public WeaponControl[] _weapons;
    #endregion

    #region private fields
    /// <summary>
    /// Maps weapon id to its stored parameter string; it stays null until Start creates it.
    /// </summary>
    static Dictionary<int, string> weaponsParams;
    [SerializeField]
    public static WeaponControl[] weapons;

    #endregion

    #region unity methods
    void Start()
    {
        RegistryManager.checkTimeHack();
        DontDestroyOnLoad(gameObject);
        weaponsParams = new Dictionary<int, string>();
        // The saved form is "id:params&", repeated, so splitting "0:a&2:b&" gives
        // ["0:a","2:b",""]; the loop stops at Length-1 to skip that trailing empty piece. If no
        // '&' is present the split is retried on '/'. An empty save gives [""] either way, and no
        // entries are loaded.
        string[] weapArr = (PlayerPrefsUtility.GetEncryptedString(RegistryManager.weapons, string.Empty)).Split('&');
        if (weapArr.Length == 1) weapArr = (PlayerPrefsUtility.GetEncryptedString(RegistryManager.weapons, string.Empty)).Split('/');
        for (int i = 0; i < weapArr.Length-1; i++)
        {
            string[] temp = weapArr[i].Split(':');
            weaponsParams.Add(int.Parse(temp[0]), temp[1]);
            _weapons[int.Parse(temp[0])].loadParameters();
        }
        prefabs = new GameObject[_weapons.Length];
        for (int i = 0; i < _weapons.Length; i++)
        {
            prefabs[i] = _weapons[i].gameObject;
        }
        weapons = _weapons;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // On pause the current time is stored with the invariant culture, so it is formatted
            // the same way whatever the device locale.
            PlayerPrefsUtility.SetEncryptedString(RegistryManager.LastVisit, DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            RegistryManager.protectBackup();
        }
    }
    #endregion

    #region public methods
    public GameObject[] prefabs;
    /// <summary>
    /// проверяем есть ли у данного игрока пушка
    /// </summary>
    /// <param name="id">Id пушки</param>
    /// <returns>да или нет</returns>
    public static bool hasWeapon(int id)
    {
        return weaponsParams.ContainsKey(id);
    }

    //сохраняем параметры пушек
    static void saveWeapons()
    {
        // The whole string is rebuilt each time, with every entry ending in '&' to match the
        // parsing in Start.
        string str = string.Empty;
        Dictionary<int, string>.KeyCollection keys = weaponsParams.Keys;
        foreach (int key in keys)
        {
            str += key.ToString() + ":" + weaponsParams[key] + "&";
        }
        PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, str);
    }

    /// <summary>
    /// Добавляем пушку
    /// </summary>
    /// <param name="id">ид пушки</param>
    /// <param name="weaponParams">параметры пушки</param>
    public static void add(int id, string weaponParams)
    {
        // Dictionary.Add throws if the id is already owned; setParams handles that case by
        // replacing the entry.
        weaponsParams.Add(id, weaponParams);
        weapons[id].loadParameters();
        saveWeapons();
    }

    public static void upgrade(int id, string param)
    {
        // An unrecognized param name upgrades nothing, but the current params are still copied and
        // saved below.
        switch (param)
        {
            case "reloadTime":
                weapons[id].upgradeReloadTime();
                break;
            case "damage":
                weapons[id].upgradeDamage();
                break;
            case "ammo":
                weapons[id].upgradeAmmo();
                break;
            case "shootRate":
                weapons[id].upgradeShootRate();
                break;
            case "amount":
                weapons[id].upgradeAmount();
                break;
            case "accuracy":
                weapons[id].upgradeAccuracy();
                break;
            case "radius":
                weapons[id].upgradeRadius();
                break;
        }
        // The weapon's currentParams are read after the upgrade, so the stored string reflects the
        // new values.
        weaponsParams[id] = weapons[id].currentParams;
        saveWeapons();
    }
    public static string getParams(int id)
    {
        // Throws KeyNotFoundException for a weapon that is not owned; check hasWeapon first.
        return weaponsParams[id];
    }

    /// <summary>
    /// Inserts or replaces the entry, then reloads the weapon, but does not save.
    /// </summary>
    public static void setParams(int id, string weaponParams) {
        if (hasWeapon(id)) {
            weaponsParams[id] = weaponParams;
        } else {
            weaponsParams.Add(id, weaponParams);
        }
        weapons[id].loadParameters();
    }
    #endregion
}
