/*
 * Enemy that walks horizontally toward objetivo and, once within its shooting distance, stops and
 * fires at a set interval. Health changes only through TakeDamage, which destroys the object at
 * zero, and a static list tracks live instances from OnEnable to OnDestroy.
 */
using JetBrains.Annotations;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MovimientoEnemigo : MonoBehaviour, Personaje, Damageable
{
    public static List<MovimientoEnemigo> instances = new List<MovimientoEnemigo>();

    [ProgressBar("Health", 100, EColor.Red)]
    public int health = 100;
    public float velocidad = 3f;

    public Transform objetivo;
    public float frecuenciaDisparo = 1f;
    public float distanciaDeDisparo = 10f;
    public Disparo disparo;

    public UnityEvent AlRecibirDanio;

    Vector3 direccion;
    Rigidbody2D rb;

    float disparoTimer;
    float variacionDistancia;

    bool listoParaDisparar;

    Animator enemigoAnimaciones;
    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        enemigoAnimaciones = GetComponent<Animator>();
        // Random.value is 0..1, so this spans -1.5..1.5 and spreads stop distances around
        // distanciaDeDisparo, for example 8.5 to 11.5 for a distance of 10.
        variacionDistancia = (-.5f + Random.value) * 3;
    }
    void OnEnable()
    {
        instances.Add(this);
    }
    void OnDestroy()
    {
        instances.Remove(this);
    }

    void FixedUpdate()
    {
        MoverHaciaObjetivo();
    }

    void MoverHaciaObjetivo()
    {
        if (objetivo != null && rb != null)
        {
            listoParaDisparar = Vector2.Distance(objetivo.position, transform.position) < distanciaDeDisparo + variacionDistancia;

            if (listoParaDisparar)
            {
                enemigoAnimaciones.SetBool("caminando", false);
                enemigoAnimaciones.SetBool("atacando", true);
                // Stops in range, keeping vertical velocity, so it does not walk on past the target.
                rb.linearVelocity = new Vector2(0, rb.linearVelocity.y);
                // disparoTimer starts at 0, so the first shot comes on the second physics step in
                // range; after each shot it counts down frecuenciaDisparo seconds.
                if (disparoTimer < 0)
                {
                    disparo.Disparar();
                    disparoTimer = frecuenciaDisparo;
                }
                disparoTimer -= Time.fixedDeltaTime;
            }
            else
            {
                enemigoAnimaciones.SetBool("atacando", false);
                enemigoAnimaciones.SetBool("caminando", true);

                // Speed is scaled by fixedDeltaTime, so velocidad 100 at a 0.02 step gives 2 units
                // per second. The x part comes from the full normalized vector, so a target higher
                // or lower slows the horizontal approach.
                direccion = (objetivo.position - transform.position).normalized * velocidad * Time.fixedDeltaTime;
                direccion.y = 0;
                rb.linearVelocity = new Vector2(direccion.x, rb.linearVelocity.y);

                if(direccion.x > 0)
                {
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else if(direccion.x < 0)
                {
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                
                
            }
        }
    }

    public void SetTarget(Transform target)
    {
        objetivo = target;
        // Also aims the shots, so Disparo fires toward the target instead of straight sideways.
        disparo.objetivoDisparo = target;
    }

    public bool IsEnemy()
    {
        return true;
    }

    public void TakeDamage(int damageAmount)
    {
        // Health 30 hit for 40 gives 0 and triggers Kill.
        health = Mathf.Clamp(health - damageAmount, 0, 100);
        AlRecibirDanio?.Invoke();
        if (health <= 0)
        {
            Kill();
        }
    }

    void Kill() { 
        Destroy(gameObject);
    }
}
