/*
 * Holds an enemy's stats and fetches its description text using the key type plus "_description".
 */
using UnityEngine;

public class EnemyInfo : MonoBehaviour
{
    public string type;

    public float health;
    public float speed;
    public float power;
    public int reward;

    void Start()
    {
    }

    public string getDescription()
	{
		return Localisation.instance.localDictionary[type + "_description"];
	}
}
