/*
 * Survival countdown: while juegoTerminado is false, each frame subtracts the frame time and shows
 * the seconds rounded up. On reaching zero it clamps, sets juegoTerminado so updates stop, and
 * asks ResultadoDeJuego for a win.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContadorVictoria : MonoBehaviour
{
    public static ContadorVictoria instance;

    public float tiempoRestante = 30;
    public TMPro.TMP_Text textoContador;
    public bool juegoTerminado;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!juegoTerminado)
        {
            ActualizarContador();
        }
    }

    void ActualizarContador()
    {
        tiempoRestante -= Time.deltaTime;
        // Rounded up, so 29.3 seconds left shows "30".
        textoContador.text = Mathf.CeilToInt(tiempoRestante).ToString();

        if (tiempoRestante <= 0)
        {
            tiempoRestante = 0;
            JuegoGanado();
        }
    }

    void JuegoGanado()
    {
        juegoTerminado = true;
        ResultadoDeJuego.instance.IniciarResultado(true);
    }
}
