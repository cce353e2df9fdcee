/*
 * Player health shown on barraDeVida: TakeDamage forwards to TomarDaño, which subtracts, updates
 * the bar and raises AlRecibirDaño. At zero or below it clamps health to 0 and reports a defeat.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VidaPersonaje : MonoBehaviour, Damageable
{
    public int vidaMaxima = 100;
    public int vidaActual;

    public Slider barraDeVida;

    public UnityEvent AlRecibirDaño;

    bool juegoTerminado;


    void Start()
    {
        vidaActual = vidaMaxima;
        barraDeVida.maxValue = vidaMaxima;
        barraDeVida.value = vidaActual;
    }

    public void TakeDamage(int damageAmount)
    {
        TomarDaño(damageAmount);
    }

    public void TomarDaño(int cantidad)
    {
        // Set by Morir, so after death further hits change nothing and the defeat is reported
        // once.
        if (juegoTerminado) return;

        vidaActual -= cantidad;
        barraDeVida.value = vidaActual;

        AlRecibirDaño?.Invoke();

        if (vidaActual <= 0)
        {
            vidaActual = 0;
            Morir();
        }
    }

    void Morir()
    {
        juegoTerminado = true;
        ResultadoDeJuego.instance.IniciarResultado(false);
    }
}
