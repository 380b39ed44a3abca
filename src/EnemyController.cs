/*
 * Runs one computer-controlled fighter in a 2D Unity scene. At start it picks a starting weapon,
 * armor, skin, name and flag. Each frame it chooses between chasing the nearest rival (another bot
 * in GameManager.AllBots, or the player) and collecting a loose weapon from
 * GameManager.AllWeapons. Update calls the managers in a fixed order: Ai_Manager moves and sets
 * isAttack from Target, the Target* methods refresh the targets, AttackManager and Shoot turn
 * isAttack into fire or melee hits, and MovementManager and AnimatorManager turn velocity into
 * facing and animation. Damage, the public entry for hits, drains armor then health; on death it
 * swaps in a ragdoll, drops loot and disables the component.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Armor absorbs hits before Health (see Damage). MovementManager rewrites MaxMoveSpeed every
    /// frame, so an Inspector value for it does not last.
    /// </summary>
    public float Health, Armor, MaxMoveSpeed;

    /// <summary>
    /// Slot index of the held weapon, used to index Weapons and as the animator "weapon type". Slot
    /// 0 takes the melee path in Shoot and ShootEffect; slots 1 and 2 fire through WeaponManager.
    /// </summary>
    public int typeWeapon = 0;
    /// <summary>
    /// Weapon type of the current enemy target, read in Ai_Manager. A value outside 0 to 2 gives
    /// the bot no combat action that frame.
    /// </summary>
    public int typeWeaponEnemy;

    /// <summary>
    /// The object the bot steers toward: TargetEnemy, TargetWeapon or null. When it is null,
    /// Ai_Manager runs the bot toward positive x.
    /// </summary>
    public GameObject Target;

    public GameObject Body;
    /// <summary>
    /// Ragdoll kept hidden while alive; Death swaps it in for Body and pushes it through its
    /// DeadScript.
    /// </summary>
    public GameObject PhisicsBody;

    public GameObject[] ArmorsObj;

    public GameObject ParticleBlood;
    public GameObject ParticleExtraBlood;


    /// <summary>
    /// CurrentWeapon is the equipped WeaponManager, or null when bare-handed.
    /// </summary>
    public WeaponManager CurrentWeapon, CurrentWeaponEnemy;

    /// <summary>
    /// Melee hitboxes that HitCorountine enables for 0.4 seconds: HitCollider for bare hands,
    /// HitWeaponCollider when a weapon is held.
    /// </summary>
    public Collider2D HitCollider, HitWeaponCollider;

    public GameObject Bullet, BulletShotgun;

    public Transform CanvasTransform;

    public Text PlayerName;
    public Image FlagImage;

    #region Weapons
    [Header("Weapons")]
    public List<GameObject> AllWeapons = new List<GameObject>();
    /// <summary>
    /// Pickup prefabs for loot. LootGenerate matches them to held weapons by GameObject name, so
    /// names in the two lists must agree.
    /// </summary>
    public List<GameObject> PrefabWeapons = new List<GameObject>();
    /// <summary>
    /// One slot per weapon type, indexed by typeWeapon; every non-null slot drops as loot on death.
    /// </summary>
    public GameObject[] Weapons;
    #endregion

    #region Bags
    [Header("Bags")]

    public Transform BagHandle;
    /// <summary>
    /// ChangeWeapon shows children of these bag transforms when a weapon of the matching slot is
    /// put away, matching each child by name to that slot's weapon.
    /// </summary>
    public Transform BagPistol;
    public Transform BagMashinegun;
    #endregion

    #region Layers
    [Header("Layer mask")]

    public Transform TriggerWeapon;
    public LayerMask WatsIsWeapon;
    #endregion

    [Header("Skin manager")]
    #region Skins
    public GameObject[] HeadSkin;
    public GameObject[] BodySkin;

    public GameObject[] RightHandSkin;
    public GameObject[] RightHandmSkin;
    public GameObject[] LeftHandSkin;
    public GameObject[] LeftHandmSkin;

    public GameObject[] RightLegSkin;
    public GameObject[] RightLegmSkin;
    public GameObject[] LeftLegSkin;
    public GameObject[] LeftLegmSkin;
    #endregion

    /// <summary>
    /// Default eyes, hidden when a special skin is applied.
    /// </summary>
    public GameObject EyesObj;

    private GameObject PlayerObj;

    private Animator anim;

    private Rigidbody2D rBody;

    private GameManager gManager;

    private GameObject TargetEnemy;
    private GameObject TargetWeapon;

    private CapsuleCollider2D MainCollider;

    /// <summary>
    /// Seconds left before a type-2 attack start may jump; it counts down only inside SitAndJump.
    /// </summary>
    private float timerJump = 2;

    /// <summary>
    /// Melee cooldown set by Shoot (0.5 with a weapon, 0.45 bare), counted down on grounded frames.
    /// </summary>
    private float timeHit;

    /// <summary>
    /// While positive, the animator "Wait" flag is on; Ai_Manager counts it down every frame.
    /// </summary>
    private float waitAnimShoot;

    private float velocityMagnitude;

    /// <summary>
    /// Random gap of 0 to 1.5 seconds between action attempts in Shoot.
    /// </summary>
    private float randomShootDelay;

    private bool isGround = true;

    /// <summary>
    /// isWalkBack means moving opposite to the facing direction. isRunOut makes MovementManager
    /// face the direction of travel instead of the target.
    /// </summary>
    private bool isWalkBack;
    public bool isAttack;
    private bool isWeapon;
    private bool isRunOut;
    private bool isSit;

    private bool isDeath;

    /// <summary>
    /// Latch so SitAndJump runs once per attack start; AttackManager sets it again when isAttack
    /// goes false.
    /// </summary>
    private bool OnlySit = true;
    /// <summary>
    /// Manoeuvre for the next attack start: 0 none, 1 crouch, 2 jump. It is rerolled on every
    /// non-attacking frame.
    /// </summary>
    private int typeMoved;

    /// <summary>
    /// -1 means the default look; any other value is an index into the skin arrays.
    /// </summary>
    private int numberSkin = -1;

    /// <summary>
    /// Roll of 0, 1 or 2, used by StartWeapon only in the first 30 seconds of a session.
    /// </summary>
    private int randomWeapon;

    /// <summary>
    /// Name stems; GenerateNameAndFlag appends a three-digit number.
    /// </summary>
    string[] allNames = new string[] { "Mendi", "Skeni", "Hanan", "Arnda", "Beoni", "Iarin", "Zamoi", "Manni", "Winny", "Yreva", "Uilov", "Ainge", "Nelis", "Ekoti", "Ofela", "Usite", "Eyorr", "Gesem", "Zilen", "Gahar", "Qakar", "Kache", "Dannd", "Obrin", "Xinen", "Onema", "Lbara", "Holav", "Benan", "Izahe", "Holek", "Erril", "Benta", "Quroa", "Pelvo", "Xiema", "Reval", "Rarel", "Cithe", "Kalel", "Jando", "Waris", "Geyko", "Iaven", "Yikaa", "Celol", "Dissi", "Frwea", "Laito", "Felyu" };

    void Awake()
	{
        // Registering here in Awake, before any Start runs, lets other bots' target searches see
        // this bot from their first Update. A GameManager must exist in the scene.
        gManager = FindObjectOfType<GameManager>();
        gManager.AllBots.Add(gameObject);
	}

    private void Start()
    {
        anim = GetComponent<Animator>();
        rBody = GetComponent<Rigidbody2D>();

        // The player is found by tag. Targeting and mission code expect this object to exist and
        // carry a PlayerController.
        PlayerObj = GameObject.FindGameObjectWithTag("Player");

        MainCollider = GetComponent<CapsuleCollider2D>();

        randomWeapon = Random.Range(0, 3);

        // StartWeapon reads gManager and randomWeapon, so it must come after Awake and after the
        // roll above.
        StartWeapon();

        GenerateNameAndFlag();

        SkinManager();
    }

    private void FixedUpdate()
    {
        DetectWeaponManager();
    }

    private void Update()
    {
        // Ai_Manager runs before the target managers, so it acts on the Target chosen in the
        // previous frame. RemoveTarget runs late to clear references to bots or pickups removed
        // this frame.
        Ai_Manager();
        TargetEnemyManager();
        TargetWeaponManager();
        TargetManager();
        MuzzleFlashManager();
        AttackManager();
        AnimatorManager();
        MovementManager();
        RemoveTarget();
        ArmorsManager();

        // The crouched collider is shorter but keeps nearly the same bottom edge. Standing: -0.12
        // - 2.76/2 = -1.50. Crouched: -0.59 - 1.77/2 = -1.475. The bot shrinks from the top
        // without lifting off the ground.
        MainCollider.offset = isSit ? new Vector2(0, -0.59f) : new Vector2(0, -0.12f);
        MainCollider.size = isSit ? new Vector2(0.5f, 1.77f) : new Vector2(0.5f, 2.76f);
    }

    private void SkinManager()
    {
        // Random.Range with int arguments excludes the upper bound, giving 0 to 199.
        int randomValue = Random.Range(0, 200);

        // The thresholds give: 0-149 default (75%), 150-159 skin 0 (5%), 160-174 skin 5 (7.5%),
        // 175-194 skin 7 (10%), 195-199 skin 9 (2.5%). For example, a roll of 170 selects skin 5.
        numberSkin = randomValue < 150 ? -1 :
                     (randomValue >= 150 && randomValue < 160) ? 0 :
                     (randomValue >= 160 && randomValue < 175) ? 5 :
                     (randomValue >= 175 && randomValue < 195) ? 7 : 9;

        if (numberSkin != -1)
        {
            HeadSkin[numberSkin].SetActive(true);
            BodySkin[numberSkin].SetActive(true);

            RightHandSkin[numberSkin].SetActive(true);
            LeftHandSkin[numberSkin].SetActive(true);

            RightLegSkin[numberSkin].SetActive(true);
            LeftLegSkin[numberSkin].SetActive(true);

            RightHandmSkin[numberSkin].SetActive(true);
            LeftHandmSkin[numberSkin].SetActive(true);

            RightLegmSkin[numberSkin].SetActive(true);
            LeftLegmSkin[numberSkin].SetActive(true);

            EyesObj.SetActive(false);
        }
    }

    private void GenerateNameAndFlag()
	{
        // Random.Range(0, 999) gives 0 to 998, and the "000" format pads it to three digits, so a
        // roll of 7 appends "007".
        PlayerName.text = allNames[Random.Range(0, allNames.Length)] + Random.Range(0, 999).ToString("000");
        // AllFlags must hold at least one sprite, or this indexing fails.
        FlagImage.sprite = gManager.AllFlags[Random.Range(0, gManager.AllFlags.Count)];
	}

    private void ArmorsManager()
	{
        // The name canvas takes the sign of the body's x scale at a fixed 0.05 magnitude, so it
        // flips together with the body.
        CanvasTransform.localScale = new Vector2(transform.localScale.x > 0 ? 0.05f : -0.05f, 0.05f);

        // Armor pieces stay visible while Armor is positive and are hidden once it reaches zero or
        // below.
        for (int i = 0; i < ArmorsObj.Length; i++)
            ArmorsObj[i].SetActive(Armor > 0);
	}

    private void StartWeapon()
	{
        // Session time picks the tier. Under 30, roll 2 gives AllWeapons[0], roll 1 gives
        // AllWeapons[1], and roll 0 gives nothing. Between 30 and 100 the bot gets AllWeapons[1].
        // Above 100 it gets one of indices 2 to 4 plus possible armor. At exactly 30 or 100 no
        // branch runs and the bot starts unarmed.
        if (gManager.SessionTime < 30)
        {
            if (randomWeapon == 2)
            {
                // Each weapon goes into the slot passed to ChangeWeapon, so Weapons[typeWeapon]
                // afterwards holds the equipped object.
                Weapons[0] = AllWeapons[0];

                Weapons[0].SetActive(true);

                CurrentWeapon = Weapons[0].GetComponent<WeaponManager>();

                ChangeWeapon(0);
            }
            else if (randomWeapon == 1)
            {
                Weapons[1] = AllWeapons[1];

                Weapons[1].SetActive(true);

                CurrentWeapon = Weapons[1].GetComponent<WeaponManager>();

                ChangeWeapon(1);
            }
        }
        else if (gManager.SessionTime > 30 && gManager.SessionTime < 100)
        {
            Weapons[1] = AllWeapons[1];

            Weapons[1].SetActive(true);

            CurrentWeapon = Weapons[1].GetComponent<WeaponManager>();

            ChangeWeapon(1);
        }
        else if (gManager.SessionTime > 100)
        {
            Weapons[2] = AllWeapons[Random.Range(2, 5)];

            Weapons[2].SetActive(true);

            CurrentWeapon = Weapons[2].GetComponent<WeaponManager>();

            ChangeWeapon(2);

            // Rolls 0 to 2 out of 10 (a 30% chance) give 10 to 49 armor; otherwise armor is 0.
            // Past wave 5 this is overridden to 100.
            Armor = Random.Range(0, 10) < 3 ? Random.Range(10, 50) : 0;

            if (gManager.CountWave > 5)
                Armor = 100;
        }
    }

    private void DetectWeaponManager()
    {
        // Runs in FixedUpdate. Approach reads isWeapon to decide between walking to a pickup and
        // equipping it.
        isWeapon = Physics2D.OverlapCircle(TriggerWeapon.position, 0.5f, WatsIsWeapon);
    }

	/// <summary>
	/// While Armor is positive it takes the whole hit and nothing carries into Health. For example,
	/// Armor 5 and a 20-point hit leave Armor at -15 and Health untouched; the next hit then
	/// reaches Health.
	/// </summary>
	public void Damage(int _damage, float dir, Vector2 pos, bool isPlayer)
    {
        if (Armor <= 0)
            Health -= _damage;
        else
            Armor -= _damage;

        anim.Play("Damage");


        // isDeath keeps an already dead bot from dying again, so kill credit and mission progress
        // count once.
        if (Health <= 0 && !isDeath)
        {
            Death(dir);

            // Only kills flagged as coming from the player add to CountKill and mission progress.
            if (isPlayer)
			{
                gManager.CountKill++;

                MissionChecker();
			}

            GameObject particle = Instantiate(ParticleExtraBlood, pos, Quaternion.identity);
            Destroy(particle, 1);
        }
        else if (Armor <= 0)
        {
            GameObject particle = Instantiate(ParticleBlood, pos, Quaternion.identity);
            Destroy(particle, 1);
        }
    }
    /// <summary>
    /// Turns the live bot into a ragdoll and withdraws it from the match. Removal from AllBots lets
    /// other bots' RemoveTarget drop it as a target, and disabling the component stops Update and
    /// every manager.
    /// </summary>
    private void Death(float dir)
	{
        if (!isDeath)
        {
            isDeath = true;
            

            gManager.GeneralCountPlayers--;

            Body.SetActive(false);
            PhisicsBody.SetActive(true);

            CanvasTransform.gameObject.SetActive(false);

            GetComponent<Collider2D>().enabled = false;

            // The launch impulse on the ragdoll scales with dir; a dir of -1 gives -1500.
            PhisicsBody.GetComponent<DeadScript>().Damage(1500 * dir);

            // A static body keeps the hidden live body from moving while the ragdoll plays.
            rBody.bodyType = RigidbodyType2D.Static;

            gManager.AllBots.Remove(gameObject);

            gManager.SpawnDeadInfo(FlagImage.sprite, PlayerName.text);

            LootGenerate();

            enabled = false;
        }
	}

    private void LootGenerate()
	{
        // Drops one pickup for each filled slot at the bot's position.
        for (int i = 0; i < Weapons.Length; i++)
		{
            if(Weapons[i] != null)
			{
                // The prefab is found by the held model's name. The clone is renamed because
                // Instantiate appends "(Clone)", and EquipObj later matches pickups back to
                // AllWeapons by name.
                GameObject obj = Instantiate(PrefabWeapons.Find(gObj => gObj.name == Weapons[i].name), transform.position, Quaternion.identity);
                
                obj.name = Weapons[i].name;

                Rigidbody2D rigid = obj.GetComponent<Rigidbody2D>();

                // Each axis gets 200 plus an integer from -150 to 149, so 50 to 349. The x sign is
                // the negated x scale, which points toward the side the bot faces (scale 1 faces
                // negative x).
                rigid.AddForce(new Vector2(-transform.localScale.x * (200 + Random.Range(-150, 150)), transform.up.y * (200 + Random.Range(-150, 150))));

                // Places the drop in the current level's hierarchy.
                obj.transform.SetParent(gManager.LevelIsCurrent.transform);
            }
		}
	}

    private void AnimatorManager()
    {
        // Copies state into animator parameters every frame; the parameter names must match the
        // Animator controller.
        anim.SetBool("isBack", isWalkBack);
        anim.SetFloat("speed move", velocityMagnitude);
        anim.SetInteger("weapon type", typeWeapon);
        anim.SetBool("Wait", waitAnimShoot > 0);
        anim.SetBool("isSit", isSit);
    }

    private void TargetEnemyManager()
    {
        List<float> Distances = new List<float>();
        List<GameObject> NearBots = new List<GameObject>();

        // With only this bot registered, the player is the target.
        if (gManager.AllBots.Count > 1)
        {
            for (int i = 0; i < gManager.AllBots.Count; i++)
            {
                if (gManager.AllBots[i] != gameObject)
                {
                    // Bots farther than 10 units are not collected. TargetEnemy is reassigned on
                    // every pass over another bot, so the value from the last pass wins.
                    if (Vector2.Distance(transform.position, gManager.AllBots[i].transform.position) < 10f)
                    {
                        Distances.Add(Vector2.Distance(transform.position, gManager.AllBots[i].transform.position));
                        NearBots.Add(gManager.AllBots[i]);
                    }

                    // With two or more nearby bots collected, the nearest one competes with the
                    // player by distance.
                    if (Distances.Count > 1)
                    {
                        TargetEnemy = Vector2.Distance(transform.position, NearBots[Distances.IndexOf(Distances.Min())].transform.position) < Vector2.Distance(transform.position, PlayerObj.transform.position) ? NearBots[Distances.IndexOf(Distances.Min())] : PlayerObj;
                    }
                    else
                    {
                        // Otherwise the contest is between the player and the first other bot in
                        // the list (AllBots[1], or AllBots[0] when index 1 is this bot), without
                        // the 10-unit limit.
                        TargetEnemy = Vector2.Distance(transform.position, gManager.AllBots[1] == gameObject ? gManager.AllBots[0].transform.position : gManager.AllBots[1].transform.position) < Vector2.Distance(transform.position, PlayerObj.transform.position) ? gManager.AllBots[1] == gameObject ? gManager.AllBots[0] : gManager.AllBots[1] : PlayerObj;
                    }

                }
            }
        }
        else
        {
            TargetEnemy = PlayerObj;
        }
    }

    private void TargetWeaponManager()
    {
        if (gManager.AllWeapons.Count > 0)
        {
            // The search runs only while no weapon is targeted. Once set, TargetWeapon stays until
            // it is equipped or RemoveTarget clears it.
            if (TargetWeapon == null)
            {
                List<float> DistancesWeapons = new List<float>();

                for (int i = 0; i < gManager.AllWeapons.Count; i++)
                {
                    if (gManager.AllWeapons[i].activeInHierarchy)
                    {
                        DistancesWeapons.Add(Vector2.Distance(transform.position, gManager.AllWeapons[i].transform.position));
                    }
                    else
                    {
                        // Inactive weapons get float.MaxValue so they never win the minimum while
                        // list indices stay aligned with gManager.AllWeapons. For example,
                        // distances [MaxValue, 6, 9] pick index 1.
                        DistancesWeapons.Add(float.MaxValue);
                    }
                }

                // If every weapon is inactive, the minimum lands on an inactive one and nothing is
                // targeted.
                if (DistancesWeapons.Count > 0 && gManager.AllWeapons[DistancesWeapons.IndexOf(DistancesWeapons.Min())].activeInHierarchy)
                {
                    TargetWeapon = gManager.AllWeapons[DistancesWeapons.IndexOf(DistancesWeapons.Min())];
                }
            }
        }
        else
        {
            // With no weapons in the level, the enemy becomes the target directly.
            Target = TargetEnemy;
        }
    }

    private void TargetManager()
    {
        if (TargetEnemy != null && TargetWeapon != null)
        {
            float targetEnemyDistance = Vector2.Distance(transform.position, TargetEnemy.transform.position);
            float targetWeaponDistance = Vector2.Distance(transform.position, TargetWeapon.transform.position);
            float targetEnemyWeaponDistance = Vector2.Distance(TargetEnemy.transform.position, TargetWeapon.transform.position);

            // The nearer enemy wins; equal distances leave Target unchanged.
            if (targetEnemyDistance < targetWeaponDistance)
            {
                Target = TargetEnemy;
            }
            else if(targetWeaponDistance < targetEnemyDistance)
            {
                // When the weapon is nearer but the enemy stands closer to it than this bot does,
                // the bot fights instead of racing for it. Example: enemy 8 away, weapon 3 away,
                // enemy-to-weapon 2, so the bot fights. Otherwise it goes for the weapon only when
                // unarmed or when the pickup's WeaponType is higher than its own.
                if(targetEnemyWeaponDistance < targetWeaponDistance)
                {
                    Target = TargetEnemy;
                }
                else
                {
                    
                    if (CurrentWeapon == null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        if (CurrentWeapon.WeaponType < TargetWeapon.GetComponent<WeaponManager>().WeaponType)
                        {
                            Target = TargetWeapon;
                        }
                        else
                        {
                            Target = TargetEnemy;
                        }

                        
                    }
                }

                
            }
        }
        else
        {
            // When one of the two is missing, every listed weapon type prefers the pickup if
            // present, else the enemy, which may be null. A typeWeapon outside 0 to 2 leaves
            // Target as it was.
            switch (typeWeapon)
            {
                case 0:
                    if (TargetWeapon != null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        Target = TargetEnemy;
                    }
                    break;
                case 1:
                    if (TargetWeapon != null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        Target = TargetEnemy;
                    }
                    break;
                case 2:
                    if (TargetWeapon != null)
                    {
                        Target = TargetWeapon;
                    }
                    else
                    {
                        Target = TargetEnemy;
                    }
                    break;
            }
        }

        // A disabled PlayerController marks the player as out of play, so targeting it is
        // cancelled.
        if (Target == PlayerObj && !Target.GetComponent<PlayerController>().enabled)
        {
            Target = null;
        }
    }

    private void RemoveTarget()
    {
        // A bot target no longer in AllBots (for example after its Death) is dropped, and the
        // attack ends with it. The player is exempt from this check.
        if(TargetEnemy != null && TargetEnemy != PlayerObj && gManager.AllBots.Find(x => x == TargetEnemy) == null)
        {
            if(Target == TargetEnemy)
            {
                Target = null;
            }
            TargetEnemy = null;
            if (isAttack)
            {
                isAttack = false;
            }
        }

        // Pickups no longer in gManager.AllWeapons, such as ones another bot equipped, are
        // forgotten the same way.
        if (TargetWeapon != null && gManager.AllWeapons.Find(x => x == TargetWeapon) == null)
        {
            if (Target == TargetWeapon)
            {
                Target = null;
            }
            TargetWeapon = null;
        }
    }



    private void MovementManager()
    {
        // Speed tiers: 2 while backing up, 3 while attacking, 4 otherwise.
        MaxMoveSpeed = isWalkBack ? 2f : isAttack ? 3f : 4f;

        // velocityMagnitude becomes the absolute horizontal speed that the animator receives.
        velocityMagnitude = rBody.velocity.x;

        if (velocityMagnitude < 0)
            velocityMagnitude = -velocityMagnitude;

        // A crouch ends as soon as horizontal speed exceeds 0.5.
        if (isSit)
            isSit = velocityMagnitude <= 0.5f;

        if (velocityMagnitude < 0)
            velocityMagnitude = -velocityMagnitude;

        if (CurrentWeapon != null)
        {
            if (!isRunOut)
            {
                if(Target != null)
				{
                    // Scale x of 1 faces negative x and -1 faces positive x. Walking back means
                    // moving faster than 0.1 away from the faced side; for example, a target on
                    // the left with velocity.x at 2 sets isWalkBack.
                    if (Target.transform.position.x < transform.position.x)
                    {
                        transform.localScale = new Vector2(1, 1);
                        isWalkBack = rBody.velocity.x > 0.1f;
                    }

                    else if (Target.transform.position.x > transform.position.x)
                    {
                        transform.localScale = new Vector2(-1, 1);
                        isWalkBack = rBody.velocity.x < -0.1f;
                    }
                }
            }
            else
            {
                // While running away the bot faces its direction of travel; speeds within ±0.1
                // keep the current facing.
                if (rBody.velocity.x > 0.1f)
                {
                    transform.localScale = new Vector2(-1, 1);
                }

                else if (rBody.velocity.x < -0.1f)
                {
                    transform.localScale = new Vector2(1, 1);
                }
                isWalkBack = false;
            }
        }
        else
        {
            // Unarmed bots face where they move and never count as walking back.
            if (rBody.velocity.x > 0.1f)
            {
                transform.localScale = new Vector2(-1, 1);
            }

            else if (rBody.velocity.x < -0.1f)
            {
                transform.localScale = new Vector2(1, 1);
            }
            isWalkBack = false;
        }
    }

    private void Ai_Manager()
    {
        if (waitAnimShoot > 0)
            waitAnimShoot -= Time.deltaTime;

        if (Target != null)
        {
            if (Target == TargetEnemy)
            {
                // The enemy's weapon type comes from the player's numberTypeWeapon or the other
                // bot's typeWeapon. Each case below gives the same actions for a given own
                // typeWeapon, so only the bot's own type changes its behaviour.
                typeWeaponEnemy = TargetEnemy == PlayerObj ? TargetEnemy.GetComponent<PlayerController>().numberTypeWeapon : TargetEnemy.GetComponent<EnemyController>().typeWeapon;

                switch (typeWeaponEnemy)
                {
                    case 0:
                        switch (typeWeapon)
                        {
                            case 0:
                                // Melee: close in, and attack within 0.8 units when holding a
                                // weapon or 0.7 when bare-handed.
                                Approach(true); 
                                isAttack = CurrentWeapon != null ? Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.8f : Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.7f;
                                break;
                            case 1:
                                // Ranged: attack within 15 units and close in beyond 15, while
                                // RunBack retreats inside 10. The bot therefore tends to hold 10
                                // to 15 units away. At exactly 15 it neither attacks nor
                                // approaches.
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                            case 2:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                        }
                        break;
                    case 1:
                        switch (typeWeapon)
                        {
                            case 0:
                                print("Attack");
                                Approach(true);
                                isAttack = CurrentWeapon != null ? Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.8f : Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.7f;
                                break;
                            case 1:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                            case 2:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                        }
                        break;
                    case 2:
                        switch (typeWeapon)
                        {
                            case 0:
                                Approach(true);
                                isAttack = CurrentWeapon != null ? Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.8f : Vector2.Distance(transform.position, TargetEnemy.transform.position) < 0.7f;
                                break;
                            case 1:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                            case 2:
                                isAttack = Vector2.Distance(transform.position, TargetEnemy.transform.position) < 15;
                                if (Vector2.Distance(transform.position, TargetEnemy.transform.position) > 15)
                                {
                                    Approach(true);
                                }
                                RunBack();
                                break;
                        }
                        break;
                }
            }
            else if (Target == TargetWeapon)
            {
                // Pickups are approached in attack mode, which walks to them and equips on
                // overlap.
                Approach(true);
            }
        }
        else
        {
            // With no target, the bot stops attacking and runs at full speed toward positive x.
            isAttack = false;
            rBody.velocity = new Vector2(MaxMoveSpeed, rBody.velocity.y);
            isWalkBack = false;
        }
    }

    /// <summary>
    /// Within 10 units of TargetEnemy, sets full speed toward its side. TargetEnemy must be
    /// non-null.
    /// </summary>
    private void EscapeManager()
    {
        if (Vector2.Distance(transform.position, TargetEnemy.transform.position) < 10f)
        {
            float dir = TargetEnemy.transform.position.x - transform.position.x;

            if (dir < 0)
            {
                dir = -1;
            }
            else
            {
                dir = 1;
            }

            rBody.velocity = new Vector2(MaxMoveSpeed * dir, rBody.velocity.y);
        }
    }

    private void AttackManager()
    {
        if (isAttack)
		{
            // OnlySit makes the crouch or jump happen once per attack start rather than on every
            // frame.
            if (OnlySit)
			{
                SitAndJump(typeMoved);

                OnlySit = false;
			}


            // dir is positive when the enemy is on the left, matching scale 1 facing negative x.
            // This needs TargetEnemy while isAttack is set, which RemoveTarget keeps by clearing
            // both together.
            float dir = transform.position.x - TargetEnemy.transform.position.x;

            if (dir < 0)
            {
                dir = -1;
            }
            else
            {
                dir = 1;
            }

            if (new Vector2(transform.localScale.x, transform.localScale.y) != new Vector2(dir, 1))
            {
                transform.localScale = new Vector2(dir, 1);
            }
        }
        else
		{
            OnlySit = true;

            // A fresh 0 to 2 manoeuvre is rolled on each idle frame for the next attack start.
            typeMoved = Random.Range(0, 3);

            // Reloading happens only while not attacking and when the case count is at or below
            // zero.
            if (CurrentWeapon != null && CurrentWeapon.AmmoCaseCount <= 0)
            {
                CurrentWeapon.ReloadWeapon();
            }
        }
        // Shoot runs every frame so its timers tick and a false argument can stop ranged fire.
        Shoot(isAttack);
    }

    private void SitAndJump(int type)
	{
        switch(type)
		{
            case 1:

                // Type 1 halts and crouches; MovementManager ends the crouch once speed rises
                // above 0.5.
                rBody.velocity = Vector2.zero;

                if (!isSit)
                {
                    isSit = true;
                }
                break;
            case 2:
                // Type 2 counts timerJump down by one frame's deltaTime per call. Once it is at or
                // below zero and isGround is set, every call adds an 800-unit upward force.
                if (timerJump > 0)
                    timerJump -= Time.deltaTime;
                else if (isGround)
                    rBody.AddForce(new Vector2(0, 800));
                break;
		}
	}

    /// <summary>
    /// Within 10 units of Target, sets full speed away from it; beyond 10 the velocity is left
    /// alone. Example: target at x 3 and bot at x 0 gives velocity.x = -MaxMoveSpeed. Target must
    /// be non-null.
    /// </summary>
    private void RunBack()
    {
        if (Vector2.Distance(transform.position, Target.transform.position) < 10f)
        {
            float dir = Target.transform.position.x - transform.position.x;

            if (dir < 0)
            {
                dir = -1;
            }
            else
            {
                dir = 1;
            }

            rBody.velocity = new Vector2(MaxMoveSpeed * -dir, rBody.velocity.y);
            isRunOut = false;
        }
    }

    /// <summary>
    /// With attackMode false the bot flees and sets isRunOut. With true it heads toward Target,
    /// equipping a pickup once DetectWeaponManager reports overlap. Toward an enemy it stops
    /// setting velocity once isAttack is set, so the body keeps its previous velocity.
    /// </summary>
    private void Approach(bool attackMode)
    {
        if (!attackMode)
        {
            float dir = Target.transform.position.x - transform.position.x;

            if (dir < 0)
            {
                dir = -1;
            }
            else
            {
                dir = 1;
            }

            rBody.velocity = new Vector2(MaxMoveSpeed * -dir, rBody.velocity.y);
            isRunOut = true;
        }
        else if (attackMode == true)
        {
            if (Target == TargetWeapon)
            {
                if (!isWeapon)
                {
                    float dir = Target.transform.position.x - transform.position.x;

                    if (dir < 0)
                    {
                        dir = -1;
                    }
                    else
                    {
                        dir = 1;
                    }

                    rBody.velocity = new Vector2(MaxMoveSpeed * dir, rBody.velocity.y);
                }
                else
                {
                    EquipObj(TargetWeapon);
                }
            }
            else if (Target == TargetEnemy)
            {
                float dir = Target.transform.position.x - transform.position.x;

                if (dir < 0)
                {
                    dir = -1;
                }
                else
                {
                    dir = 1;
                }

                if (!isAttack)
                {
                    rBody.velocity = new Vector2(MaxMoveSpeed * dir, rBody.velocity.y);
                }
                isRunOut = false;
            }
        }
    }
    /// <summary>
    /// ChangeWeapon runs first so typeWeapon becomes the pickup's type and Weapons[typeWeapon]
    /// names the right slot. The held model is found by the pickup's name, so a name missing from
    /// AllWeapons gives null here.
    /// </summary>
    private void EquipObj(GameObject obj)
    {
        ChangeWeapon(obj.GetComponent<WeaponManager>().WeaponType);

        GameObject newWeaponObj = AllWeapons.Find(x => x.name == obj.name);
        Weapons[typeWeapon] = newWeaponObj;
        newWeaponObj.SetActive(true);
        if (CurrentWeapon != null)
            CurrentWeapon.gameObject.SetActive(false);
        CurrentWeapon = newWeaponObj.GetComponent<WeaponManager>();
        // Removing the pickup from the shared list before destroying it lets other bots'
        // RemoveTarget release it. Clearing both targets forces a fresh choice next frame.
        gManager.AllWeapons.Remove(obj);
        Destroy(obj);
        TargetWeapon = null;
        Target = null;
    }

    /// <summary>
    /// Switching to a different slot shows the outgoing weapon's copy on its bag (BagHandle,
    /// BagPistol or BagMashinegun for slots 0, 1, 2), matched by child name. Keeping the same slot,
    /// or leaving an empty one, shows nothing. typeWeapon is written last because the switch reads
    /// its old value.
    /// </summary>
    public void ChangeWeapon(int number)
    {
        switch (typeWeapon)
        {
            case 0:
                if (typeWeapon != number && Weapons[0] != null)
                {
                    for (int i = 0; i < BagHandle.childCount; i++)
                    {
                        if (BagHandle.GetChild(i).name == Weapons[0].name)
                        {
                            BagHandle.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                }
                break;
            case 1:
                if (typeWeapon != number && Weapons[1] != null)
                {
                    for (int i = 0; i < BagPistol.childCount; i++)
                    {
                        if (BagPistol.GetChild(i).name == Weapons[1].name)
                        {
                            BagPistol.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                }
                break;
            case 2:
                if (typeWeapon != number && Weapons[2] != null)
                {
                    for (int i = 0; i < BagMashinegun.childCount; i++)
                    {
                        if (BagMashinegun.GetChild(i).name == Weapons[2].name)
                        {
                            BagMashinegun.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                }
                break;
        }
        typeWeapon = number;
    }

    private void Shoot(bool start)
    {
        // Nothing happens in the air, and the timers below pause too.
        if (!isGround)
            return;

        // Attempts are spaced by a random delay of 0 to 1.5 seconds, so both firing and StopShoot
        // can lag by up to 1.5 seconds.
        if (randomShootDelay <= 0)
        {
            if (CurrentWeapon != null)
            {
                if (typeWeapon != 0)
                {
                    if (start)
                    {
                        CurrentWeapon.Shoot();
                    }
                    else
                    {
                        CurrentWeapon.StopShoot();
                    }
                }
                else
                {
                    // A melee weapon plays its swing animation with a 0.5-second cooldown.
                    if(start && timeHit <= 0)
                    {
                        anim.Play("Hit weapon");
                        timeHit = 0.5f;
                    }
                }
            }
            else
            {
                // Bare hands act only within 4 units; a hit also sets waitAnimShoot to 2 seconds
                // for the animator.
                if (start && Vector2.Distance(transform.position, TargetEnemy.transform.position) < 4f && timeHit <= 0)
                {
                    anim.Play("Hit");
                    waitAnimShoot = 2;
                    timeHit = 0.45f;
                }
            }
            randomShootDelay = Random.Range(0f, 1.5f);
        }
        else
        {
            randomShootDelay -= Time.deltaTime;
        }

        if (timeHit > 0)
            timeHit -= Time.deltaTime;
    }

    private void ShootEffect()
    {
        if (typeWeapon != 0)
        {
            // Quaternion.identity.z is 0, so the z angle is the integer spread Random.Range(-2,
            // 2): -2, -1, 0 or 1 degrees. The prefab choice depends on the weapon object being
            // named "Shotgun".
            GameObject bullet = Instantiate(CurrentWeapon.name == "Shotgun" ? BulletShotgun : Bullet, CurrentWeapon.Firepos.position, Quaternion.Euler(0, 0, Quaternion.identity.z + Random.Range(-2, 2)));

            if (CurrentWeapon.name == "Shotgun")
            {
                // Shotgun projectiles take the bot's facing as their x scale and a damage value
                // rolled between CurrentWeapon.Damage[0] and Damage[1].
                bullet.transform.localScale = new Vector2(transform.localScale.x > 0 ? 1 : -1, bullet.transform.localScale.y);
                bullet.GetComponent<Bullet_Shotgun>().Damage = Random.Range(CurrentWeapon.Damage[0], CurrentWeapon.Damage[1]);
            }
            else
            {
                // Other bullets fly at 30 units per second, along negative right when scale x is
                // positive, matching scale 1 facing negative x.
                bullet.GetComponent<Rigidbody2D>().velocity = transform.localScale.x > 0 ? -bullet.transform.right * 30 : bullet.transform.right * 30;
                bullet.GetComponent<BulletManager>().Damage = Random.Range(CurrentWeapon.Damage[0], CurrentWeapon.Damage[1]);
            }

            // Bullets live 0.5 seconds, so at 30 units per second they cover about 15 units, the
            // same as the ranged attack distance.
            Destroy(bullet, 0.5f);

            CurrentWeapon.GetComponent<AudioSource>().Play();
            // Setting the first child sprite to opaque white starts the flash that
            // MuzzleFlashManager then fades.
            CurrentWeapon.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;

            waitAnimShoot = 1.5f;

        }
        else
        {
            StartCoroutine(HitCorountine());
        }
    }

    /// <summary>
    /// Keeps a hitbox live for 0.4 seconds. Which one depends on whether a weapon is held when the
    /// coroutine starts.
    /// </summary>
    IEnumerator HitCorountine()
    {
        if (CurrentWeapon == null)
        {
            HitCollider.enabled = true;

            yield return new WaitForSeconds(0.4f);

            HitCollider.enabled = false;
        }
        else
        {
            HitWeaponCollider.enabled = true;

            yield return new WaitForSeconds(0.4f);

            HitWeaponCollider.enabled = false;
        }
    }

    private void MuzzleFlashManager()
    {
        // Slot 0 returns early, so melee weapons need no flash child.
        if (typeWeapon == 0)
            return;

        GameObject flash = CurrentWeapon.transform.GetChild(0).gameObject;

        if (flash.GetComponent<SpriteRenderer>().color.a > 0)
        {
            // The Lerp factor deltaTime*40 removes most of the alpha each frame. At 60 fps t is
            // about 0.67, so alpha 1 becomes 0.33, then 0.11. At 40 fps or slower t reaches 1 and
            // the flash vanishes in one frame, since Color.Lerp clamps t.
            flash.GetComponent<SpriteRenderer>().color = Color.Lerp(flash.GetComponent<SpriteRenderer>().color, new Color(1, 1, 1, 0), Time.deltaTime * 40);
        }
    }

    /// <summary>
    /// For each selected active mission id, increments GlobalData.MissionValue and saves it to
    /// PlayerPrefs under "MissionValue" plus the id; for example, id 9 saves to "MissionValue9".
    /// </summary>
    private void MissionChecker()
    {
        for (int i = 0; i < GlobalData.SelectedActiveMission.Count; i++)
        {
            // Ids 0 to 2 count any player kill. Ids 8 to 11 and 13 count kills only while the
            // player's weapon object has a given name, and 12 counts bare-handed kills. Other ids
            // are ignored.
            switch (GlobalData.SelectedActiveMission[i])
            {
                case 0:
                    GlobalData.MissionValue[0]++;
                    PlayerPrefs.SetInt("MissionValue" + 0, GlobalData.MissionValue[0]);
                    print("Mission 0: " + GlobalData.MissionValue[0]);

                    break;
                case 1:
                    GlobalData.MissionValue[1]++;
                    PlayerPrefs.SetInt("MissionValue" + 1, GlobalData.MissionValue[1]);
                    print("Mission 1: " + GlobalData.MissionValue[1]);

                    break;
                case 2:
                    GlobalData.MissionValue[2]++;
                    PlayerPrefs.SetInt("MissionValue" + 2, GlobalData.MissionValue[2]);
                    print("Mission 2: " + GlobalData.MissionValue[2]);

                    break;
                case 8:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
					{
                        if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Pistol")
                        {
                            GlobalData.MissionValue[8]++;
                            PlayerPrefs.SetInt("MissionValue" + 8, GlobalData.MissionValue[8]);
                            print("Mission 8: " + GlobalData.MissionValue[8]);
                        }
                    }
                    break;
                case 9:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
					{
						if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Shotgun")
						{
							GlobalData.MissionValue[9]++;
							PlayerPrefs.SetInt("MissionValue" + 9, GlobalData.MissionValue[9]);
							print("Mission 9: " + GlobalData.MissionValue[9]);
						}
					}
					break;
                case 10:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
					{
						if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Ak47")
						{
							GlobalData.MissionValue[10]++;
							PlayerPrefs.SetInt("MissionValue" + 10, GlobalData.MissionValue[10]);
							print("Mission 10: " + GlobalData.MissionValue[10]);
						}
					}
					break;
                case 11:
                    if(PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
					{
						if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Sniper")
						{
							GlobalData.MissionValue[11]++;
							PlayerPrefs.SetInt("MissionValue" + 11, GlobalData.MissionValue[11]);
							print("Mission 11: " + GlobalData.MissionValue[11]);
						}
					}
					break;
                case 12:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon == null)
                    {
                        GlobalData.MissionValue[12]++;
                        PlayerPrefs.SetInt("MissionValue" + 12, GlobalData.MissionValue[12]);
                        print("Mission 12: " + GlobalData.MissionValue[12]);
                    }
                    break;
                case 13:
                    if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon != null)
					{
						if (PlayerObj.GetComponent<PlayerController>().CurrentWeapon.name == "Bat")
						{
							GlobalData.MissionValue[13]++;
							PlayerPrefs.SetInt("MissionValue" + 13, GlobalData.MissionValue[13]);
							print("Mission 13: " + GlobalData.MissionValue[13]);
						}
					}
					break;
            }
        }
    }
}
