/*
 * Runs once at startup: starts store setup, caps the frame rate at 60, checks saved fields, sets
 * the language and then loads the Base scene.
 */
using UnityEngine;

public class Preloader : MonoBehaviour
{
    void Start()
    {
        PurchaseManager.instance.init();
        Application.targetFrameRate = 60;

        RegistryManager.checkAllFields();
        Localisation.instance.activate();

        LoadManager.instance.loadScene("Base");
    }

    void Update()
    {

    }
}
