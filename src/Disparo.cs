/*
 * Spawns a projectile at puntoDeDisparo, hands it the Personaje on this object and damageAmount,
 * then sets its velocity. The shot aims at objetivoDisparo when one is set, and otherwise flies
 * straight left or right by mirandoDerecha.
 */
using UnityEngine;
using UnityEngine.Events;

public class Disparo : MonoBehaviour
{
    public GameObject proyectilPrefab;
    public Transform puntoDeDisparo;
    public Transform objetivoDisparo;
    public float velocidadProyectil = 10f;
    public int damageAmount = 5;
    public bool mirandoDerecha = true;

    public UnityEvent AlDisparar;

    Personaje owner;

    void Awake()
    {
        // Null if this object has no Personaje; it is passed to the projectile unchanged.
        owner = GetComponent<Personaje>();
    }

    public void Disparar()
    {
        var proyectil = Instantiate(proyectilPrefab, puntoDeDisparo.position, puntoDeDisparo.rotation).GetComponent<Proyectil>();
        proyectil.SetProyectil(owner, damageAmount);
        Rigidbody2D rb = proyectil.GetComponent<Rigidbody2D>();

        if (rb != null)
        {
            if(objetivoDisparo == null)
            {
                if (mirandoDerecha)
                {
                    rb.linearVelocity = Vector2.right * velocidadProyectil;
                }
                else
                {
                    rb.linearVelocity = Vector2.left * velocidadProyectil;
                }
            }
            else
            {
                // A target offset of (3, 4) gives direction (0.6, 0.8) and, at speed 10, velocity
                // (6, 8).
                Vector2 direccion = (objetivoDisparo.position - puntoDeDisparo.position).normalized;
                rb.linearVelocity = direccion * velocidadProyectil;
            }

            // Raised only when the projectile has a Rigidbody2D.
            AlDisparar?.Invoke();
        }
    }
}
