/*
 * Each time the settings panel is shown, fills it with the saved nickname and with the sprite from
 * Main's flag list whose name matches GlobalData.nameFlag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting_Main_Manager : MonoBehaviour
{
    public Text NickName;
    public Image FlagImage;

    private Main mainManager;

    void OnEnable()
    {
        if (mainManager == null)
        {
            mainManager = FindObjectOfType<Main>();
        }

        NickName.text = GlobalData.Nickname;
        FlagImage.sprite = mainManager.AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
    }
}
