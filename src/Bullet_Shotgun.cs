/*
 * On start, spawns five half-size pellets, each tilted by a random whole angle from -5 to 4
 * degrees, flying at speed 30 and destroyed after 0.35 seconds.
 */
using UnityEngine;

public class Bullet_Shotgun : MonoBehaviour
{
    public GameObject Bullet;
    public bool isPlayer;
    public int Damage;
    private void Start()
    {
        for(int i = 0; i < 5; i++)
        {
            GameObject B = Instantiate(Bullet, transform.position, Quaternion.Euler(0, 0, Quaternion.identity.z + Random.Range(-5, 5)));
            // A positive x scale fires along the pellet's left; otherwise it fires along its
            // right.
            B.GetComponent<Rigidbody2D>().velocity = transform.localScale.x > 0 ? -B.transform.right * 30 : B.transform.right * 30;
            B.GetComponent<BulletManager>().Damage = Damage;
            if (i == 0)
            {
                // Only the first pellet gets isPlayer; the others keep the prefab's value.
                B.GetComponent<BulletManager>().isPlayer = isPlayer;
            }
            B.transform.localScale = B.transform.localScale * 0.5f;
            Destroy(B, 0.35f);
        }
    }
}
