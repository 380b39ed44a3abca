/*
 * Shows the chest inventory: each chest type with a positive count gets a visible slot, and the
 * scroll content height follows the visible slots. Picking a slot spends a chest and flies it to
 * the screen centre before the opened-chest panel appears. Counts live in GlobalData and are
 * refreshed on enable and after each pick; the coin and gem labels refresh every frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class Case_Manager : MonoBehaviour
{
    public GameObject[] AllChest;
    public GameObject ChestObj;
    public GameObject OpenedChestPanel;
    public Text[] CountsChestText;
    public PlaceOfChestManager PlaceManager;
    public RectTransform _content;
    public GameObject TextNoChest;
    public Text Coin;
    public Text Gems;
    void OnEnable()
    {
        CountManager();
    }
  
    void Update()
    {
        if (ChestObj.activeSelf)
        {
            ChestObj.transform.position = Vector2.MoveTowards(ChestObj.transform.position, Vector2.zero, Time.deltaTime * 10);
            ChestObj.transform.localScale = Vector2.Lerp(ChestObj.transform.localScale, Vector2.one, Time.deltaTime * 2.5f);
            // MoveTowards lands exactly on its target, so the exact zero test ends the flight.
            if(Vector2.Distance(ChestObj.transform.position, Vector2.zero)== 0)
            {
                OpenedChestPanel.SetActive(true);
                ChestObj.SetActive(false);
            }
        }
        Coin.text = GlobalData.Coin.ToString();
        Gems.text = GlobalData.Diamond.ToString();
          
    }
    private void InitCountChest()
    {
        // Stays true only when every count is zero, which includes an empty array.
        bool isCounted = true;
        for(int i = 0; i < GlobalData.ChestCount.Length; i++)
        {
            if (GlobalData.ChestCount[i] > 0)
            {
                isCounted = false;
            }
        }
        TextNoChest.SetActive(isCounted);
    }
    private void CountManager()
    {
        // AllChest and CountsChestText are indexed by chest type, so both need at least as many
        // entries as GlobalData.ChestCount.
        for(int i = 0; i < GlobalData.ChestCount.Length; i++)
        {
            if(GlobalData.ChestCount[i] > 0)
            {
                if (!AllChest[i].transform.parent.gameObject.activeSelf)
                {
                    AllChest[i].transform.parent.gameObject.SetActive(true);
                }
                CountsChestText[i].text = GlobalData.ChestCount[i].ToString();
                print(1);
            }
            else
            {
                if (AllChest[i].transform.parent.gameObject.activeSelf)
                {
                    AllChest[i].transform.parent.gameObject.SetActive(false);
                }
            }
           
        }
        
        // Runs after the slots are toggled so the height counts the new set of visible slots.
        ContentScaleManager();
        InitCountChest();
    }
    private void ContentScaleManager()
    {
        int count = 0;
        for(int i = 0; i < _content.childCount; i++)
        {
            if (_content.GetChild(i).gameObject.activeSelf)
            {
                count++;
            }
        }
        // Allows 130 units per visible slot; three visible slots give 390.
        _content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 130 * count);
    }
    public void SelectedChest(int number)
    {
        if(GlobalData.ChestCount[number] > 0)
        {
            PlaceManager.numberChest = number;
            ChestObj.GetComponent<Image>().sprite = PlaceManager.ChestSprite[number];
            ChestObj.transform.localScale = new Vector2(0.5f, 0.5f);
            // The start point is read before CountManager runs, because CountManager hides the
            // slot once its count reaches zero.
            ChestObj.transform.position = AllChest[number].transform.position;
            ChestObj.SetActive(true);
            GlobalData.ChestCount[number]--;
            CountManager();
            // Saved under the chest-type key so the decrement persists.
            PlayerPrefs.SetInt("ChestCount" + number, GlobalData.ChestCount[number]);
            //open chest mission
            FindObjectOfType<MissionManager>().CheckNewReward();
           
        }
        
    }
}
