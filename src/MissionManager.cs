/*
 * Runs a mission board. On scene start it either restores the five saved missions or, once the
 * saved day has passed, draws five new distinct missions out of fourteen and resets daily
 * progress; after seven days it also resets the weekly stars and chests. Progress counters live in
 * GlobalData and are mirrored to PlayerPrefs under per-index keys. Each mission slot is a clone of
 * a template row with a fixed child order, and CheckComplitedMission reaches those rows by sibling
 * index. Claiming a slot through GetGift pays coins, experience and stars, and crossing a star
 * threshold launches a chest that Update flies to the screen centre before the open panel appears.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Start builds the five slot rows that CheckComplitedMission and GetGift later address, so those
/// methods only work after Start has run.
/// </summary>
public class MissionManager : MonoBehaviour {

	/// <summary>
	/// Template row; every clone is activated explicitly. Child layout read here: 0/0 icon image, 1
	/// title, 2 description, 3 stars, 4/0 coins, 4/2 experience, 5 claim button with 5/0 fill image
	/// and 5/1 label, 6 overlay shown once claimed.
	/// </summary>
	public GameObject CaseMission;
	/// <summary>
	/// Needs at least three sprites, because Start maps every mission id onto index 0, 1 or 2.
	/// </summary>
	public Sprite[] IconMission;
	/// <summary>
	/// Indexed by chest number 0–4; each entry's position is where that chest starts its flight
	/// toward the centre.
	/// </summary>
	public GameObject[] IconChest;
	/// <summary>
	/// Filled at one hundredth per daily star, so 100 stars fill it completely and 30 stars fill
	/// 0.3 of it.
	/// </summary>
	public Image DayliSliderImage;
	public Text DayliStarText;
	public Text WeekStarText;
	/// <summary>
	/// Shown when a fresh daily set is issued and hidden when an existing set is rebuilt.
	/// </summary>
	public GameObject WarningMission;
	/// <summary>
	/// Toggled by CheckNewReward according to GlobalData.ChestCount.
	/// </summary>
	public GameObject WarningChest;

	[Header("Chest manager")]
	public GameObject ChestObj;
	public GameObject ChestOpenPanel;
	/// <summary>
	/// Receives the chest index before the chest flies in and supplies the sprite for each chest
	/// number.
	/// </summary>
	public PlaceOfChestManager PlaceManager;

	/// <summary>
	/// Indexed by mission id 0–13, in parallel with descriptionMission, coinMission, expMission,
	/// starMission and missionIcon. All six must keep 14 entries, because CreateNewMissions draws
	/// ids with Random.Range(0, 14).
	/// </summary>
	private string[] titleMission = new string[]{
		"Youth",
		"sergeant",
		"killer",
		"healer",
		"chicken winner",
		"buyer",
		"start the game",
		"the seeker armor",
		"pistol lover",
		"shotgun lover",
		"ak47 lover",
		"sniper lover",
		"barehanded",
		"bouncer"
	};

	private string[] descriptionMission = new string[]{
		"kill 5 enemies",
		"kill 15 enemies",
		"kill 45 enemies",
		"heal wounds 5 times",
		"win the round",
		"accumulate 100 BP",
		"play one game",
		"find and use armor",
		"kill 5 enemies with your pistol",
		"kill 5 enemies with your shotgun",
		"kill 5 enemies with your ak47",
		"kill 5 enemies with your sniper",
		"kill 3 enemies with your hands",
		"kill 5 enemies with a bat"
	};

	/// <summary>
	/// Coins added to GlobalData.Coin when a slot with this mission id is claimed.
	/// </summary>
	private int[] coinMission = new int[]{
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10,
		10
	};

	/// <summary>
	/// Experience added per claim. Rows show it multiplied by 100 and formatted "0", so 0.3 appears
	/// as 30.
	/// </summary>
	private float[] expMission = new float[]{
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f,
		0.3f
	};

	/// <summary>
	/// Stars per claim. At 20 each, the 2nd, 3rd and 5th claims of a day give 40, 60 and 100 stars,
	/// which cross the 30, 60 and 100 daily chest thresholds in GetGift.
	/// </summary>
	private int[] starMission = new int[]{
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20,
		20
	};

	private Sprite[] missionIcon;
	/// <summary>
	/// Year, month and day of the current daily set at midnight. AddNewDay stores it and LoadData
	/// restores it.
	/// </summary>
	private DateTime newDay;
	/// <summary>
	/// Same as newDay but for the weekly cycle; AddNewWeek stores it.
	/// </summary>
	private DateTime newWeek;

	void Start ()
	{
		// Must be built before StartMission or BuildOldMission runs, since both read the icon of
		// each slot from it.
		missionIcon = new Sprite[]{
			IconMission[0],
			IconMission[0],
			IconMission[0],
			IconMission[1],
			IconMission[1],
			IconMission[2],
			IconMission[1],
			IconMission[1],
			IconMission[0],
			IconMission[0],
			IconMission[0],
			IconMission[0],
			IconMission[1],
			IconMission[0]
		};

		// A value of 0 means no set has been issued yet, so both the daily set and the week start
		// now.
		if (GlobalData.isGetMission == 0) {
			StartMission ();
			AddNewWeek ();

			if (WarningMission.activeSelf == false) {
				WarningMission.SetActive (true);
			}
		} else {
			LoadData ();
			// Days truncates toward zero. With a saved date D at midnight, a launch at D 15:00
			// gives 0.6 days, so checkDay is 0 and the saved set is rebuilt. A launch at D+1 09:00
			// gives 1.4 days, so checkDay is -1 and a new day starts.
			int checkDay = -DateTime.Now.Subtract (newDay).Days;
			// Negated whole days since the week date. For example, seven days and eight hours
			// later this is -7.
			int checkWeek = -DateTime.Now.Subtract (newWeek).Days;
			// Writes the week difference to the Unity console.
			print (checkWeek);

			if (checkDay == 0) {
				BuildOldMission ();

				if (WarningMission.activeSelf == true) {
					WarningMission.SetActive (false);
				}
			} else {
				if (WarningMission.activeSelf == false) {
					WarningMission.SetActive (true);
				}

				// Builds and saves the new set first. The resets below then clear the previous
				// day's progress before CheckComplitedMission reads it.
				StartMission ();
				GlobalData.CountDayliStars = 0;
				PlayerPrefs.SetInt ("CountDayliStars", GlobalData.CountDayliStars);
				// MissionValue is indexed by mission id and isCompliteMission by slot; the loop
				// clears both up to MissionValue's length.
				for (int i = 0; i < GlobalData.MissionValue.Length; i++) {
					GlobalData.MissionValue [i] = 0;
					PlayerPrefs.SetInt ("MissionValue" + i, GlobalData.MissionValue [i]);
					GlobalData.isCompliteMission [i] = 0;
					PlayerPrefs.SetInt ("isCompliteMission" + i, GlobalData.isCompliteMission [i]);
				}
				// Chests 0–2 are the daily ones, so they become available again each new day.
				for (int i = 0; i < 3; i++) {
					GlobalData.isOpenedChest [i] = 0;
					PlayerPrefs.SetInt ("isOpenedChest" + i, GlobalData.isOpenedChest [i]);
				}
			}

			// True once seven or more whole days have passed; -7 is the first value that passes.
			if (checkWeek < -6) {
				AddNewWeek ();
				GlobalData.CountWeekStars = 0;
				PlayerPrefs.SetInt ("CountWeekStars", GlobalData.CountWeekStars);
				// Chests 3 and 4 are the weekly ones, reopened only here and on first run.
				for (int i = 3; i < 5; i++) {
					GlobalData.isOpenedChest [i] = 0;
					PlayerPrefs.SetInt ("isOpenedChest" + i, GlobalData.isOpenedChest [i]);
				}
			}
		}

		// Runs after the rows exist in either branch, because it locates them by sibling index.
		CheckComplitedMission ();
		CheckNewReward ();
	}

	void Update ()
	{
		// Advances the chest flight every frame while the chest object is active.
		CaseObjManager ();

		// Pressing G launches chest 0 from its icon without changing any saved state.
		if (Input.GetKeyDown (KeyCode.G)) {
			GetChest (0, IconChest [0].transform.position);
		}
	}

	/// <summary>
	/// Shows the chest warning if any entry of GlobalData.ChestCount is above zero. An empty array
	/// leaves it hidden. GetGift also calls this after each claim.
	/// </summary>
	public void CheckNewReward() {
		bool isCheck = false;
		for (int i = 0; i < GlobalData.ChestCount.Length; i++) {
			if (GlobalData.ChestCount [i] > 0) {
				isCheck = true;
			}
		}

		WarningChest.SetActive (isCheck);
	}

	/// <summary>
	/// AddNewDay runs first, so the saved date matches the set that CreateNewMissions saves next.
	/// </summary>
	void StartMission() {
		AddNewDay ();

		CreateNewMissions ();

		// Persisting 1 makes the next Start take the LoadData branch.
		GlobalData.isGetMission = 1;
		PlayerPrefs.SetInt ("isGetMission", GlobalData.isGetMission);
	}

	/// <summary>
	/// Fills five slots. Each slot gets a mission id, saves it, and clones a row showing that
	/// mission's icon, texts and rewards.
	/// </summary>
	void CreateNewMissions() {
		for (int i = 0; i < 5; i++) {
			// The integer overload excludes the upper bound, so ids run 0–13.
			int number = UnityEngine.Random.Range (0, 14);
			// Redraws while the id is already in the list. This includes ids still stored from the
			// previous day, since slots are overwritten one at a time, so a new pick never repeats
			// any id present at that moment.
			while (GlobalData.SelectedActiveMission.Contains (number)) {
				number = UnityEngine.Random.Range (0, 14);
			}

			GlobalData.SelectedActiveMission [i] = number;
			PlayerPrefs.SetInt ("SelectedActiveMission" + i, GlobalData.SelectedActiveMission [i]);

			// The clone goes under the template's parent and is appended after the existing
			// children.
			GameObject newCase = Instantiate (CaseMission, CaseMission.transform.parent);
			newCase.SetActive (true);
			// The slot index becomes the row name, which GetGift parses back to find the slot.
			newCase.name = i.ToString ();
			newCase.transform.GetChild (0).GetChild (0).GetComponent <Image> ().sprite = missionIcon [GlobalData.SelectedActiveMission [i]];
			newCase.transform.GetChild (1).GetComponent <Text> ().text = titleMission [GlobalData.SelectedActiveMission [i]];
			newCase.transform.GetChild (2).GetComponent <Text> ().text = descriptionMission [GlobalData.SelectedActiveMission [i]];
			newCase.transform.GetChild (3).GetComponent <Text> ().text = starMission [GlobalData.SelectedActiveMission [i]].ToString ();
			newCase.transform.GetChild (4).GetChild (0).GetComponent <Text> ().text = coinMission [GlobalData.SelectedActiveMission [i]].ToString ();
			// Exp is multiplied by 100 for display, so 0.3 shows as "30".
			newCase.transform.GetChild (4).GetChild (2).GetComponent <Text> ().text = (expMission [GlobalData.SelectedActiveMission [i]] * 100).ToString ("0");

			// Keeps the template last so clones occupy sibling indices 0–4 in order. For example,
			// [T] becomes [T, C0] and then [C0, T]; the next clone gives [C0, T, C1] and then [C0,
			// C1, T]. CheckComplitedMission depends on this order.
			CaseMission.transform.SetAsLastSibling ();
		}
	}

	/// <summary>
	/// Moves the chest toward the world origin while growing it toward unit scale. On arrival it
	/// swaps the flying chest for ChestOpenPanel.
	/// </summary>
	void CaseObjManager() {
		if (ChestObj.activeSelf == true) {
			// Moves at 10 units per second, so a chest starting 5 units away arrives after about
			// 0.5 seconds.
			ChestObj.transform.position = Vector2.MoveTowards (ChestObj.transform.position, Vector2.zero, Time.deltaTime * 10);
			// The lerp closes 2.5×deltaTime of the remaining gap each frame, so the scale
			// approaches 1 gradually and may not have reached it on arrival.
			ChestObj.transform.localScale = Vector2.Lerp (ChestObj.transform.localScale, Vector2.one, Time.deltaTime * 2.5f);

			// The exact comparison works because MoveTowards places the chest exactly on the
			// target once the step covers the remaining distance.
			if (Vector2.Distance (ChestObj.transform.position, Vector2.zero) == 0) {
				ChestOpenPanel.SetActive (true);
				ChestObj.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Records the chest number on PlaceManager, shows that chest's sprite at half scale at
	/// startPos, and activates it. CaseObjManager then takes over the flight.
	/// </summary>
	void GetChest(int number, Vector2 startPos) {
		PlaceManager.numberChest = number;
		ChestObj.GetComponent <Image> ().sprite = PlaceManager.ChestSprite [number];
		ChestObj.transform.localScale = new Vector2 (.5f, .5f);
		ChestObj.transform.position = startPos;
		ChestObj.SetActive (true);
	}

	/// <summary>
	/// Recreates the five saved slots in slot order from SelectedActiveMission. Claimed slots get
	/// the overlay and the "Complite" label, and unclaimed slots have the overlay hidden.
	/// </summary>
	void BuildOldMission() {
		for (int i = 0; i < 5; i++) {
			GameObject newCase = Instantiate (CaseMission, CaseMission.transform.parent);

			// Slot i reads the claim flag by slot index, matching how GetGift stores it.
			if (GlobalData.isCompliteMission [i] == 1) {
				newCase.transform.GetChild (6).gameObject.SetActive (true);
				newCase.transform.GetChild (5).GetChild (1).GetComponent <Text> ().text = "Complite";
				newCase.SetActive (true);
				newCase.name = i.ToString ();
				newCase.transform.GetChild (0).GetChild (0).GetComponent <Image> ().sprite = missionIcon [GlobalData.SelectedActiveMission [i]];
				newCase.transform.GetChild (1).GetComponent <Text> ().text = titleMission [GlobalData.SelectedActiveMission [i]];
				newCase.transform.GetChild (2).GetComponent <Text> ().text = descriptionMission [GlobalData.SelectedActiveMission [i]];
				newCase.transform.GetChild (3).GetComponent <Text> ().text = starMission [GlobalData.SelectedActiveMission [i]].ToString ();
				newCase.transform.GetChild (4).GetChild (0).GetComponent <Text> ().text = coinMission [GlobalData.SelectedActiveMission [i]].ToString ();
				newCase.transform.GetChild (4).GetChild (2).GetComponent <Text> ().text = (expMission [GlobalData.SelectedActiveMission [i]] * 100).ToString ("0");

				CaseMission.transform.SetAsLastSibling ();
			} else {
				newCase.SetActive (true);
				newCase.name = i.ToString ();
				newCase.transform.GetChild (0).GetChild (0).GetComponent <Image> ().sprite = missionIcon [GlobalData.SelectedActiveMission [i]];
				newCase.transform.GetChild (1).GetComponent <Text> ().text = titleMission [GlobalData.SelectedActiveMission [i]];
				newCase.transform.GetChild (2).GetComponent <Text> ().text = descriptionMission [GlobalData.SelectedActiveMission [i]];
				newCase.transform.GetChild (3).GetComponent <Text> ().text = starMission [GlobalData.SelectedActiveMission [i]].ToString ();
				newCase.transform.GetChild (4).GetChild (0).GetComponent <Text> ().text = coinMission [GlobalData.SelectedActiveMission [i]].ToString ();
				newCase.transform.GetChild (4).GetChild (2).GetComponent <Text> ().text = (expMission [GlobalData.SelectedActiveMission [i]] * 100).ToString ("0");

				CaseMission.transform.SetAsLastSibling ();
				// Hides the overlay so an unclaimed row shows no claimed state.
				newCase.transform.GetChild (6).gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Saves year, month and day under three keys that LoadData reads back to rebuild newDay.
	/// </summary>
	void AddNewDay() {
		newDay = new DateTime (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		newDay.AddDays (1);
		PlayerPrefs.SetInt ("YearMission", newDay.Year);
		PlayerPrefs.SetInt ("MouthMission", newDay.Month);
		PlayerPrefs.SetInt ("DayMission", newDay.Day);
	}

	/// <summary>
	/// Saves the week date under its own three keys, separate from the daily ones.
	/// </summary>
	void AddNewWeek() {
		newWeek = new DateTime (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		newWeek.AddDays (7);
		PlayerPrefs.SetInt ("YearMissionWeek", newWeek.Year);
		PlayerPrefs.SetInt ("MouthMissionWeek", newWeek.Month);
		PlayerPrefs.SetInt ("DayMissionWeek", newWeek.Day);
	}

	/// <summary>
	/// Restores the dates and slot ids if their keys exist. A missing key leaves the field at its
	/// default, so a missing daily date leaves newDay at year 1, checkDay far from zero, and a new
	/// day is started.
	/// </summary>
	void LoadData() {
		if (PlayerPrefs.HasKey ("YearMission")) {
			newDay = new DateTime (PlayerPrefs.GetInt ("YearMission"), PlayerPrefs.GetInt ("MouthMission"), PlayerPrefs.GetInt ("DayMission"));
		}

		if (PlayerPrefs.HasKey ("YearMissionWeek")) {
			newWeek = new DateTime (PlayerPrefs.GetInt ("YearMissionWeek"), PlayerPrefs.GetInt ("MouthMissionWeek"), PlayerPrefs.GetInt ("DayMissionWeek"));
		}

		// Reads back the five ids that CreateNewMissions saved; a slot without a key keeps its
		// current GlobalData value.
		for (int i = 0; i < 5; i++) {
			if (PlayerPrefs.HasKey ("SelectedActiveMission" + i)) {
				GlobalData.SelectedActiveMission [i] = PlayerPrefs.GetInt ("SelectedActiveMission" + i);
			}
		}
	}

	/// <summary>
	/// Refreshes the star counters and, for each slot, the progress bar and label of its mission.
	/// The claim button is enabled once the mission's target is met and the slot is still
	/// unclaimed.
	/// </summary>
	void CheckComplitedMission() {
		DayliStarText.text = GlobalData.CountDayliStars.ToString ();
		WeekStarText.text = GlobalData.CountWeekStars.ToString ();
		// Uses the same scale as GetGift: 0.01 per star.
		DayliSliderImage.fillAmount = GlobalData.CountDayliStars * .01f;

		// Slot i is found as child i of the template's parent. The mission id in that slot selects
		// the target and which MissionValue entry to read.
		for (int i = 0; i < GlobalData.SelectedActiveMission.Count; i++) {
			switch (GlobalData.SelectedActiveMission [i]) {
			case 0:
				// Progress below target fills 0.2 per unit. For example, 3 kills give a 0.6 fill
				// and the label "3/5".
				if (GlobalData.MissionValue [0] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					// Any slot whose target is met shows a full bar, whether or not it has been
					// claimed.
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [0];
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [0] + "/5";
				}

				break;
			case 1:
				if (GlobalData.MissionValue [1] >= 15) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					// 0.06666667 is 1/15, so 9 kills fill 0.6 and show "9/15".
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .06666667f * GlobalData.MissionValue [1];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [1] + "/15";
				}
				break;
			case 2:
				if (GlobalData.MissionValue [2] >= 45) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					// 0.022222223 is 1/45, so 9 kills fill 0.2.
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .022222223f * GlobalData.MissionValue [2];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [2] + "/45";
				}
				break;
			case 3:
				if (GlobalData.MissionValue [3] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [3];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [3] + "/5";
				}
				break;
			case 4:
				// For one-time targets, the fill is the value itself, so 0 shows empty with "0/1".
				if (GlobalData.MissionValue [4] >= 1) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = GlobalData.MissionValue [4];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [4] + "/1";
				}
				break;
			case 5:
				if (GlobalData.MissionValue [5] >= 100) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					// 0.01 per point, so 40 BP fills 0.4 and shows "40/100".
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .01f * GlobalData.MissionValue [5];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [5] + "/100";
				}
				break;
			case 6:
				if (GlobalData.MissionValue [6] >= 1) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = GlobalData.MissionValue [6];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [6] + "/1";
				}
				break;
			case 7:
				if (GlobalData.MissionValue [7] >= 1) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = GlobalData.MissionValue [7];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [7] + "/1";
				}
				break;
			case 8:
				if (GlobalData.MissionValue [8] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [8];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [8] + "/5";
				}
				break;
			case 9:
				if (GlobalData.MissionValue [9] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [9];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [9] + "/5";
				}
				break;
			case 10:
				if (GlobalData.MissionValue [10] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [10];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [10] + "/5";
				}
				break;
			case 11:
				if (GlobalData.MissionValue [11] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [11];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [11] + "/5";
				}
				break;
			case 12:
				if (GlobalData.MissionValue [12] >= 3) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					// 0.33333334 is 1/3, so 2 kills fill about 0.67 and show "2/3".
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .33333334f * GlobalData.MissionValue [12];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [12] + "/3";
				}
				break;
			case 13:
				if (GlobalData.MissionValue [13] >= 5) {
					if (GlobalData.isCompliteMission [i] == 0) {
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = "get";
						CaseMission.transform.parent.GetChild (i).GetChild (5).GetComponent <Button> ().interactable = true;
					}
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = 1;
				} else {
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (0).GetComponent <Image> ().fillAmount = .2f * GlobalData.MissionValue [13];
					CaseMission.transform.parent.GetChild (i).GetChild (5).GetChild (1).GetComponent <Text> ().text = GlobalData.MissionValue [13] + "/5";
				}
				break;
			}
		}
	}

	/// <summary>
	/// Claim handler for a row's button; CheckComplitedMission enables that button once the target
	/// is met. It pays the slot's coin, experience and star rewards, launches any chests whose
	/// thresholds are newly crossed, and marks the slot claimed.
	/// </summary>
	public void GetGift(GameObject obj) {
		// The row name holds the slot index set when the row was cloned; it is not the mission id.
		int numberCase = int.Parse (obj.name);
		GlobalData.Coin += coinMission [GlobalData.SelectedActiveMission [numberCase]];
		PlayerPrefs.SetInt ("Coin", GlobalData.Coin);

		GlobalData.ExpPlayer += expMission [GlobalData.SelectedActiveMission [numberCase]];
		PlayerPrefs.SetFloat ("ExpPlayer", GlobalData.ExpPlayer);

		//Active chest
		GlobalData.CountDayliStars += starMission [GlobalData.SelectedActiveMission [numberCase]];
		// Each chest is granted once per cycle, because its isOpenedChest flag stays 1 until Start
		// resets it for a new day or week.
		if (GlobalData.CountDayliStars >= 30) {
			if (GlobalData.isOpenedChest [0] != 1) {
				GetChest (0, IconChest [0].transform.position);
				GlobalData.isOpenedChest [0] = 1;
				PlayerPrefs.SetInt ("isOpenedChest" + 0, GlobalData.isOpenedChest [0]);
			}
		}
		if (GlobalData.CountDayliStars >= 60) {
			if (GlobalData.isOpenedChest [1] != 1) {
				GetChest (1, IconChest [1].transform.position);
				GlobalData.isOpenedChest [1] = 1;
				PlayerPrefs.SetInt ("isOpenedChest" + 1, GlobalData.isOpenedChest [1]);
			}
		}
		if (GlobalData.CountDayliStars >= 100) {
			if (GlobalData.isOpenedChest [2] != 1) {
				GetChest (2, IconChest [2].transform.position);
				GlobalData.isOpenedChest [2] = 1;
				PlayerPrefs.SetInt ("isOpenedChest" + 2, GlobalData.isOpenedChest [2]);
			}
		}
		// Weekly stars accumulate alongside daily stars. At 20 per claim, 700 takes 35 claims and
		// 1400 takes 70.
		GlobalData.CountWeekStars += starMission [GlobalData.SelectedActiveMission [numberCase]];
		if (GlobalData.CountWeekStars >= 700) {
			if (GlobalData.isOpenedChest [3] != 1) {
				GetChest (3, IconChest [3].transform.position);
				GlobalData.isOpenedChest [3] = 1;
				PlayerPrefs.SetInt ("isOpenedChest" + 3, GlobalData.isOpenedChest [3]);
			}
		}
		if (GlobalData.CountWeekStars >= 1400) {
			if (GlobalData.isOpenedChest [4] != 1) {
				GetChest (4, IconChest [4].transform.position);
				GlobalData.isOpenedChest [4] = 1;
				PlayerPrefs.SetInt ("isOpenedChest" + 4, GlobalData.isOpenedChest [4]);
			}
		}

		// Both totals are saved here once, after all threshold checks.
		PlayerPrefs.SetInt ("CountDayliStars", GlobalData.CountDayliStars);
		PlayerPrefs.SetInt ("CountWeekStars", GlobalData.CountWeekStars);
		DayliStarText.text = GlobalData.CountDayliStars.ToString ();
		WeekStarText.text = GlobalData.CountWeekStars.ToString ();
		DayliSliderImage.fillAmount = GlobalData.CountDayliStars * .01f;

		// Marks the slot as claimed by slot index, which BuildOldMission and CheckComplitedMission
		// read on later launches.
		GlobalData.isCompliteMission [numberCase] = 1;
		PlayerPrefs.SetInt ("isCompliteMission" + numberCase, GlobalData.isCompliteMission [numberCase]);

		// Shows the claimed overlay and label immediately, matching what BuildOldMission shows for
		// claimed slots.
		obj.transform.GetChild (6).gameObject.SetActive (true);
		obj.transform.GetChild (5).GetChild (1).GetComponent <Text> ().text = "Complite";

		// Re-evaluates the chest warning after the claim.
		CheckNewReward ();
	}
}
