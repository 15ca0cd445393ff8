/*
 * Runs a scripted first-play tutorial as one component that stays alive across scene loads and
 * reacts to each scene that loads. tutorialPhase picks the overall step and tutorialSubphase the
 * step inside it. onSceneLoaded records the scene name and calls that scene's handler, which locks
 * most controls, loads the localized messages for the phase into the shared TutorialPanel and sets
 * up the first trigger. Progress then comes from nextSubPhase, driven by tap-button listeners or
 * by one-shot delegates placed on other components, and from the public unlockNextPhase, which
 * raises the phase and opens the way to the next scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour
{

	/// <summary>
	/// Every handler points popupPanel.tutorial back at this component and gives it the phase
	/// messages through setHelpText; the Button on the first child of its tempGO is the tap target
	/// whose listeners decide what a tap does in each step.
	/// </summary>
	[SerializeField]
	public TutorialPanel popupPanel;

	/// <summary>
	/// Navigator references are looked up again on every Base load and used by unlockNextPhase only
	/// while currentScene is "Base".
	/// </summary>
	private MinesNavigator minesNavigator;
	private ShopNavigator shopNavigator;
	private BattleFieldNavigator battleFieldNavigator;
	private ToRefinery toRefinery;
	/// <summary>
	/// Each scene's components are looked up in that scene's load handler, and nextSubPhase touches
	/// them only under the matching currentScene case.
	/// </summary>
	private ShopController shop;
	private LevelChoserManager levelChoser;
	private GameMechanic gameMechanic;
	private BoosterControl boosterControl;
	private PlayerControl playerControl;
	private Mine mine;
	private MinerController[] miners;
	private MineWagon [] wagons;
	private RefineryOreToRes ironRefinery;
	private RefineryNavigator refineryNavigator;

	/// <summary>
	/// Scene handlers act only on their own phase numbers: Base 0, 2, 5, 7, 9, 11, 13; Shop 1, 10;
	/// LevelChoser 3, 11; Game 4, 12; Mine 6; Refinery 8. The value rises in unlockNextPhase and in
	/// the final step of some nextSubPhase sequences, and Start restores it from lastBasePhase.
	/// </summary>
	[HideInInspector]
	public int tutorialPhase = 0;
	/// <summary>
	/// Reset to 0 on every scene load and in unlockNextPhase; nextSubPhase increments it before
	/// dispatching, so the first call after a reset runs case 1.
	/// </summary>
	[HideInInspector]
	public int tutorialSubphase = 0;
	/// <summary>
	/// Set in onSceneLoaded and used by unlockNextPhase, nextSubPhase and countUp to choose which
	/// scene's branch to run.
	/// </summary>
	private string currentScene;
	/// <summary>
	/// Tap count used by countUp; it is reset only by unlockNextPhase.
	/// </summary>
	private int auxCounter;
	UnityAction action = delegate() { };

	private Dictionary<string, string> tutorialMessages = new Dictionary<string, string>();
	/// <summary>
	/// Reused for each phase: createPhaseMessages clears it and refills it before handing it to the
	/// panel.
	/// </summary>
	private List<string> phaseMessages = new List<string>();



	/// <summary>
	/// When the stored end flag is 1, only this component is destroyed and nothing subscribes.
	/// Otherwise it resumes from the last saved Base phase, so quitting during phase 8 restarts at
	/// phase 7, the last value written by onBaseLoaded.
	/// </summary>
	void Start(){
		if (PlayerPrefsUtility.GetEncryptedInt(RegistryManager.tutorialEnd) == 1) {

			Destroy (this);
			return;
		}
		// Subscribed before DontDestroyOnLoad so that every later scene load, including the first
		// return to Base, reaches onSceneLoaded.
		SceneManager.sceneLoaded += onSceneLoaded;

		tutorialPhase = PlayerPrefsUtility.GetEncryptedInt (RegistryManager.lastBasePhase);
		// Keeps the component alive across scene loads, so the phase counters persist between
		// scenes.
		DontDestroyOnLoad (this);

	}

	void Update(){

	}

	/// <summary>
	/// Scenes not named here leave the tutorial idle but still update currentScene, so later calls
	/// to nextSubPhase or unlockNextPhase fall through every case.
	/// </summary>
	private void onSceneLoaded(Scene scene, LoadSceneMode mode){
		currentScene = scene.name;

		switch (scene.name) {
		case "Base":
			onBaseLoaded ();
			break;

		case "Shop":
			onShopLoaded ();
			break;

		case "LevelChoser":
			onLevelChoserLoaded ();
			break;
		case "Game":
			onGameLoaded ();
			break;

		case "Mine":
			onMineLoaded ();
			break;
		
		case "Refinery":
			onRefineryLoaded ();
			break;
		}

	}

	/// <summary>
	/// Each Base phase saves itself as the resume point, shows the messages for the phase and
	/// disables the box colliders of all four navigators. unlockNextPhase later enables the one
	/// that leads to the next scene.
	/// </summary>
	private void onBaseLoaded(){
		minesNavigator = FindObjectOfType<MinesNavigator> ();
		shopNavigator = FindObjectOfType<ShopNavigator> ();
		battleFieldNavigator = FindObjectOfType<BattleFieldNavigator> ();
		toRefinery = FindObjectOfType<ToRefinery> ();

		tutorialSubphase = 0;

		switch (tutorialPhase) {
		case 0:
			// Saving here, before any increment, is what makes a restart resume at this Base
			// phase.
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);
			popupPanel.index = 0;
			// Overwrites rather than adds to the stored weapons and balances, so every run of
			// phase 0 starts from the same stock; Weapons' Start is then scheduled by name with
			// zero delay so it runs after the stored value is emptied.
			PlayerPrefsUtility.SetEncryptedString (RegistryManager.weapons, string.Empty);
			FindObjectOfType<Weapons> ().Invoke ("Start", 0f);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Credits, 30000);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Diamonds, 20);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Uranium, 40);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Iron, 500);

			// With all colliders off, no navigator can be clicked until unlockNextPhase moves to
			// phase 1 and enables the shop navigator.
			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = false;
			toRefinery.GetComponent<BoxCollider> ().enabled = false;


			battleFieldNavigator.isTutorial = true;
			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, false);

			break;
		// Returning from the Shop with phase 2: the battlefield navigator is enabled at once and
		// the phase is raised to 3 in the same call, so LevelChoser loads into its phase 3 handler
		// while the saved resume point stays 2.
		case 2:
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);
			popupPanel.index = 0;

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);

			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = true;
			battleFieldNavigator.transform.GetChild (0).gameObject.SetActive (true);
			battleFieldNavigator.isTutorial = true;
			tutorialPhase += 1;
			toRefinery.GetComponent<BoxCollider> ().enabled = false;
			break;
		// Phases 5, 7, 9 and 13 follow the same pattern: show the messages with every navigator
		// locked, then wait for unlockNextPhase (6, 8, 10, 14) to open the next route.
		case 5:
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);
			popupPanel.index = 0;

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, false);

			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = false;

			toRefinery.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.isTutorial = true;
			break;
		case 7:
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);
			popupPanel.index = 0;

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, false);

			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = false;
			toRefinery.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.isTutorial = true;
			break;
		case 9:
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);
			// Applied before phase 10, whose shop step is about upgrades, and repeated on every
			// Base load at phase 9.
			Weapons.setParams (0, "1/1/1/1/");
			Weapons.setParams (1, "1/1/1/1/");
			popupPanel.index = 0;

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, false);

			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = false;
			toRefinery.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.isTutorial = true;
			break;
		// Phase 11 shows no popup and only opens the battlefield navigator, so the player goes
		// straight to LevelChoser, whose phase 11 handler takes over.
		case 11:
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);
			popupPanel.index = 0;

			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = true;
			battleFieldNavigator.transform.GetChild (0).gameObject.SetActive (true);
			toRefinery.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.isTutorial = true;
			break;
		case 13:
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.lastBasePhase, tutorialPhase);

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, false);

			minesNavigator.GetComponent<BoxCollider> ().enabled = false;
			shopNavigator.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.GetComponent<BoxCollider> ().enabled = false;
			toRefinery.GetComponent<BoxCollider> ().enabled = false;
			battleFieldNavigator.isTutorial = true;
			break;
		}
	}
	/// <summary>
	/// Shop phases 1 and 10 disable leaving the shop and then lead the player through purchases
	/// with pointer children and one-shot delegates on the ShopController.
	/// </summary>
	private void onShopLoaded(){
		shop = FindObjectOfType<ShopController> ();

		tutorialSubphase = 0;

		switch (tutorialPhase) {
		case 1:
			popupPanel.index = 0;
			shop.isTutorial = true;
			shop.toBaseButton.interactable = false;
			shop.toArmorButton.interactable = false;
			shop.upgadeButton.interactable = false;
			// This first child is turned on here and hidden again when nextSubPhase reaches case 1
			// of phase 1.
			shop.buyButton.transform.GetChild (0).gameObject.SetActive (true);


			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);

			break;
		// Phase 10 enables only the upgrade button, sets fixed booster counts of 3 each and fixed
		// balances, and disables every in-app purchase button before setting up the upgrade
		// trigger.
		case 10:

			popupPanel.index = 0;
			shop.isTutorial = true;
			shop.toBaseButton.interactable = false;
			shop.toArmorButton.interactable = false;
			shop.upgadeButton.interactable = true;
			shop.upgadeButton.transform.GetChild (0).gameObject.SetActive (true);

			shop.toBaseInStuffButton.interactable = false;
			shop.toWeaponButton.interactable = false;

			UnityEngine.UI.Button [] buttons = shop.inAppContainer.GetComponentsInChildren<UnityEngine.UI.Button> ();

			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.fireBarrelAmount, 3);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.icyShowerAmount, 3);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.quakeAmount, 3);

			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Credits, 20000);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Iron, 100);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.Uranium, 10);

			foreach (UnityEngine.UI.Button b in buttons) {
				b.interactable = false;
			}

			shop.setInactiveBoosterBtns ();

			// One-shot: the delegate replaces itself with an empty one before advancing, so
			// another upgrade does nothing more. The first upgrade moves to subphase 1.
			shop.upgradeAction = delegate {
				Debug.Log ("Upgrade action invoked!");
				shop.upgradeAction = delegate {};
				popupPanel.nextHelp();
				nextSubPhase ();
			};

			popupPanel.tutorial = this;

			createPhaseMessages ();


			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);
			break;

		}
	}

	/// <summary>
	/// Both phases lock the way back and the special mission; phase 3 also turns on a pointer and
	/// makes the first tap advance, while phase 11 turns on neither.
	/// </summary>
	private void onLevelChoserLoaded(){
		levelChoser = FindObjectOfType<LevelChoserManager> ();

		tutorialSubphase = 0;

		switch (tutorialPhase) {
		case 3:
			popupPanel.index = 0;
			levelChoser.isTutorial = true;
			levelChoser.backToBase.interactable = false;
			levelChoser.specialMission.interactable = false;
			levelChoser.equipPanel.SetActive (false);
			levelChoser.missionBTNs [0].interactable = false;

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, false);
			// The first tap on the panel button runs nextSubPhase and reaches case 1 of phase 3.
			popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
			levelChoser.tutorialSMPoiner.SetActive (true);
			break;
		// Start and cancel stay locked until unlockNextPhase raises the phase to 12 while this
		// scene is current.
		case 11:
			popupPanel.index = 0;
			levelChoser.isTutorial = true;
			levelChoser.backToBase.interactable = false;
			levelChoser.specialMission.interactable = false;
			levelChoser.equipPanel.SetActive (false);
			levelChoser.startButton.interactable = false;
			levelChoser.cancelButton.interactable = false;
			levelChoser.missionBTNs [0].interactable = false;

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);
			break;
		}
	}

	/// <summary>
	/// The Game handlers disable enemy spawning and most controls so each control can be introduced
	/// one at a time; nextSubPhase enables them again step by step.
	/// </summary>
	private void onGameLoaded(){
		gameMechanic = FindObjectOfType<GameMechanic> ();
		boosterControl = FindObjectOfType<BoosterControl> ();
		playerControl = FindObjectOfType<PlayerControl> ();
		tutorialSubphase = 0;

		switch (tutorialPhase) {
		// The joystick and fire button are hidden here; the first tap reaches subphase 1, which
		// shows the joystick.
		case 4:
			popupPanel.index = 0;
			gameMechanic.canSpawn = false;
			gameMechanic.isTutorial = true;
			gameMechanic.pauseButton.interactable = false;
			gameMechanic.weaponSwapButton.interactable = false;
			gameMechanic.zoomButton.gameObject.SetActive (false);
			gameMechanic.fireButton.SetActive (false);
			gameMechanic.joystick.SetActive (false);
			boosterControl.setAllBoosterInactive ();

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, true);
			popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
			break;
		// Booster counts are set to 4 each before the boosters are introduced. The tap listener
		// runs nextSubPhase: the first tap only moves to subphase 1, which has no case, and the
		// second reaches case 2.
		case 12:

			popupPanel.index = 0;
			gameMechanic.canSpawn = false;
			gameMechanic.isTutorial = true;
			gameMechanic.pauseButton.interactable = false;
			gameMechanic.zoomButton.gameObject.SetActive (false);
			gameMechanic.fireButton.SetActive (false);
			boosterControl.setAllBoosterInactive ();
			boosterControl.isTutorial = true;
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.fireBarrelAmount, 4);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.icyShowerAmount, 4);
			PlayerPrefsUtility.SetEncryptedInt (RegistryManager.quakeAmount, 4);

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, true, true);
			popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
			break;
		}
	}

	/// <summary>
	/// Only phase 6 is handled: the level buttons, the exit and every wagon's collect button are
	/// locked until the matching step.
	/// </summary>
	private void onMineLoaded(){
		mine = FindObjectOfType<Mine> ();
		miners = FindObjectsOfType<MinerController> ();
		wagons = FindObjectsOfType<MineWagon> ();
		tutorialSubphase = 0;

		switch (tutorialPhase) {
		case 6 :
			popupPanel.index = 0;

			mine.upBtn.interactable = false;
			mine.downBtn.interactable = false;
			mine.toBaseBtn.interactable = false;

			for (byte i = 0; i < wagons.Length; i++) {
				wagons [i].collectResource.interactable = false;
			}

			popupPanel.tutorial = this;

			createPhaseMessages ();

			popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);
			// Listeners run in the order they were added, so each tap first moves the panel to its
			// next message and then advances the subphase.
			popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
			popupPanel.tempGO.transform.GetChild(0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
			popupPanel.tapText.SetActive (true);
			break;
		}
	}

	/// <summary>
	/// Phase 8 reads three stored flags so that leaving and returning mid-refine resumes at the
	/// matching step instead of starting over.
	/// </summary>
	private void onRefineryLoaded(){
		ironRefinery = FindObjectOfType<RefineryOreToRes> ();
		refineryNavigator = FindObjectOfType<RefineryNavigator> ();

		tutorialSubphase = 0;

		switch (tutorialPhase) {
		case 8:
			// First visit: set the visit flag so later loads of this phase take the resume
			// branches below, then start at subphase 0 with all messages.
			if (PlayerPrefsUtility.GetEncryptedInt (RegistryManager.refineryVisit) == 0) {

				PlayerPrefsUtility.SetEncryptedInt (RegistryManager.refineryVisit, 1);
				popupPanel.index = 0;

				FindObjectOfType<RefineryNavigator> ().isTutorial = true;

				ironRefinery.isTutorial = true;
				ironRefinery.toBaseBtn.interactable = false;
				ironRefinery.collectResBtn.interactable = false;
				ironRefinery.startRefineBtn.interactable = false;
				ironRefinery.slider.interactable = false;
				ironRefinery.ADSSpeedUp.interactable = false;
				ironRefinery.diamondSpeedUp.interactable = false;
				refineryNavigator.swapRes.interactable = false;

				popupPanel.tutorial = this;

				createPhaseMessages ();

				popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);
				popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
				popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);

				popupPanel.tapText.SetActive (true);

				// Moves the tap panel to a fixed anchored position in this scene.
				popupPanel.tempGO.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (110f, 260f);

			} else if (PlayerPrefsUtility.GetEncryptedInt (RegistryManager.refineryVisit) == 1) {

				// If the player left before starting a refine, the tutorial restarts from the
				// beginning, exactly as on the first visit.
				if (PlayerPrefsUtility.GetEncryptedInt (RegistryManager.refineFinished) == 0 &&
				    PlayerPrefsUtility.GetEncryptedInt (RegistryManager.refineInProgress) == 0) {
					popupPanel.index = 0;

					FindObjectOfType<RefineryNavigator> ().isTutorial = true;

					ironRefinery.isTutorial = true;
					ironRefinery.toBaseBtn.interactable = false;
					ironRefinery.collectResBtn.interactable = false;
					ironRefinery.startRefineBtn.interactable = false;
					ironRefinery.slider.interactable = false;
					ironRefinery.ADSSpeedUp.interactable = false;
					ironRefinery.diamondSpeedUp.interactable = false;
					refineryNavigator.swapRes.interactable = false;

					popupPanel.tutorial = this;

					createPhaseMessages ();

					popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);

					popupPanel.tapText.SetActive (true);

					popupPanel.tempGO.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (110f, 260f);
				} else if (PlayerPrefsUtility.GetEncryptedInt (RegistryManager.refineInProgress) == 1) {
					// A refine is running: subphase 2 plus the nextSubPhase call gives 3, which
					// enables the speed-up buttons and waits for refineFinishAction. The first 3
					// messages are dropped so panel index 0 shows the message for this step.
					// Because this test comes before the finished test, it wins if both flags are
					// 1.
					popupPanel.index = 0;

					FindObjectOfType<RefineryNavigator> ().isTutorial = true;

					ironRefinery.isTutorial = true;
					ironRefinery.toBaseBtn.interactable = false;
					ironRefinery.collectResBtn.interactable = false;
					ironRefinery.startRefineBtn.interactable = false;
					ironRefinery.slider.interactable = false;
					ironRefinery.ADSSpeedUp.interactable = false;
					ironRefinery.diamondSpeedUp.interactable = false;

					popupPanel.tutorial = this;
					refineryNavigator.swapRes.interactable = false;

					tutorialSubphase = 2;

					nextSubPhase ();

					createPhaseMessages (3);

					popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);

					popupPanel.tempGO.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (110f, 260f);
				} else if (PlayerPrefsUtility.GetEncryptedInt (RegistryManager.refineFinished) == 1) {
					// A refine has finished: 3 plus nextSubPhase gives 4, which enables only
					// collecting, and the first 4 messages are dropped to match.
					popupPanel.index = 0;

					FindObjectOfType<RefineryNavigator> ().isTutorial = true;

					ironRefinery.isTutorial = true;
					ironRefinery.toBaseBtn.interactable = false;
					ironRefinery.collectResBtn.interactable = false;
					ironRefinery.startRefineBtn.interactable = false;
					ironRefinery.slider.interactable = false;
					ironRefinery.ADSSpeedUp.interactable = false;
					ironRefinery.diamondSpeedUp.interactable = false;

					popupPanel.tutorial = this;
					refineryNavigator.swapRes.interactable = false;

					tutorialSubphase = 3;

					nextSubPhase ();

					createPhaseMessages (4);

					popupPanel.showHelp (GameObject.FindGameObjectWithTag ("MainCanvas").transform, false, false);

					popupPanel.tempGO.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (110f, 260f);
				}
			}

			break;
		}
	}

	/// <summary>
	/// Gathers, in the dictionary's enumeration order, every localized value whose key contains
	/// "phase_&lt;tutorialPhase&gt;_". For phase 8 the pattern is "phase_8_", which "phase_18_x"
	/// would also contain. RemoveAt(0) throws ArgumentOutOfRangeException if fewer messages were
	/// found than removeMessages asks to drop.
	/// </summary>
	private void createPhaseMessages(int removeMessages = 0){
		phaseMessages.Clear ();

		foreach (string key in Localisation.instance.localDictionary.Keys) {
			if (key.Contains ("phase_" + tutorialPhase + "_")) {
				phaseMessages.Add (Localisation.instance.localDictionary [key]);
			}
		}

		if (removeMessages != 0) {
			for (int i = 0; i < removeMessages; i++) {
				phaseMessages.RemoveAt (0);
			}
		}

		popupPanel.setHelpText (phaseMessages);

	}

	/// <summary>
	/// Raises the phase, clears the subphase and the tap counter, and then, depending on the
	/// current scene, opens the control that leads onward. Phase 14 in Base writes the end flag, so
	/// the next Start destroys this component, and it enables every navigator again.
	/// </summary>
	public void unlockNextPhase(){
		tutorialPhase++;
		tutorialSubphase = 0;
		auxCounter = 0;

		switch (currentScene) {
		case "Base":
			switch (tutorialPhase) {
			case 1:
				shopNavigator.GetComponent<BoxCollider> ().enabled = true;
				shopNavigator.transform.GetChild (0).gameObject.SetActive (true);
				battleFieldNavigator.isTutorial = true;

				break;
			case 3:
				battleFieldNavigator.GetComponent<BoxCollider> ().enabled = true;
				battleFieldNavigator.transform.GetChild (0).gameObject.SetActive (true);
				battleFieldNavigator.isTutorial = true;
				break;
			case 6:
				minesNavigator.GetComponent<BoxCollider> ().enabled = true;
				minesNavigator.transform.GetChild (0).gameObject.SetActive (true);
				battleFieldNavigator.isTutorial = true;
				break;
			case 8:
				toRefinery.GetComponent<BoxCollider> ().enabled = true;
				toRefinery.transform.GetChild (0).gameObject.SetActive (true);
				battleFieldNavigator.isTutorial = true;
				break;
			case 10:
				shopNavigator.GetComponent<BoxCollider> ().enabled = true;
				shopNavigator.transform.GetChild (0).gameObject.SetActive (true);
				battleFieldNavigator.isTutorial = true;
				break;
			case 14:
				PlayerPrefsUtility.SetEncryptedInt (RegistryManager.tutorialEnd, 1);
				minesNavigator.GetComponent<BoxCollider> ().enabled = true;
				shopNavigator.GetComponent<BoxCollider> ().enabled = true;
				battleFieldNavigator.GetComponent<BoxCollider> ().enabled = true;
				toRefinery.GetComponent<BoxCollider> ().enabled = true;
				battleFieldNavigator.isTutorial = false;
				break;
			}		
			break;

		// In the Shop, phase 2 enables the return to Base and phase 11 the other exit button.
		case "Shop":
			switch (tutorialPhase) {
			case 2:
				shop.toBaseButton.interactable = true;
				break;
			case 11:
				shop.toBaseInStuffButton.interactable = true;
				break;
			}

			break;

		// Phases 4 and 12 enable starting the selected mission, which loads the Game scene handled
		// in onGameLoaded.
		case "LevelChoser":
			switch (tutorialPhase) {
			case 4:
				levelChoser.startButton.interactable = true;
				break;
			case 12:
				levelChoser.startButton.interactable = true;
				break;
			}
			break;

		case "Game":
			switch (tutorialPhase) {
			case 5:
				gameMechanic.toBaseButton.interactable = true;
				break;

			}
			break;

		case "Mine":
			switch (tutorialPhase) {
			case 7:
				mine.toBaseBtn.interactable = true;
				mine.toBaseBtn.transform.GetChild (0).gameObject.SetActive (true);
				break;

			}
			break;

		case "Refinery":
			switch (tutorialPhase) {
			case 7:
				break;
			}
			break;

		}
	}

	/// <summary>
	/// Increments the subphase and runs that step for the current scene and phase. Most steps set
	/// up the next trigger rather than advancing at once: a tap listener, a swipe or input
	/// delegate, or a component callback. Each delegate clears itself and calls this method again,
	/// so every trigger fires once and the steps run strictly in order.
	/// </summary>
	public void nextSubPhase(){
		tutorialSubphase++;
		switch (currentScene) {
		case "Base":
			
			break;

		case "Shop":
			switch (tutorialPhase) {
			case 1:
				switch (tutorialSubphase) {
				case 1:
					shop.buyButton.transform.GetChild (0).gameObject.SetActive (false);
					popupPanel.nextHelp ();

					// The swipe delegate clears itself, then calls nextSubPhase (case 2, which
					// shows the next message) before showing the buy pointer again.
					InputManager.instance.swipeAction = delegate {
						shop.rotateDrum (true);
						InputManager.instance.swipeAction = delegate {};
					nextSubPhase ();
					shop.buyButton.transform.GetChild (0).gameObject.SetActive (true);
					};

					break;
				case 2:
					popupPanel.nextHelp ();
					break;
				// Raising the phase here to 2 means the next Base load runs its phase 2 handler.
				case 3:
					shop.buyButton.transform.GetChild (0).gameObject.SetActive (false);
					popupPanel.nextHelp ();
					shop.toBaseButton.interactable = true;
					shop.toBaseButton.transform.GetChild (0).gameObject.SetActive (true);
					tutorialPhase++;

					break;
				}
				break;
			case 10:
				switch (tutorialSubphase) {
				case 1:
					// After the upgrade, gun upgrades are disabled and a right swipe opens the
					// armor view and goes to case 2.
					shop.setInactiveGunUpgrade ();
						shop.upgadeButton.transform.GetChild (0).gameObject.SetActive (false);
						InputManager.instance.swipeRightAction = delegate {
							InputManager.instance.swipeRightAction = delegate {};
							shop.setInactiveUpgradeBoosterBtns ();
							shop.openArmor ();
							popupPanel.nextHelp ();
							nextSubPhase ();
						};

					break;
				// Cases 2 to 4 enable one booster buy button at a time. In each delegate,
				// nextSubPhase enables the next button before the current one is disabled; for
				// example, buying booster 0 disables all booster buttons, enables button 1 in case
				// 3, then disables button 0.
				case 2:
					shop.boosterButtons [0].interactable = true;
					shop.buyBoosterAction = delegate {
						shop.buyBoosterAction = delegate {};
						shop.setInactiveUpgradeBoosterBtns ();
						popupPanel.nextHelp ();
						nextSubPhase ();
						shop.boosterButtons[0].interactable=false;
					};

					break;
				case 3:
					shop.boosterButtons [1].interactable = true;
					shop.buyBoosterAction = delegate {
						shop.buyBoosterAction = delegate {};
						shop.setInactiveUpgradeBoosterBtns ();
						popupPanel.nextHelp ();
						nextSubPhase ();
						shop.boosterButtons[1].interactable=false;
					};
					break;
				case 4:
					shop.boosterButtons [2].interactable = true;
					shop.buyBoosterAction = delegate {
						shop.buyBoosterAction = delegate {};
						shop.setInactiveUpgradeBoosterBtns ();
						popupPanel.nextHelp ();
						nextSubPhase ();
						shop.boosterButtons[2].interactable=false;
					};
					break;
				// After the three booster purchases the phase becomes 11, so the next Base load
				// runs its phase 11 handler, and the exit is enabled.
				case 5:
					tutorialPhase++;
					shop.toBaseInStuffButton.interactable = true;
					break;
				}
				break;
			}
			break;

		case "LevelChoser":
			switch (tutorialPhase) {
			case 3:
				switch (tutorialSubphase) {
				// The first tap removes the tap listeners and enables the first mission button, so
				// the next step waits for the mission instead of for taps.
				case 1:
					levelChoser.tutorialSMPoiner.SetActive (false);
					levelChoser.missionBTNs [0].interactable = true;
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					popupPanel.tapText.SetActive (false);
					break;
				// Case 2 locks start and cancel and sets up the tap listeners again, so each tap
				// from here shows a message and steps through cases 3 to 6.
				case 2:
					levelChoser.startButton.interactable = false;
					levelChoser.cancelButton.interactable = false;
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
					popupPanel.tapText.SetActive (true);
					break;
				case 3:
					// Each of cases 3 to 5 fires one trigger on the tutorial animator.
					levelChoser.tutorialAnimator.SetTrigger ("mission_detail");
					break;
				case 4:
					levelChoser.tutorialAnimator.SetTrigger ("monster_info");
					break;
				case 5:
					levelChoser.tutorialAnimator.SetTrigger ("reward_info");
					break;
				// The tap listeners are removed and the phase is raised to 4, so the Game scene
				// loads into its phase 4 handler once start is pressed.
				case 6:
					levelChoser.tutorialAnimator.SetTrigger ("stop");
					levelChoser.startButton.interactable = true;
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					popupPanel.tapText.SetActive (false);
					tutorialPhase++;
					break;
				default:
					break;
				}

				break;
			// Case 1 shows the equip panel and makes taps advance; case 2 only adds another
			// nextHelp listener to the same button.
			case 11:
				switch (tutorialSubphase) {
				case 1:
					levelChoser.equipPanel.SetActive (true);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
					popupPanel.tapText.SetActive (true);
					break;
				case 2:
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					break;

				}
				break;
			}
			break;

		case "Game":
			switch (tutorialPhase) {
			case 4:
				switch (tutorialSubphase) {
				// Each Game phase 4 step shows one control with its arrow and waits for the
				// matching InputManager or PlayerControl delegate: move, fire, reload, weapon
				// swap.
				case 1:
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					gameMechanic.joystick.SetActive (true);
					gameMechanic.controlArrow.SetActive (true);
					InputManager.instance.MoveAction = delegate {
						popupPanel.nextHelp ();
						InputManager.instance.MoveAction = delegate {};
						nextSubPhase ();
					};
					popupPanel.tapText.SetActive (false);
					break;
				case 2:
					gameMechanic.fireButton.SetActive (true);
					gameMechanic.controlArrow.SetActive (false);
					gameMechanic.fireArrow.SetActive (true);

					InputManager.instance.fireAction = delegate {
						popupPanel.nextHelp ();
						InputManager.instance.fireAction = delegate {};
						gameMechanic.fireArrow.SetActive (false);
						nextSubPhase ();
					};
					break;
				case 3:
					InputManager.instance.reloadAction = delegate {
						popupPanel.nextHelp ();
						InputManager.instance.reloadAction = delegate {};
						nextSubPhase ();
					};
					break;
				// playerControl.isTutorial is set before the swap is enabled and is cleared again
				// in case 6, when spawning starts.
				case 4:
					gameMechanic.playerControl.isTutorial = true;
					gameMechanic.weaponSwapButton.interactable = true;
					gameMechanic.swapArrow.SetActive (true);

					playerControl.weaponSwapAction = delegate {
						popupPanel.nextHelp ();
						playerControl.weaponSwapAction = delegate {};
					nextSubPhase ();
					};
					break;
				// From here each tap shows a message and calls countUp: on the second tap the
				// health arrow is hidden, and on the fourth case 6 runs.
				case 5:
					popupPanel.tapText.SetActive (true);
					gameMechanic.swapArrow.SetActive (false);
					gameMechanic.healthArrow.SetActive (true);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (countUp);
					break;
				// Removing all listeners ends the counting taps; the panel is hidden and enemies
				// may spawn.
				case 6:
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					popupPanel.tempGO.SetActive (false);
					gameMechanic.playerControl.isTutorial = false;
					gameMechanic.canSpawn = true;
					break;
				// Brings the panel back with a tap listener that only shows the next message, and
				// locks the exit button.
				case 7:
					popupPanel.tempGO.SetActive (true);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					gameMechanic.toBaseButton.interactable = false;
					break;
				}
				break;

			case 12:
				switch (tutorialSubphase) {
				// Cases 2 to 7 repeat one pattern for boosters 0, 1 and 2: enable one button;
				// charging hides the panel and advances; the charge finishing shows the panel with
				// the next message; using the booster disables its button and advances to the next
				// booster.
				case 2:
					gameMechanic.canSpawn = true;
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					popupPanel.tapText.SetActive (false);
					boosterControl.boosterButtons [0].interactable = true;
					boosterControl.boosterChargeAction = delegate {
						boosterControl.boosterChargeAction = delegate {};
						popupPanel.tempGO.SetActive (false);
						nextSubPhase ();
					};
					break;
				case 3:
					boosterControl.chargeFinishAction = delegate {
						boosterControl.chargeFinishAction = delegate {};
						popupPanel.tempGO.SetActive (true);
						popupPanel.nextHelp ();
					};

					boosterControl.boosterUsedAction = delegate {
						boosterControl.boosterUsedAction = delegate {};
						boosterControl.boosterButtons [0].interactable = false;
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				case 4:
					boosterControl.setAllBoosterInactive ();
					boosterControl.boosterButtons [1].interactable = true;
					boosterControl.boosterChargeAction = delegate {
						boosterControl.boosterChargeAction = delegate {};
						popupPanel.tempGO.SetActive (false);
						nextSubPhase ();
					};

					break;
				case 5:
					boosterControl.chargeFinishAction = delegate {
						boosterControl.chargeFinishAction = delegate {};
						popupPanel.tempGO.SetActive (true);
						popupPanel.nextHelp ();
					};

					boosterControl.boosterUsedAction = delegate {
						boosterControl.boosterUsedAction = delegate {};
						boosterControl.boosterButtons [1].interactable = false;
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				case 6:
					boosterControl.setAllBoosterInactive ();
					boosterControl.boosterButtons [2].interactable = true;
					boosterControl.boosterChargeAction = delegate {
						boosterControl.boosterChargeAction = delegate {};
					popupPanel.tempGO.SetActive (false);
						nextSubPhase ();
					};
					break;
				case 7:
					boosterControl.chargeFinishAction = delegate {
						boosterControl.chargeFinishAction = delegate {};
						popupPanel.tempGO.SetActive (true);
						popupPanel.nextHelp ();
					};

					boosterControl.boosterUsedAction = delegate {
						boosterControl.boosterUsedAction = delegate {};
						boosterControl.boosterButtons [2].interactable = false;
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				// After the last booster, firing and normal booster handling are restored, and
				// taps only move through the remaining messages.
				case 8:
					gameMechanic.fireButton.SetActive (true);
					boosterControl.isTutorial = false;
					boosterControl.updateButtonStatus ();
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					popupPanel.tapText.SetActive (true);
					break;
				}
				break;
			}
			break;

		case "Mine":
			switch (tutorialPhase) {
			case 6:
				switch (tutorialSubphase) {
				// Mine phase 6: the first tap stops tap handling and waits for ore to drop; case 2
				// then enables the wagons and waits for ore transport.
				case 1:
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					popupPanel.tapText.SetActive (false);
					mine.dropOre = delegate {
						mine.dropOre = delegate {};
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				case 2:
					for (byte i = 0; i < wagons.Length; i++) {
						wagons [i].collectResource.interactable = true;
					}
					mine.transportOreAct = delegate {
						mine.transportOreAct = delegate {};
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				// Case 3 sets up tap handling again; taps then move the pointer from the upgrade
				// button to the double-up button and, in case 5, hide it.
				case 3:
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (popupPanel.nextHelp);
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (nextSubPhase);
					popupPanel.tapText.SetActive (true);
					mine.upgradeBtn.transform.GetChild (0).gameObject.SetActive (true);
					break;
				case 4:
					mine.upgradeBtn.transform.GetChild (0).gameObject.SetActive (false);
					mine.doubleUpBtn.transform.GetChild (0).gameObject.SetActive (true);
					break;
				case 5:
					mine.doubleUpBtn.transform.GetChild (0).gameObject.SetActive (false);
					break;
				}
				break;
			}
			break;

		case "Refinery":
			switch (tutorialPhase) {
			case 8:
				switch (tutorialSubphase) {
				// Refinery phase 8 requires the steps in order: slide to maximum, start the
				// refine, finish it (speed-ups allowed), then collect. onRefineryLoaded jumps
				// straight to case 3 or 4 when a refine is in progress or finished.
				case 1:
					popupPanel.tempGO.transform.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners ();
					popupPanel.tapText.SetActive (false);
					ironRefinery.slider.interactable = true;
					ironRefinery.maxSliderAction = delegate {
						ironRefinery.maxSliderAction = delegate {};
						popupPanel.nextHelp ();
						nextSubPhase();
					};
					break;
				case 2:
					ironRefinery.slider.interactable = false;
					ironRefinery.startRefineBtn.interactable = true;
					ironRefinery.startAction = delegate {
						ironRefinery.startAction = delegate {};
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				case 3:
					
					ironRefinery.startRefineBtn.interactable = false;
					ironRefinery.ADSSpeedUp.interactable = true;
					ironRefinery.diamondSpeedUp.interactable = true;
					ironRefinery.refineFinishAction = delegate {
						ironRefinery.refineFinishAction = delegate {};
						popupPanel.nextHelp ();
						nextSubPhase ();
					};
					break;
				// The collect delegate does not call nextSubPhase; it enables the return to Base
				// and shows its pointer, so leaving the scene is the next step.
				case 4:
					ironRefinery.ADSSpeedUp.interactable = false;
					ironRefinery.diamondSpeedUp.interactable = false;
					ironRefinery.collectResBtn.interactable = true;
					ironRefinery.collectAction = delegate {
						ironRefinery.collectAction = delegate {};
						ironRefinery.toBaseBtn.interactable = true;
						popupPanel.nextHelp ();
						ironRefinery.toBaseBtn.transform.GetChild(0).gameObject.SetActive(true);
					};
					break;

				}
				break;
			}
			break;
		}

		}
	/// <summary>
	/// Counts taps in the Game scene's phase 4, case 5 step; in any other scene the counter rises
	/// but nothing happens.
	/// </summary>
	public void countUp(){
		auxCounter++;
		switch (currentScene) {
		case "Game":
			// With taps 1 to 4: tap 2 hides the arrow, and tap 4 calls nextSubPhase, whose case 6
			// removes the listener that calls this method.
			if (auxCounter >= 2) {
			gameMechanic.healthArrow.SetActive(false);
			}
			if (auxCounter >= 4) {
				nextSubPhase ();
			}
			break;

		}
	}


}
