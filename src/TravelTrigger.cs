/*
 * Handles 2D trigger zones that move the player between areas through GameManager. The
 * BoxCollider2D's x offset selects the behaviour: -1 or +1 travels automatically once the player
 * is at or past this object's x position on that side. An offset of 0 shows the travel button
 * while the player stands inside. Objects tagged "Travel house trigger" show the house button and
 * set GameManager.targetHouse. Trigger callbacks set the flags, and Update copies them onto the
 * buttons each frame.
 */
using UnityEngine;

public class TravelTrigger : MonoBehaviour
{
    private GameObject player;
    private BoxCollider2D _collider;
    GameManager gManager;
    bool isButtonActive;
    bool isButtonHouseActive;
    bool isTriggerHouse;
    bool isTrigger;

    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        _collider = GetComponent<BoxCollider2D>();
        gManager = FindObjectOfType<GameManager>();
    }

    void OnEnable()
    {
        if (!isTriggerHouse)
        {
            if (gManager.TravelButtonHouse.activeSelf) gManager.TravelButtonHouse.SetActive(false);
        }
    }

    void Update()
    {
        Manage();
    }

    void Manage()
    {
        // Exact float comparisons, so the offset must be set to exactly -1, 0 or 1. Travel is
        // called on every frame the condition holds, with this object's name as its argument.
        if (_collider.offset.x == -1)
        {
            if (player.transform.position.x <= transform.position.x)
            {
                Travel(name);
            }
        }

        if (_collider.offset.x == +1)
        {
            if (player.transform.position.x >= transform.position.x)
            {
                Travel(name);
            }
        }

        if (_collider.offset.x == 0 && isTrigger)
        {
            gManager.TravelButton.SetActive(isButtonActive);
        }

        if (isTriggerHouse)
        {
            gManager.TravelButtonHouse.SetActive(isButtonHouseActive);
        }
    }

    void Travel(string nameCase) {
        gManager.Travel(nameCase);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (col.CompareTag("Player")){
            
            if (!CompareTag("Travel house trigger"))
            {
                if (_collider.offset.x == 0)
                {
                    isTrigger = true;
                    isButtonActive = true;
                    // Records this trigger's name in GameManager.NameLevelTrigger while the player
                    // is inside it.
                    gManager.NameLevelTrigger = name;
                }
            }
            else
            {
                isTriggerHouse = true;
                isButtonHouseActive = true;
                // The object's name must parse as an index into AllHouses; for example, "2"
                // selects AllHouses[2]. Any other name makes int.Parse throw.
                gManager.targetHouse = gManager.AllHouses[int.Parse(name)];
            }
        }

    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
        {

            if (!CompareTag("Travel house trigger"))
            {
                if (_collider.offset.x == 0)
                {
                    isTrigger = false;
                    isButtonActive = false;
                    // Hidden here directly because Update stops touching the button once isTrigger
                    // is false.
                    gManager.TravelButton.SetActive(false);
                }
            }
            else
            {
                isTriggerHouse = false;
                isButtonHouseActive = false;
                gManager.targetHouse = null;
                gManager.TravelButtonHouse.SetActive(false);
            }
        }
    }
}
