/*
 * Keeps a weapon's magazine, reserve ammunition, fire delay and reload state, and drives its
 * animator. Each frame, Update counts down the shot and reload timers. When a reload's timer runs
 * out, it moves rounds from AmmoCount into the magazine. While a player weapon reloads, a panel
 * under the player's Canvas shows the remaining time and a fill bar. Shoot plays the animation for
 * WeaponType 1 or 2, spends one round and restarts the delay, or starts a reload when the magazine
 * is empty. For non-automatic weapons, isShoot blocks further shots until StopShoot is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponManager : MonoBehaviour
{
	//Weapins Type: 0-nothing	1- Pistol 	2- Avtomat
	[Header("Weapon Property")]
	public int			WeaponType;
	public int[]		Damage;
	public float		ShootDelay;
	public int			MaxAmmoCase;
	public int			AmmoCaseCount;
	public bool			isAvtomatic;
	public int			CritChance;
	public float		ReloadDelay;
	public Transform	Firepos;

	public PlayerController pController;

	[HideInInspector]public bool Velocity;
	public		bool		isEqipid;

	[Header("Other")]
	public 		Animator	anim;
	public 		int			AmmoCount;

	public		bool		isShoot;
	public		bool		isReload;
	public		bool		isPlayerWeapon;
	float		_timeShoot;
	float		_reloadTime;
	GameObject	panelReload;

	void Awake()
	{
		// Only weapons that start unequipped are added to GameManager's AllWeapons list.
		if (!isEqipid) {
			FindObjectOfType<GameManager> ().AllWeapons.Add (gameObject);
		}
	}

	void Update()
	{
		UpdateManager ();
		ReloadUpdate();
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Floor")
		{
			// A weapon touching Floor becomes static with a trigger collider, so it stays where it
			// landed.
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
			GetComponent<Collider2D>().isTrigger = true;
		}
	}

	void UpdateManager()
	{
		// Timers only count while positive, so they stop at or just below zero.
		if (_timeShoot > 0) {
			_timeShoot -= Time.deltaTime;
		}

		if (_reloadTime > 0) {
			_reloadTime -= Time.deltaTime;
		}
	}

	public void Shoot()
	{
		if (WeaponType != 0) {
			if (AmmoCaseCount > 0) {
				if (isAvtomatic) {
					if (!isShoot && _timeShoot <= 0)
						switch (WeaponType) {
						case 1:
							if (!Velocity) {
								anim.Play ("pistol Shoot");
							} else {
								anim.Play ("pistol Shoot run");
							}
							AmmoCaseCount = AmmoCaseCount - 1;
						_timeShoot = ShootDelay;
							break;
						case 2:
							if (!Velocity) {
								anim.Play ("avtomat Shoot");
							} else {
								anim.Play ("avtomat Shoot run");
							}
							AmmoCaseCount = AmmoCaseCount - 1;
						_timeShoot = ShootDelay;
							break;
						}
				} else {
					if (!isShoot && _timeShoot <= 0)
						switch (WeaponType) {
						case 1:
							if (!Velocity) {
								anim.Play ("pistol Shoot");
							} else {
								anim.Play ("pistol Shoot run");
							}
							AmmoCaseCount = AmmoCaseCount - 1;
						_timeShoot = ShootDelay;
							isShoot = true;
							break;
						case 2:
							if (!Velocity) {
								anim.Play ("avtomat Shoot");
							} else {
								anim.Play ("avtomat Shoot run");
							}
							AmmoCaseCount = AmmoCaseCount - 1;
						_timeShoot = ShootDelay;
							isShoot = true;
							break;
						}
				}
			} else {
				ReloadWeapon ();
			}
		}
	}

	public void StopShoot()
	{
		if (isShoot)
		{
			isShoot = false;
		}
	}

	public void ReloadWeapon()
	{
		// A reload starts only once the shot delay has passed and reserve ammunition remains.
		if (_timeShoot <= 0) {
			if (AmmoCount > 0) {
				StartReload (ReloadDelay);
			}
		}
	}

	void StartReload(float timeReload)
	{
		// Calls made during a reload are ignored, so repeated empty-magazine shots don't restart
		// the timer.
		if (!isReload) {
			anim.Play ("Reload");
			isReload = true;
			_reloadTime = timeReload;
		}
	}

	void ReloadUpdate()
	{
		if (isReload) {
			if (isPlayerWeapon) {
				panelReload = pController.transform.Find("Canvas").GetChild (1).gameObject;
				panelReload.SetActive (true);
				panelReload.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Text> ().text = _reloadTime.ToString ("0.0");
				// Fill is remaining time over ReloadDelay. For example, 0.5 s left of a 2 s reload
				// gives 0.25.
				panelReload.transform.GetChild (0).GetComponent<Image> ().fillAmount = ((1 / ReloadDelay) * _reloadTime);
			}
			if (_reloadTime <= 0) {
				// The reserve covers the missing rounds, so only those are taken. For example,
				// magazine 3 of 10 with reserve 25 leaves reserve 18, with reserve 8 leaves 1.
				if (AmmoCount >= MaxAmmoCase - AmmoCaseCount) {
					AmmoCount -= (MaxAmmoCase - AmmoCaseCount);
					AmmoCaseCount = MaxAmmoCase;
				} else {
					// A smaller reserve is added whole. For example, magazine 3 plus reserve 6
					// gives 9.
					AmmoCaseCount += AmmoCount;
					AmmoCount = 0;
				}
				EndReload ();
				isReload = false;
			}
		}
	}

	/// <summary>
	/// Hides and resets the panel, clears the timer, and returns the animator to the idle clip for
	/// the weapon type.
	/// </summary>
	public void EndReload()
	{
		if (panelReload != null) {
			panelReload.SetActive (false);
			panelReload.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Text> ().text = "0";
			panelReload = null;
		}
		isReload = false;
		_reloadTime = 0;
		switch (WeaponType) {
		case 1:
			anim.Play ("pistol");
			break;
		case 2:
			anim.Play ("avtomat");
			break;
		}
	}
}
