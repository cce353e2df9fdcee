/*
 * Ends a match once: IniciarResultado ignores repeat calls, then a coroutine locks the game UI,
 * disables navigation, lowers the music and fades in the victory or defeat screen, pausing the
 * game when that fade ends. It then counts loadMenuDelay down on the chosen screen and, once
 * BlackScreen calls back, restores the time scale and loads menuScene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class ResultadoDeJuego : MonoBehaviour
{
    public static ResultadoDeJuego instance;

    public UnityEvent AlGanarJuego, AlPerderJuego;

    [Scene]
    [SerializeField]
    int menuScene;

    public float loadMenuDelay;

    public CanvasGroup pantallaVictoria, pantallaDerrota;
    public TMPro.TMP_Text contadorMenuTexto;

    bool mostrandoResultado;

    void Awake()
    {
        instance = this;
        mostrandoResultado = false;
    }

    public void IniciarResultado(bool ganarJuego)
    {
        if (mostrandoResultado)
        {
            // A second result, such as the countdown finishing after the player has died, is
            // logged and dropped.
            Debug.LogWarning("Ya se está mostrando el resultado del juego");
            return;
        }
        StartCoroutine(Resultado(ganarJuego));
    }

    IEnumerator Resultado(bool ganarJuego)
    {
        mostrandoResultado = true;
        GameUIManager.instance.LockGameUI();
        NavigationSystem.instance.isActive = false;
        MusicManager.SetVolume(.125f);

        if (ganarJuego)
        {
            pantallaVictoria.interactable = true;
            pantallaVictoria.blocksRaycasts = true;
            // Moves the countdown text under the chosen screen, so it shows and fades with that
            // CanvasGroup.
            contadorMenuTexto.transform.parent = pantallaVictoria.transform;
            pantallaVictoria.DOFade(1, .5f).SetDelay(.5f)
                .OnComplete(() =>
                {
                    GameUIManager.instance.PauseGame();
                });

            AlGanarJuego?.Invoke();
        }
        else
        {
            pantallaDerrota.interactable = true;
            pantallaDerrota.blocksRaycasts = true;
            contadorMenuTexto.transform.parent = pantallaDerrota.transform;
            pantallaDerrota.DOFade(1, .5f).SetDelay(.5f)
                .OnComplete(() =>
                {
                    GameUIManager.instance.PauseGame();
                });

            AlPerderJuego?.Invoke();
        }

        float loadMenuTimer = loadMenuDelay;
        while (loadMenuTimer > 0)
        {
            // Rounded up, so 2.4 seconds left shows 3.
            contadorMenuTexto.text = "Regresando al menu en " + Mathf.CeilToInt(loadMenuTimer) + "...";

            // Unscaled time keeps the countdown running whatever Time.timeScale the pause leaves.
            loadMenuTimer -= Time.unscaledDeltaTime;
            yield return null;
        }
        GameUIManager.instance.BlackScreen(1, () =>
        {
            // Time.timeScale persists across scene loads, so it is reset before the menu loads.
            Time.timeScale = 1;
            UnityEngine.SceneManagement.SceneManager.LoadScene(menuScene);
        }, true);
    }
}
