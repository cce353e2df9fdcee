using UnityEngine;

public class Proyectil : MonoBehaviour
{
    Personaje owner;
    int damage;
    bool impactado;

    /// <summary>
    /// Keeps the shooter, whose side decides what the shot can hurt, and the damage it deals.
    /// </summary>
    public void SetProyectil(Personaje owner, int damage)
    {
        this.owner = owner;
        this.damage = damage;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Damageable objetivo = other.GetComponent<Damageable>();
        if (impactado || objetivo == null)
            return;

        // An enemy's shot hurts what is not an enemy (the bubble, the barrier); a player's shot
        // hurts enemies. It passes through its own side, its shooter included.
        Personaje personaje = other.GetComponent<Personaje>();
        bool esEnemigo = personaje != null && personaje.IsEnemy();
        if (esEnemigo == owner.IsEnemy())
            return;

        impactado = true;
        objetivo.TakeDamage(damage);
        Destroy(gameObject);
    }
}
