/*
 * Holds a booster's icon, type key and price fields, and records an upgrade or a purchase by
 * adding one to the encrypted prefs counter named after the type plus "Level" or "Amount".
 */
using UnityEngine;
using UnityEngine.UI;

public class Booster : MonoBehaviour
{
    public Image boosterIcon;
    [Tooltip("icyShower, fireBarrel, quake")]
    public string type;
    public ResType res1Type;
    public ResType res2Type;
    public int credits;
    public int res1;
    public int res2;
    public int diamonds;

    public void upgradeBooster()
    {
        PlayerPrefsUtility.AddEncryptedInt(type + "Level", 1);
    }

    public void buyBooster()
    {
        PlayerPrefsUtility.AddEncryptedInt(type + "Amount", 1);
    }
}
