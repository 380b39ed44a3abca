/*
 * Waits each frame for any network reachability, then hides the logo window and itself, clears
 * isFirstGame, and opens the main window when isFirstStart is 1.
 */
using UnityEngine;

public class CheckInternetWindow : MonoBehaviour
{
    void Update()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Main main = FindObjectOfType<Main>();
            main.StartLogoWindow.SetActive(false);
            gameObject.SetActive(false);
            GlobalData.isFirstGame = false;

            if (GlobalData.isFirstStart == 1)
            {
                main.StartMainWindow.SetActive(true);
            }
            else
            {
                // The coroutine runs on Main rather than here because this object was just
                // deactivated, and Unity cannot start a coroutine on an inactive object.
                main.StartCoroutine(main.StartDaysCorountine());
            }
        }
    }
}
