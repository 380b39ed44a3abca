/*
 * Runs the shop screen: tab switching, the skin list, buying skins with coins or gems, and
 * converting gems to coins. Balances and skin ownership live in GlobalData and are written to
 * PlayerPrefs right after each change. Each SkinsCases entry is read by child index: child 1 is
 * the equipped marker; under child 0, child 3 and child 2's child 0 are hidden and child 2's child
 * 1, the status text, is shown once a skin is owned. A locked skin opens ConfimSkin through
 * SelectedSkin. BuySkinCoin or BuySkinGems then unlock and equip it through ChoosingAPurchasedSkin
 * and close the preview.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class Shop_Manager : MonoBehaviour
{
    /// <summary>
    /// SelectWindow indexes ShopWindow and ButtonSelectedImage together, so index i must be the
    /// same tab in both arrays.
    /// </summary>
    public GameObject[] ShopWindow;
    public Image[] ButtonSelectedImage;
    [Space(10)]

    public GameObject ConfimSkin;

    /// <summary>
    /// An index here equals the skin number used in GlobalData.isOpenedSkins,
    /// GlobalData.SelectedSkin and the PlayerPrefs key "isOpenedSkins" + number.
    /// </summary>
    public GameObject[] SkinsCases;

    [Header("UI Manager")]
    public Text Coin;
    public Text Gems;

    void Start()
    {
        InitSkinStart();
    }

    /// <summary>
    /// Rewritten every frame, so balance changes made anywhere show without an explicit refresh.
    /// </summary>
    void Update()
    {
        Coin.text = GlobalData.Coin.ToString();
        Gems.text = GlobalData.Diamond.ToString();
    }


    void InitSkinStart()
    {
        // -1 means no skin is equipped.
        if (GlobalData.SelectedSkin != -1)
        {
            SkinsCases[GlobalData.SelectedSkin].transform.GetChild(1).gameObject.SetActive(true);
            SkinsCases[GlobalData.SelectedSkin].transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = "equipid";
        }

        // The loop runs over isOpenedSkins.Length, so SkinsCases needs at least that many entries.
        for (int i = 0; i < GlobalData.isOpenedSkins.Length; i++)
        {
            if (GlobalData.isOpenedSkins[i] == 1) {
                SkinsCases[i].transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
                SkinsCases[i].transform.GetChild(0).GetChild(2).GetChild(0).gameObject.SetActive(false);
                SkinsCases[i].transform.GetChild(0).GetChild(2).GetChild(1).gameObject.SetActive(true);
                if (i != GlobalData.SelectedSkin)
                {
                    SkinsCases[i].transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = "purchased";
                }
            }
        }

    }

    public void SelectWindow(int number)
    {
        foreach (GameObject _window in ShopWindow)
            _window.SetActive(false);

        foreach (Image _button in ButtonSelectedImage)
            _button.color = new Color(0, 0, 0, 0);

        ShopWindow[number].SetActive(true);
        ButtonSelectedImage[number].color = Color.white;



        // Tabs 0, 1 and 2 log the skins, coin and gems events; any other index still switches tabs
        // but logs nothing.
        switch (number)
        {
            case 0:
                {
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "shop_select_skins_button" + GlobalData.RoundNumber);
                } break;
            case 1:
                {
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "shop_select_coin_button" + GlobalData.RoundNumber);
                } break;
            case 2:
                {
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "shop_select_gems_button" + GlobalData.RoundNumber);
                } break;
        }
    }

    /// <summary>
    /// Remembers which ConfimSkin child is open so that ClosePriew can hide it; -1 when none is
    /// open.
    /// </summary>
    private int numberSelectedSkin = -1;

    public void SelectedSkin(int number) {
        // 0 means the skin is locked, so the purchase preview opens instead of equipping.
        if (GlobalData.isOpenedSkins[number] == 0)
        {
            ConfimSkin.SetActive(true);
            ConfimSkin.transform.GetChild(number).gameObject.SetActive(true);
            numberSelectedSkin = number;
        }
        else
        {
            ChoosingAPurchasedSkin(number);
        }
    }

    void ChoosingAPurchasedSkin(int number) {
        // Picking a skin other than the equipped one moves the marker and the "equipid" text to it
        // and sets the previous skin back to "purchased". Picking the equipped skin again unequips
        // it: every marker is hidden, every label reads "purchased" and SelectedSkin becomes -1.
        if (GlobalData.SelectedSkin != number)
        {
            foreach (GameObject _skin in SkinsCases)
            {
                // Every marker is cleared first, so only the new skin's marker ends up visible.
                _skin.transform.GetChild(1).gameObject.SetActive(false);
            }
            SkinsCases[number].transform.GetChild(1).gameObject.SetActive(true);
            SkinsCases[number].transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
            SkinsCases[number].transform.GetChild(0).GetChild(2).GetChild(0).gameObject.SetActive(false);
            SkinsCases[number].transform.GetChild(0).GetChild(2).GetChild(1).gameObject.SetActive(true);
            SkinsCases[number].transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = "equipid";
            if (GlobalData.SelectedSkin != -1)
            {
                SkinsCases[GlobalData.SelectedSkin].transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = "purchased";
            }
            GlobalData.SelectedSkin = number;
            PlayerPrefs.SetInt("SelectedSkin", GlobalData.SelectedSkin);
        }
        else
        {
            foreach (GameObject _skin in SkinsCases)
            {
                _skin.transform.GetChild(1).gameObject.SetActive(false);
            }
            foreach (GameObject _skin in SkinsCases)
            {
                _skin.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = "purchased";
            }
            GlobalData.SelectedSkin = -1;
            PlayerPrefs.SetInt("SelectedSkin", GlobalData.SelectedSkin);
        }
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "select_skin_" + number + GlobalData.RoundNumber);
    }

    public void BuySkinCoin(int number) {
        // Coin prices exist only for skins 0 to 4, so number must be in that range here.
        int[] _cost = { 800, 1600, 3000, 3800, 4200 };
        if (GlobalData.Coin >= _cost[number])
        {
            // Runs only after the balance check passes, so an unaffordable skin is neither
            // equipped nor charged.
            ChoosingAPurchasedSkin(number);

            GlobalData.Coin -= _cost[number];
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);

            GlobalData.isOpenedSkins[number] = 1;
            PlayerPrefs.SetInt("isOpenedSkins" + number, GlobalData.isOpenedSkins[number]);

            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "buy_skin_" + number + "_in_coin" + GlobalData.RoundNumber);
            ClosePriew();
        }
    }

    public void BuySkinGems(int number) {
        int[] _cost = { 5, 6, 7, 8, 9, 35, 35, 35, 35, 35 };
        if (GlobalData.Diamond >= _cost[number])
        {
            ChoosingAPurchasedSkin(number);

            GlobalData.Diamond -= _cost[number];
            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);

            GlobalData.isOpenedSkins[number] = 1;
            PlayerPrefs.SetInt("isOpenedSkins" + number, GlobalData.isOpenedSkins[number]);

            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "buy_skin_" + number + "_in_gems" + GlobalData.RoundNumber);
            ClosePriew();
        }
    }

    public void ClosePriew() {
        ConfimSkin.transform.GetChild(numberSelectedSkin).gameObject.SetActive(false);
        ConfimSkin.SetActive(false);
        numberSelectedSkin = -1;
    }

    public void BuyCoinInGems(int number) {
        // Each gem buys 100 coins; for example, option 2 costs 25 gems and adds 2500 coins.
        int[] _cost = { 5, 15, 25, 50 };
        if (GlobalData.Diamond >= _cost[number])
        {
            GlobalData.Coin += _cost[number] * 100;
            PlayerPrefs.SetInt("Coin", GlobalData.Coin);
            GlobalData.Diamond -= _cost[number];
            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "buy_coin_" + number + "_in_gems" + GlobalData.RoundNumber);
        }
    }
}
