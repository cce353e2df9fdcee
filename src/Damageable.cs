/// <summary>
/// What a projectile can hurt: the enemies, the barrier and the bubble.
/// </summary>
public interface Damageable
{
    public void TakeDamage(int damageAmount);
}
