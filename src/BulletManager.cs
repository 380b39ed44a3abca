/*
 * Deals this projectile's damage to an enemy or player it touches and then destroys the
 * projectile; any other collider is passed through.
 */
using UnityEngine;

public class BulletManager : MonoBehaviour
{
    public int Damage;
    public bool isPlayer;
    Vector2 startPos;
    void Start()
    {
        startPos = transform.position;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // The knockback sign is taken from the spawn point, not the current position. For example,
        // start x 2 and target x 5 give -3, so the sign is 1; an equal x gives -1.
        float number = startPos.x - col.transform.position.x;
        if (number < 0)
        {
            number = 1;
        }
        else
        {
            number = -1;
        }
        if (col.CompareTag("Enemy"))
        {
            col.gameObject.GetComponent<EnemyController>().Damage(Damage, number, transform.position,isPlayer);
            
        }
        else if (col.CompareTag("Player"))
        {
            col.gameObject.GetComponent<PlayerController>().Damage(Damage, number, transform.position);
           
        }
        if (col.CompareTag("Enemy") || col.CompareTag("Player"))
        {
            Destroy(gameObject);
        }
        
    }
}
