/*
 * A Damageable that loses no health; each hit only raises AlRecibirDaño.
 */
using UnityEngine;
using UnityEngine.Events;

public class BarreraProtectora : MonoBehaviour, Damageable
{
    public UnityEvent AlRecibirDaño;

    public void TakeDamage(int damageAmount)
    {
        AlRecibirDaño?.Invoke();
    }
}
