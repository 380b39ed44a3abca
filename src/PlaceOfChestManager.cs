/*
 * Runs a chest-opening screen. OpenChest swaps in the opened sprite, plays the Close animation and
 * then shows the card panel. Each OpenCard call reveals one card: it rolls a coin or diamond
 * reward within ranges set by numberChest, adds it to GlobalData and saves it to PlayerPrefs. The
 * back button appears once three counted cards are open. BackButton resets the cards and the
 * opened flags, then disables the panel for its next use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class PlaceOfChestManager : MonoBehaviour
{
    public Image ChestImage;
    public GameObject ChestPanel,CardPanel;
    public Sprite[] ChestSprite,OpenedChestSprite;
    public GameObject[] Cards;
    public GameObject BackButtonObj;
    public Sprite[] BigSpriteReward, SmallSpriteReward;
    /// <summary>
    /// Chest tier, 0 to 4; it picks the closed and opened sprites and the reward ranges in
    /// OpenCard.
    /// </summary>
    public int numberChest;

    Animator anim;
    /// <summary>
    /// Counts opened cards other than card 3; when it reaches 3, the back button is shown.
    /// </summary>
    int numberOpenedCard;
    /// <summary>
    /// One flag per card, 0 for closed and 1 for opened; a card pays out only while its flag is 0.
    /// </summary>
    public int[] OpenedCard = new int[4];

    private void Start()
    {
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Set on every enable, because BackButtonCorountine disables this object and the tier may
        // have changed since.
        ChestImage.sprite = ChestSprite[numberChest];
    }

    public void OpenChest()
    {
        StartCoroutine(OpenChestCorountine());
    }

    /// <summary>
    /// Shows the opened chest, waits 1 second, plays Close, waits 0.75 seconds, then shows the
    /// cards; WaitForSeconds runs on scaled time.
    /// </summary>
    IEnumerator OpenChestCorountine()
    {
        ChestImage.sprite = OpenedChestSprite[numberChest];
        yield return new WaitForSeconds(1f);
        anim.Play("Close");
        yield return new WaitForSeconds(0.75f);
        CardPanel.SetActive(true);
    }

    public void BackButton()
    {
        StartCoroutine(BackButtonCorountine());
    }

    /// <summary>
    /// Hides the panel and the cards while Back plays. After 1 second it re-enables the cards and
    /// clears the opened flags and the count, so the next chest starts with all four cards closed.
    /// The object disables itself last, ending this coroutine.
    /// </summary>
    IEnumerator BackButtonCorountine()
    {
        CardPanel.SetActive(false);
        anim.Play("Back");

        foreach(GameObject card in Cards)
        {
            card.SetActive(false);
        }

        yield return new WaitForSeconds(1);

        foreach (GameObject card in Cards)
        {
            card.SetActive(true);
        }
        for(int i = 0; i < OpenedCard.Length; i++)
        {
            OpenedCard[i] = 0;
        }
        numberOpenedCard = 0;
        BackButtonObj.SetActive(false);
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// Integer Random.Range excludes its upper bound, so percentCoin is 0 to 99, and a value below
    /// 80 gives coins, an 80 percent chance; otherwise it gives diamonds. The reward is added to
    /// GlobalData and saved to PlayerPrefs at once. number must be 0 to 3 to index OpenedCard.
    /// </summary>
    public void OpenCard(int number)
    {
        int percentCoin = Random.Range(0, 100);

        // An opened card ignores further clicks, so it pays only once per chest.
        if (OpenedCard[number] == 0)
        {
            switch (numberChest)
            {
                // Tier 0: coins 5 to 24 or diamonds 1 to 2.
                case 0:
                    if (percentCoin < 80)
                    {
                        int valueCoin = Random.Range(5, 25);
                        // Card layout: child 0 holds the big reward image at child 0, and at child
                        // 1 the amount Text followed by the small icon.
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueCoin.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        // Example: with 10 coins stored and a roll of 12, GlobalData.Coin becomes
                        // 22 and "Coin" is saved as 22.
                        GlobalData.Coin += valueCoin;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        // Diamond branch: upper bound 3 is excluded, so this gives 1 or 2.
                        int valueDiamond = Random.Range(1, 3);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueDiamond.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += valueDiamond;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;       
                // Tier 1: coins 15 to 44 or diamonds 1 to 4.
                case 1:
                    if (percentCoin < 80)
                    {
                        int valueCoin = Random.Range(15, 45);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueCoin.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += valueCoin;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int valueDiamond = Random.Range(1,5);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueDiamond.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += valueDiamond;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;  
                // Tier 2: coins 25 to 79 or diamonds 3 to 7.
                case 2:
                    if (percentCoin < 80)
                    {
                        int valueCoin = Random.Range(25, 80);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueCoin.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += valueCoin;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int valueDiamond = Random.Range(3, 8);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueDiamond.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += valueDiamond;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;       
                // Tier 3: coins 50 to 99 or diamonds 5 to 9.
                case 3:
                    if (percentCoin < 80)
                    {
                        int valueCoin = Random.Range(50, 100);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueCoin.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += valueCoin;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int valueDiamond = Random.Range(5, 10);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueDiamond.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += valueDiamond;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;     
                // Tier 4: coins 80 to 149 or diamonds 8 to 14.
                case 4:
                    if (percentCoin < 80)
                    {
                        int valueCoin = Random.Range(80, 150);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[0];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueCoin.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[0];
                        GlobalData.Coin += valueCoin;
                        PlayerPrefs.SetInt("Coin", GlobalData.Coin);
                    }
                    else
                    {
                        int valueDiamond = Random.Range(8, 15);
                        Cards[number].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = BigSpriteReward[1];
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = valueDiamond.ToString();
                        Cards[number].transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Image>().sprite = SmallSpriteReward[1];
                        GlobalData.Diamond += valueDiamond;
                        PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                    }
                    break;            
                // Any other tier grants nothing, yet the card still plays Open and is marked
                // opened below.
                default:
                    break;
            }
            Cards[number].GetComponent<Animator>().Play("Open");
            // Marked after the reward, so a second click on this card skips the whole block.
            OpenedCard[number] = 1;

            // Card 3 is not counted; opening it calls ShowVideo on the MainADSManage found in the
            // scene, passing the card.
            if(number != 3)
            {
                numberOpenedCard++;
            }
            else
            {
                FindObjectOfType<MainADSManage>().ShowVideo(Cards[number]);
            }

            // Because card 3 never increments the count, this is true only after cards 0, 1 and 2
            // are all open, whatever the state of card 3.
            if(numberOpenedCard == 3)
            {
                BackButtonObj.SetActive(true);
            }

        }
    }
}
