/*
 * Runs the local player each frame: FixedUpdate probes for nearby weapons, ground and pickups, and
 * Update reads input, moves the body, drives the animator and refreshes the HUD. Picked-up weapons
 * are not kept as scene objects. NewEquipWeapon enables the matching child in WeaponsCase, copies
 * the ammo across and destroys the dropped object. WeaponsEqipid holds two slots, and
 * targetWeaponNumber and CurrentWeapon always point at the selected one. Damage lowers Armor first
 * and then Health, and Death turns the body into a ragdoll, ends the game through GameManager and
 * disables this component.
 */
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Armor soaks up whole hits while it is above zero; InputPlayer clamps negative values back to
    /// zero.
    /// </summary>
    public float Health, Armor, MaxMoveSpeed;

    [Header("Weapons")]
    public GameObject[] Weapons, WeaponsEqipid, Armors;
    /// <summary>
    /// WeaponsCase holds the inactive weapon objects that pickups switch on, found by object name;
    /// PrefabWeapons holds the prefabs used when a weapon is thrown back into the world.
    /// </summary>
    public List<GameObject> WeaponsCase, PrefabWeapons;
    public Transform[] Bags;
    public GameObject Bullet, BulletShotgun, Body, PhisicsBody, CurrentWeapon, DragButton;
    /// <summary>
    /// Weapon type of CurrentWeapon, and the animator's "weapon type"; 0 means no gun fires, so
    /// Shoot swings instead and reloading is skipped.
    /// </summary>
    public int numberTypeWeapon;
    /// <summary>
    /// Maps each loadout slot to the HUD case currently showing it; NewEquipWeapon rebuilds it and
    /// UICasesManager reads it.
    /// </summary>
    GameObject[] UICasesWeapon = new GameObject[2];
    public Text PlayerName;
    public Image FlagImage;
    public GameObject ParticleBlood;
    public GameObject ParticleExtraBlood;
    public Animator DamagePanel;

    [Header("Layer mask")]
    public Transform TriggerWeapon;
    public LayerMask WatsIsWeapon;
    public Transform TriggerGround;
    public LayerMask WatsIsGround;
    public LayerMask WatsIsAmmo;

    [Header("Handle effect")]
    public Collider2D HitCollider;
    public Collider2D HitWeaponCollider;

    [Header("Bag indicator")]
    public Sprite[] BagSprites;
    public Image BagImage;
    /// <summary>
    /// Divisor that turns the raw load score into a 0 to 100 bag percentage.
    /// </summary>
    float InventoryLenghMax = 200;

    [Header("Armor indicator")]
    public Text ArmorText;

    [Header("UI")]
    public GameObject UIEqipAmmoObj;
    public GameObject[] WeaponsCasesUI;
    public Text HealthText;
    public Transform CanvasTransform;
    public GameObject ButtonHealth;
    public Text KitCountText;
    public GameObject PanelHealth;
    public Text PanelHealthText;
    public Image FlagMainUI;
    public Text TextMainUI;
    public Sprite[] ammoSprite;
    public GameObject ReloadPanel;
    public GameObject[] ButtonsChangeWeapon;

    [Header("Skin manager")]
    public GameObject[] HeadSkin;
    public GameObject[] BodySkin;
    public GameObject[] RightHandSkin, RightHandmSkin, LeftHandSkin, LeftHandmSkin, RightLegSkin, RightLegmSkin, LeftLegSkin, LeftLegmSkin;
    public GameObject EyesObj;

    // Internal variables
    [HideInInspector] public Vector2 InputMobileVectorMove;
    [HideInInspector] public Vector2 InputMobileVectorAttack;
    [HideInInspector] public bool isMobileInput;
    [HideInInspector] public bool isAttackMobile;

    // Internal references
    Rigidbody2D rBody;
    GameManager gManager;
    Animator anim;
    Camera mainCam;
    CapsuleCollider2D MainCollider;
    GameObject targetWeapon, targetAmmo;
    bool isWeapon,
        isGround,
        isWalkBack,
        isShooting,
        isSit,
        isHealth,
        isDead;
    /// <summary>
    /// Seconds left before the animator's "Wait" flag clears; shooting and punching reset it and
    /// InputPlayer counts it down.
    /// </summary>
    public float waitAnimShoot;
    /// <summary>
    /// Melee cooldown in seconds; Shoot only decrements it while grounded.
    /// </summary>
    float timeHit;
    /// <summary>
    /// Absolute horizontal speed, used for the sit check, animation speed and the weapon's Velocity
    /// flag.
    /// </summary>
    float speedX;
    float timerHealth;
    int KitCount;
    /// <summary>
    /// Bag fullness as a rounded percentage, set by InventoryManager; ammo pickups are refused when
    /// it equals 100.
    /// </summary>
    int InventoryLengh;
    /// <summary>
    /// Index of the selected loadout slot, 0 or 1.
    /// </summary>
    int targetWeaponNumber;

    void Start()
    {
        rBody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        mainCam = Camera.main;

        // GameManager supplies flags, the weapon registry, player count and game over, so it must
        // exist in the scene.
        gManager = FindObjectOfType<GameManager>();

        MainCollider = GetComponent<CapsuleCollider2D>();
        PlayerName.text = GlobalData.Nickname;
        // Flag is looked up by sprite name; if no name matches, Find returns null and the flag
        // shows no sprite.
        FlagImage.sprite = gManager.AllFlags.Find(x => x.name == GlobalData.nameFlag);
        FlagMainUI.sprite = FlagImage.sprite;
        TextMainUI.text = PlayerName.text;
        // Slot 0 starts pointing at the empty-hands case until a weapon is equipped.
        UICasesWeapon[0] = WeaponsCasesUI[0];

        SkinManager();
    }

    void FixedUpdate()
    {
        // Ground and pickup probes run on the physics step so they line up with rigidbody
        // positions.
        DetectWeaponManager();
        DetectGround();
        DetectWeapon();
    }
    void Update()
    {
        InputPlayer();
        MuzzleFlashManager();
        InventoryManager();
        HealthManager();
        UICasesManager();
        ButtonsChangeManager();

        // Runs last so it sees this frame's targetWeapon.
        AutomaticlyEqipidWeapon();
    }

    /// <summary>
    /// Picks up a weapon in reach automatically, but only while both loadout slots are empty; after
    /// that, pickups need EquipObjButton.
    /// </summary>
    void AutomaticlyEqipidWeapon()
    {
        bool isNoWear = true;
        for(int i = 0; i < WeaponsEqipid.Length; i++)
            if (WeaponsEqipid[i] != null)
                isNoWear = false;
            
        if(isNoWear && targetWeapon != null)
        {
            NewEquipWeapon(targetWeapon);
        }
    }
    /// <summary>
    /// SelectedSkin of -1 keeps the default look. Any other value is used as one index into every
    /// body-part array, so all of them must be at least that long.
    /// </summary>
    void SkinManager()
    {
        if (GlobalData.SelectedSkin != -1)
        {
            HeadSkin[GlobalData.SelectedSkin].SetActive(true);
            BodySkin[GlobalData.SelectedSkin].SetActive(true);
            RightHandSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftHandSkin[GlobalData.SelectedSkin].SetActive(true);
            RightLegSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftLegSkin[GlobalData.SelectedSkin].SetActive(true);
            RightHandmSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftHandmSkin[GlobalData.SelectedSkin].SetActive(true);
            RightLegmSkin[GlobalData.SelectedSkin].SetActive(true);
            LeftLegmSkin[GlobalData.SelectedSkin].SetActive(true);
            EyesObj.SetActive(false);
        }
    }
    /// <summary>
    /// For each slot holding a gun, writes "AmmoCaseCount/AmmoCount" into the second child of its
    /// HUD case. The selected slot is tinted white and the other gray.
    /// </summary>
    void UICasesManager()
    {
        for (int i = 0; i < UICasesWeapon.Length; i++)
        {
            if (WeaponsEqipid[i] != null)
                if (WeaponsEqipid[i].GetComponent<WeaponManager>().WeaponType != 0)
                    UICasesWeapon[i].transform.GetChild(1).GetComponent<Text>().text = WeaponsEqipid[i].GetComponent<WeaponManager>().AmmoCaseCount + "/" + WeaponsEqipid[i].GetComponent<WeaponManager>().AmmoCount;

            if (i == targetWeaponNumber)
            {
                if (UICasesWeapon[i] != null)
                    UICasesWeapon[i].GetComponent<Image>().color = Color.white;
            }
            else
            {
                if (UICasesWeapon[i] != null)
                    UICasesWeapon[i].GetComponent<Image>().color = Color.gray;
            }
        }
    }
    void ButtonsChangeManager()
    {
        // The second change-weapon button appears only once slot 0 holds something.
        ButtonsChangeWeapon[1].SetActive(WeaponsEqipid[0] != null);
    }
    /// <summary>
    /// Floating pickup popup placed at the player's world position under FlagMainUI's grandparent,
    /// removed after 5 seconds.
    /// </summary>
    void SpawnUIAmmo(Sprite _sprite, string _text)
    {
        Transform parent = FlagMainUI.transform.parent.parent;
        GameObject obj = Instantiate(UIEqipAmmoObj, parent);

        obj.transform.position = transform.position;
        obj.transform.GetChild(0).GetComponent<Image>().sprite = _sprite;
        obj.transform.GetChild(1).GetComponent<Text>().text = _text;
        Destroy(obj, 5);
    }
    /// <summary>
    /// Keeps targetWeapon on whatever weapon collider lies within 0.5 units of TriggerWeapon, or
    /// clears it. The extra probes only swap the target when a different object is found.
    /// </summary>
    void DetectWeaponManager()
    {
        isWeapon = Physics2D.OverlapCircle(TriggerWeapon.position, .5f, WatsIsWeapon);
        if (isWeapon)
        {
            if (targetWeapon == null || targetWeapon != Physics2D.OverlapCircle(TriggerWeapon.position, .5f, WatsIsWeapon).gameObject)
            {
                targetWeapon = Physics2D.OverlapCircle(TriggerWeapon.position, .5f, WatsIsWeapon).gameObject;
            }

        }
        else
        {
            if (targetWeapon != null)
                targetWeapon = null;
        }

    }
    /// <summary>
    /// A tight 0.05 radius, so only contact just under the feet counts as grounded.
    /// </summary>
    void DetectGround()
    {
        isGround = Physics2D.OverlapCircle(TriggerGround.position, .05f, WatsIsGround);
    }
    /// <summary>
    /// Ammo, armor and kits within 0.2 units of the feet are collected on contact, each physics
    /// step. A refused pickup stays in place and is retried on the next step.
    /// </summary>
    void DetectWeapon()
    {
        targetAmmo = Physics2D.OverlapCircle(TriggerGround.position, .2f, WatsIsAmmo) ? Physics2D.OverlapCircle(TriggerGround.position, .2f, WatsIsAmmo).gameObject : null;

        if (targetAmmo != null)
            EquipAmmo(targetAmmo);
    }
    /// <summary>
    /// Load score is the AmmoCount of Weapons[1] and Weapons[2] plus 10 for each filled Weapons
    /// entry, scaled by 100/200. Example: ammo 60 and 30 with all three filled gives 60+30+30 =
    /// 120, and 120 × 0.5 = 60, which picks the middle sprite.
    /// </summary>
    void InventoryManager()
    {
        InventoryLengh = Mathf.RoundToInt(100 / InventoryLenghMax * ((Weapons[1] != null ? Weapons[1].GetComponent<WeaponManager>().AmmoCount:0) +
             (Weapons[2] != null ? Weapons[2].GetComponent<WeaponManager>().AmmoCount:0) +
             (Weapons[0] != null ? 10:0) +
             (Weapons[1] != null ? 10 : 0) +
             (Weapons[2] != null ? 10 : 0)));

        // Under 25 uses sprite 0, 25 to 84 sprite 1, and 85 or more sprite 2.
        BagImage.sprite = InventoryLengh < 25 ? BagSprites[0]
            : InventoryLengh >= 25 && InventoryLengh < 85 ? BagSprites[1] : BagSprites[2];
        ArmorText.text = Armor.ToString();
    }
    void InputPlayer()
    {
        // Kit count text is only refreshed while the heal button is visible.
        ButtonHealth.SetActive(KitCount > 0);
        if (KitCount > 0)
            KitCountText.text = KitCount.ToString("0");
        HealthText.text = Health.ToString();


        for (int i = 0; i < Armors.Length; i++)
        { 
            // Armor visuals are only driven for the default skin, so custom skins never show them.
            if(GlobalData.SelectedSkin == -1)
                Armors[i].SetActive(Armor > 0);
        }
        if (Armor < 0)
            Armor = 0;

        // The pickup button appears while a weapon or pickup is in reach.
        DragButton.SetActive(isWeapon || targetAmmo != null);

        speedX = rBody.velocity.x;
        if (speedX < 0)
            speedX = -speedX;
        // Crouching ends on its own once horizontal speed exceeds 0.5.
        if (isSit)
            isSit = speedX <= 0.5f;

        // Crouching shrinks the capsule from 2.76 to 1.77 high and lowers its centre from -0.12 to
        // -0.59, so the feet stay roughly in place.
        MainCollider.offset = isSit ? new Vector2(0, -0.59f) : new Vector2(0, -0.12f);
        MainCollider.size = isSit ? new Vector2(0.5f, 1.77f) : new Vector2(0.5f, 2.76f);

        if(CurrentWeapon != null && numberTypeWeapon != 0)
            CurrentWeapon.GetComponent<WeaponManager>().Velocity = speedX >= 2.1;
        // Moving against the aim direction caps speed at 2 instead of 4.5.
        MaxMoveSpeed = isWalkBack ? 2f : 4.5f;
        if (waitAnimShoot > 0)
            waitAnimShoot -= Time.deltaTime;

        anim.SetFloat("speed move", speedX);
        anim.SetBool("isBack", isWalkBack);
        anim.SetBool("isFire", isShooting);
        anim.SetInteger("weapon type", numberTypeWeapon);
        anim.SetBool("Wait", waitAnimShoot > 0);
        anim.SetBool("isSit", isSit);
        anim.SetBool("isGround", isGround);

        // Facing is a scale flip: x = 1 faces left and x = -1 faces right. While aiming, facing
        // follows the aim stick, and walking the other way faster than 0.1 sets isWalkBack.
        // Without aim input, facing follows velocity.
        if (isAttackMobile)
        {
            if (InputMobileVectorAttack.x < 0)
            {
                transform.localScale = new Vector2(1, 1);
                isWalkBack = rBody.velocity.x > 0.1f;
            }
            else if (InputMobileVectorAttack.x > 0)
            {
                transform.localScale = new Vector2(-1, 1);
                isWalkBack = rBody.velocity.x < -0.1f;
            }
            else
            {
                if (rBody.velocity.x > 0.1f)
                    transform.localScale = new Vector2(-1, 1);
                else if (rBody.velocity.x < -0.1f)
                    transform.localScale = new Vector2(1, 1);
                isWalkBack = false;
            }
        }
        else
        {
            if (rBody.velocity.x > 0.1f)
                transform.localScale = new Vector2(-1, 1);
            else if (rBody.velocity.x < -0.1f)
                transform.localScale = new Vector2(1, 1);
            isWalkBack = false;
        }

        if (isMobileInput)
            rBody.velocity = new Vector2(InputMobileVectorMove.x *MaxMoveSpeed, rBody.velocity.y);

        // The collider turns into a trigger while airborne and solid once grounded again.
        GetComponent<Collider2D>().isTrigger = !isGround;
        // Called every frame; a false flag makes a held gun stop firing.
        Shoot(isAttackMobile);
    }

    //Buttons
    public void ReloadWeapon()
    {
        if (CurrentWeapon != null && numberTypeWeapon != 0)
            CurrentWeapon.GetComponent<WeaponManager>().ReloadWeapon();
    }
    /// <summary>
    /// Does nothing at exactly 100 health. Otherwise it bumps mission counter 3 and, if no heal is
    /// running, starts a 5.5 second heal that HealthManager finishes.
    /// </summary>
    public void HealthButton()
    {
        if (Health == 100)
            return;


        GlobalData.MissionValue[3]++;
        PlayerPrefs.SetInt("MissionValue" + 3, GlobalData.MissionValue[3]);
        print("Mission 3: " + GlobalData.MissionValue[3]);
        if (timerHealth <= 0)
        {
            timerHealth = 5.5f;
            isHealth = true;
        }
    }
    /// <summary>
    /// Counts the heal timer down and shows it as text and a radial fill. The fill factor is 1/5.5,
    /// so the bar runs from 1 at the start to 0 at the end. Any movement cancels the heal without
    /// using a kit. Finishing sets Health to 100 and uses one kit.
    /// </summary>
    void HealthManager()
    {
        PanelHealth.SetActive(timerHealth > 0);
        if(isHealth)
        {
            if (timerHealth > 0)
            {
                timerHealth -= Time.deltaTime;
                PanelHealthText.text = timerHealth.ToString("0.0");
                PanelHealthText.transform.parent.parent.GetComponent<Image>().fillAmount =  0.181818181f * timerHealth;

                if(rBody.velocity != Vector2.zero)
                {
                    isHealth = false;
                    timerHealth = 0;
                }
            }
            else
            {
                Health = 100;
                timerHealth = 0;
                isHealth = false;
                KitCount--;
            }
        }
    }
    /// <summary>
    /// Adds an 800-unit upward force only when grounded, and cancels any reload in progress.
    /// </summary>
    public void Jump()
    {
        if (isGround)
        {
            rBody.AddForce(new Vector2(0, 800));

            if (CurrentWeapon != null && CurrentWeapon.GetComponent<WeaponManager>().isReload)
            {
                CurrentWeapon.GetComponent<WeaponManager>().isReload = false;
                CurrentWeapon.GetComponent<WeaponManager>().EndReload();
            }
        }
    }
    public void SitButton()
    {
        // Crouch toggles only while nearly still, speed under 0.5.
        if (speedX < 0.5f)
            isSit = !isSit;
    }

    /// <summary>
    /// The isDead guard makes this run once, so the player count drops by one only. dir picks the
    /// side the ragdoll is knocked to, with a force of 1500 × dir. Disabling this component stops
    /// Update and FixedUpdate for good.
    /// </summary>
    void Death(float dir)
    {
        if (!isDead)
        {
            isDead = true;
            gManager.GameOver();
            gManager.GeneralCountPlayers--;
            gManager.SpawnDeadInfo(FlagImage.sprite, PlayerName.text);
            Body.SetActive(false);
            PhisicsBody.SetActive(true);
            PhisicsBody.GetComponent<DeadScript>().Damage(1500 * dir);
            GetComponent<Collider2D>().enabled = false;
            anim.enabled = false;
            rBody.bodyType = RigidbodyType2D.Static;

            CanvasTransform.gameObject.SetActive(false);
            enabled = false;
        }
    }
    /// <summary>
    /// Nothing happens while airborne, and the melee cooldown is also frozen then. Guns get Shoot
    /// or StopShoot each frame. Melee weapons and bare hands play their hit animation at most once
    /// per 0.5 seconds.
    /// </summary>
    void Shoot(bool start)
    {
        if (!isGround)
            return;

        if (CurrentWeapon != null)
        {
            if (numberTypeWeapon != 0)
            {
                if (start)
                {
                    CurrentWeapon.GetComponent<WeaponManager>().Shoot();
                }
                else
                {
                    CurrentWeapon.GetComponent<WeaponManager>().StopShoot();
                }
            }
            else
            {
                if (start && timeHit <= 0)
                {
                    anim.Play("Hit weapon");
                    timeHit = 0.5f;
                }
            }
        }
        else
        {
            if (start && timeHit <= 0)
            {
                anim.Play("Hit");
                waitAnimShoot = 2;
                timeHit = 0.5f;
            }
        }
        if (timeHit > 0)
            timeHit -= Time.deltaTime;
    }
    void MuzzleFlashManager()
    {
        // The canvas takes its sign from the player's facing at a fixed 0.05 scale.
        CanvasTransform.localScale = new Vector2(transform.localScale.x > 0 ? 0.05f : -0.05f, 0.05f);

        if (CurrentWeapon == null)
            return;

        if (CurrentWeapon.transform.childCount <= 0)
            return;

        // The first child of the weapon is taken as its muzzle flash. ShootEffect sets it to full
        // white, and here its alpha fades out quickly, at a rate of 40 per second through Lerp.
        GameObject obj = CurrentWeapon.transform.GetChild(0).gameObject;
        if (obj.GetComponent<SpriteRenderer>().color.a > 0)
        {
            obj.GetComponent<SpriteRenderer>().color = Color.Lerp(obj.GetComponent<SpriteRenderer>().color, new Color(1, 1, 1, 0), Time.deltaTime * 40);
        }
    }
    /// <summary>
    /// Guns spawn a projectile at Firepos with a tilt of -2 to 1 degrees. Random.Range with ints
    /// excludes the upper bound. Damage is drawn from the weapon's Damage[0] to Damage[1] range.
    /// The shotgun mirrors its spread object, and other bullets fly at 30 units/s toward the facing
    /// side. Bullets are destroyed after 0.5 s. The "Bat" weapon and bare hands enable a hit
    /// collider instead.
    /// </summary>
    void ShootEffect()
    {
        if (CurrentWeapon != null && CurrentWeapon.name != "Bat")
        {

            GameObject bullet = Instantiate(CurrentWeapon.name == "Shotgun" ? BulletShotgun : Bullet, CurrentWeapon.GetComponent<WeaponManager>().Firepos.position, Quaternion.Euler(0, 0, Quaternion.identity.z + Random.Range(-2, 2)));

            if (CurrentWeapon.name == "Shotgun")
            {
                bullet.transform.localScale = new Vector2(transform.localScale.x > 0 ? 1 : -1, bullet.transform.localScale.y);
                bullet.GetComponent<Bullet_Shotgun>().Damage = Random.Range(CurrentWeapon.GetComponent<WeaponManager>().Damage[0], CurrentWeapon.GetComponent<WeaponManager>().Damage[1]);
                bullet.GetComponent<Bullet_Shotgun>().isPlayer = true;
            }
            else
            {
                bullet.GetComponent<Rigidbody2D>().velocity = transform.localScale.x > 0 ? -bullet.transform.right * 30 : bullet.transform.right * 30;
                bullet.GetComponent<BulletManager>().Damage = Random.Range(CurrentWeapon.GetComponent<WeaponManager>().Damage[0], CurrentWeapon.GetComponent<WeaponManager>().Damage[1]);
                bullet.GetComponent<BulletManager>().isPlayer = true;
            }
            Destroy(bullet, .5f);

            CurrentWeapon.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
            CurrentWeapon.GetComponent<AudioSource>().Play();
            waitAnimShoot = 1.5f;

            mainCam.GetComponent<Animator>().Play("Shake");
        }
        else
        {
            StartCoroutine(HitCorountine());
        }
    }

    /// <summary>
    /// The hit collider is live for only 0.02 seconds, so a swing registers over a brief window.
    /// </summary>
    IEnumerator HitCorountine()
    {
        if (CurrentWeapon == null)
        {
            HitCollider.enabled = true;
            yield return new WaitForSeconds(0.02f);
            HitCollider.enabled = false;
        }
        else
        {
            HitWeaponCollider.enabled = true;
            yield return new WaitForSeconds(0.02f);
            HitWeaponCollider.enabled = false;
        }
        
    }
    /// <summary>
    /// Manual pickup for whatever is in reach, weapon first and then ammo.
    /// </summary>
    public void EquipObjButton()
    {
        if (targetWeapon != null)
        {
            NewEquipWeapon(targetWeapon);
        }

        if (targetAmmo != null)
        {
            EquipAmmo(targetAmmo);
        };
    }
    /// <summary>
    /// Pickups are matched by object name. Each ammo type tops up a fixed WeaponsCase index (1 to
    /// 4) whether or not that weapon is equipped, and is refused only when the bag is exactly 100.
    /// Armor always resets to 100. Kits are refused above 5, allowing up to 6. Refused pickups
    /// return early and are not destroyed.
    /// </summary>
    void EquipAmmo(GameObject obj)
    {
        switch (obj.name)
        {
            case "pistol ammo":
                if (InventoryLengh == 100)
                    return;
                WeaponsCase[1].GetComponent<WeaponManager>().AmmoCount += 30;
                SpawnUIAmmo(ammoSprite[0], "+30");
                break;
            case "shotgun ammo":
                if (InventoryLengh == 100)
                    return;
                WeaponsCase[2].GetComponent<WeaponManager>().AmmoCount += 15;
                SpawnUIAmmo(ammoSprite[1], "+15");
                break;
            case "AK47 ammo":
                if (InventoryLengh == 100)
                    return;
                WeaponsCase[3].GetComponent<WeaponManager>().AmmoCount += 15;
                SpawnUIAmmo(ammoSprite[2], "+15");
                break;
            case "sniper ammo":
                if (InventoryLengh == 100)
                    return;
                WeaponsCase[4].GetComponent<WeaponManager>().AmmoCount += 15;
                SpawnUIAmmo(ammoSprite[3], "+15");
                break;
            case "Armor":
                Armor = 100;
                SpawnUIAmmo(ammoSprite[4], string.Empty);

                // Mission 7 is a one-time flag, stored in PlayerPrefs under "MissionValue7".
                GlobalData.MissionValue[7] = 1;
                PlayerPrefs.SetInt("MissionValue" + 7, GlobalData.MissionValue[7]);
                print("Mission 7: " + GlobalData.MissionValue[7]);
                break;
            case "Kit":
                if (KitCount > 5)
                    return;
                KitCount++;

                SpawnUIAmmo(ammoSprite[5], string.Empty);
                break;
            default:

                break;
        }
        Destroy(obj);
    }
    /// <summary>
    /// Only layer 8 objects go through the slot logic; every object still reaches the shared tail
    /// that ends reloads, removes it from the registry and destroys it.
    /// </summary>
    void NewEquipWeapon(GameObject obj)
    {
        if(obj.layer == 8)
        {
            // Picking up a copy of a held weapon adds half its ammo, rounded, to the held one and
            // discards it. Example: a pickup carrying 30 gives +15. The slots, UI and bags stay
            // untouched.
            if (WeaponsEqipid[0] != null && WeaponsEqipid[0].name == obj.name)
            {
                WeaponsEqipid[0].GetComponent<WeaponManager>().AmmoCount += Mathf.RoundToInt(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f);

                SpawnUIAmmo(
                    WeaponsEqipid[0].name == "Pistol" ? ammoSprite[0] : 
                    WeaponsEqipid[0].name == "Shotgun" ? ammoSprite[1] : 
                    WeaponsEqipid[0].name == "Ak47" ? ammoSprite[2] :ammoSprite[3],
                    "+" + Mathf.RoundToInt(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f));

                gManager.AllWeapons.Remove(obj);
                Destroy(obj);

                targetWeapon = null;
                return;
            }
            else if(WeaponsEqipid[1] != null && WeaponsEqipid[1].name == obj.name)
            {
                WeaponsEqipid[1].GetComponent<WeaponManager>().AmmoCount += Mathf.RoundToInt(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f);

                SpawnUIAmmo(
                   WeaponsEqipid[1].name == "Pistol" ? ammoSprite[0] :
                   WeaponsEqipid[1].name == "Shotgun" ? ammoSprite[1] :
                   WeaponsEqipid[1].name == "Ak47" ? ammoSprite[2] : ammoSprite[3],
                   "+" + Mathf.RoundToInt(obj.GetComponent<WeaponManager>().AmmoCount * 0.5f));

                gManager.AllWeapons.Remove(obj);
                Destroy(obj);

                targetWeapon = null;
                return;
            }

            // The new weapon's type is applied at once, even though the weapon ends up in the
            // first free slot or in place of the selected one.
            numberTypeWeapon = obj.GetComponent<WeaponManager>().WeaponType;
            // Slot 0 fills first and is selected. Filling slot 1 selects it and hides slot 0's
            // weapon.
            if (WeaponsEqipid[0] == null)
            {
                GameObject newWeaponObj = WeaponsCase.Find(_obj => _obj.name == obj.name);

                newWeaponObj.SetActive(true);
                newWeaponObj.GetComponent<WeaponManager>().AmmoCount += obj.GetComponent<WeaponManager>().AmmoCount;
                WeaponsEqipid[0] = newWeaponObj;
                CurrentWeapon = WeaponsEqipid[0];
                targetWeaponNumber = 0;
            }
            else if (WeaponsEqipid[1] == null)
            {
                GameObject newWeaponObj = WeaponsCase.Find(_obj => _obj.name == obj.name);

                newWeaponObj.SetActive(true);
                newWeaponObj.GetComponent<WeaponManager>().AmmoCount += obj.GetComponent<WeaponManager>().AmmoCount;
                WeaponsEqipid[1] = newWeaponObj;
                CurrentWeapon = WeaponsEqipid[1];
                WeaponsEqipid[0].SetActive(false);
                targetWeaponNumber = 1;
            }
            else
            {
                // With both slots full, the selected weapon is dropped as a fresh prefab instance
                // carrying its ammo, tossed behind and up with force 200. The pickup then takes
                // its slot.
                GameObject WeaponSpawn = Instantiate(PrefabWeapons.Find(gObj => gObj.name == WeaponsEqipid[targetWeaponNumber].name),
                    transform.position, PrefabWeapons.Find(gObj => gObj.name == WeaponsEqipid[targetWeaponNumber].name).transform.rotation);

                WeaponSpawn.name = CurrentWeapon.name;

                WeaponSpawn.GetComponent<WeaponManager>().AmmoCount = WeaponsEqipid[targetWeaponNumber].GetComponent<WeaponManager>().AmmoCount;

                Rigidbody2D WeaponSpawnRigidbody = WeaponSpawn.GetComponent<Rigidbody2D>();

                WeaponSpawnRigidbody.AddForce(new Vector2(-transform.localScale.x * 200, transform.up.y * 200));

                CurrentWeapon.SetActive(false);

                GameObject newWeaponObj = WeaponsCase.Find(_obj => _obj.name == obj.name);

                newWeaponObj.SetActive(true);
                newWeaponObj.GetComponent<WeaponManager>().AmmoCount += obj.GetComponent<WeaponManager>().AmmoCount;
                WeaponsEqipid[targetWeaponNumber] = newWeaponObj;
                CurrentWeapon = WeaponsEqipid[targetWeaponNumber];
            }

            foreach (GameObject w in WeaponsCasesUI)
                w.SetActive(false);

            // Names line up with WeaponsCasesUI indices, and index 0, the null entry, is the
            // empty-hands case. An empty slot only claims case 0 if no earlier slot already turned
            // it on.
            List<string> weaponName = new List<string>() { null, "Bat", "Pistol", "Shotgun", "Ak47", "Sniper" };

            for (int i = 0; i < WeaponsEqipid.Length; i++)
            { 
                if (WeaponsEqipid[i] == null)
                {
                    if (!WeaponsCasesUI[0].activeSelf)
                    {
                        WeaponsCasesUI[0].SetActive(true);
                        UICasesWeapon[i] = WeaponsCasesUI[0];
                    }
                }
                else
                {
                    WeaponsCasesUI[weaponName.IndexOf(WeaponsEqipid[i].name)].SetActive(true);
                    UICasesWeapon[i] = WeaponsCasesUI[weaponName.IndexOf(WeaponsEqipid[i].name)];
                    // When slot 1 is selected, each filled case is moved to the end of its
                    // parent's children, which changes the order the layout shows them in.
                    if (targetWeaponNumber == 1)
                        WeaponsCasesUI[weaponName.IndexOf(WeaponsEqipid[i].name)].transform.SetAsLastSibling();
                }
            }

            // Bag children named like an equipped weapon are shown while that weapon is held but
            // inactive, and hidden while it is in hand.
            foreach (Transform b in Bags)
            {
                foreach(GameObject eqW in WeaponsEqipid)
                {
                    if (eqW != null)
                    {
                        if (!eqW.activeSelf)
                        {
                            for (int i = 0; i < b.childCount; i++)
                            {
                                if (b.GetChild(i).name == eqW.name)
                                    b.GetChild(i).gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < b.childCount; i++)
                            {
                                if (b.GetChild(i).name == eqW.name)
                                    b.GetChild(i).gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
        
        CurrentWeapon.GetComponent<WeaponManager>().EndReload();
        ReloadPanel.SetActive(false);
        gManager.AllWeapons.Remove(obj);
        Destroy(obj);

        targetWeapon = null;
    }
    /// <summary>
    /// Reselecting the current slot does nothing. Otherwise all reloads end and the old weapon is
    /// hidden. An empty slot means bare hands, type 0 with no CurrentWeapon. The bag icons are then
    /// synced with whichever weapon is out of hand.
    /// </summary>
    public void ChangeWeapon(int numberChange)
    {
        if (numberChange == targetWeaponNumber)
            return;

        foreach (GameObject eqW in WeaponsEqipid)
            if (eqW != null)
                eqW.GetComponent<WeaponManager>().EndReload();

        if (CurrentWeapon != null)
            CurrentWeapon.SetActive(false);

        // Logs an analytics event with the session count and round number in its strings.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "playercontroller_change_weapon" + GlobalData.RoundNumber);

        if (WeaponsEqipid[numberChange] == null)
        {
            numberTypeWeapon = 0;
            targetWeaponNumber = numberChange;
            CurrentWeapon =  null;
        }
        else
        {                   
            CurrentWeapon = WeaponsEqipid[numberChange];
            CurrentWeapon.SetActive(true);
            numberTypeWeapon = WeaponsEqipid[numberChange].GetComponent<WeaponManager>().WeaponType;
            targetWeaponNumber = numberChange;
        }
        
        foreach (Transform b in Bags)
        {
            for (int i = 0; i < b.childCount; i++)
            {
                if(WeaponsEqipid[0] != null)
                    if (b.GetChild(i).name == WeaponsEqipid[0].name)
                        b.GetChild(i).gameObject.SetActive(!WeaponsEqipid[0].activeSelf);

                if (WeaponsEqipid[1] != null)
                    if (b.GetChild(i).name == WeaponsEqipid[1].name)
                        b.GetChild(i).gameObject.SetActive(!WeaponsEqipid[1].activeSelf);
            }
        }
    }
    /// <summary>
    /// Below player level 5, incoming damage is cut to 20% and rounded, so 25 becomes 5. Any
    /// positive Armor absorbs the whole hit, even one larger than the armor left. Blood effects
    /// appear only on health damage, with the larger burst on the killing hit.
    /// </summary>
    public void Damage(int _damage, float dir, Vector2 pos)
    {
        if (GlobalData.LevelPlayer < 5)
            _damage = Mathf.RoundToInt(_damage * 0.2f);

        if (Armor <= 0)
        {
            Health -= _damage;
            DamagePanel.Play("damage");
        }
        else
            Armor -= _damage;
        anim.Play("Damage");
        if (Health <= 0)
        {
            // The display is pinned to 0 so a negative health value is never shown.
            HealthText.text = 0.ToString();
            Death(dir);

            GameObject particle = Instantiate(ParticleExtraBlood, pos, Quaternion.identity);
            Destroy(particle, 1);
        }
        else
        {
            if(Armor <= 0)
            {
                GameObject particle = Instantiate(ParticleBlood, pos, Quaternion.identity);
                Destroy(particle, 1);
            }
        }

    }
}
