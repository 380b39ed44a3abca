/*
 * On a 2D trigger contact, skips colliders that share this object's rigidbody. For a collider
 * tagged Enemy or Player, it then passes Damage and a side of 1 or -1 to that object's
 * EnemyController or PlayerController.
 */
using UnityEngine;

public class HitManager : MonoBehaviour
{
    public int Damage;
    public bool isPlayer;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.attachedRigidbody == GetComponent<Collider2D>().attachedRigidbody)
        {
            return;
        }
        // For example, with this object at x 2 and the target at x 5, 2 - 5 = -3 gives 1; an equal
        // x gives -1.
        float number = transform.position.x - col.transform.position.x;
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
            col.gameObject.GetComponent<EnemyController>().Damage(Damage, number, transform.position, isPlayer);
        }
        else if (col.CompareTag("Player"))
        {
            col.gameObject.GetComponent<PlayerController>().Damage(Damage, number, transform.position);
        }
    }
}
