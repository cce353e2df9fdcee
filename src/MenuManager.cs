/*
 * Runs the title screen: it fades in from black, pops in the main buttons in sequence, switches
 * between the main menu and its submenus by fading CanvasGroups, and loads the game scene behind a
 * progress bar. The bar mixes real load progress with a timed fake share and is smoothed. The
 * scene is activated only after a second fade to black. Music is started through MusicManager,
 * whose object is created from a prefab when none exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;
using NaughtyAttributes;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance = null;

    [Scene]
    public int gameScene;
    public GameObject musicManagerPrefab;

    [Header("Initial Fade Settings")]
    [SerializeField]
    private CanvasGroup blackScreen;
    [SerializeField]
    private float blackScreenFadeDuration = 1.5f;

    [Header("Main Buttons")]
    [SerializeField]
    private RectTransform playButton;
    [SerializeField]
    private RectTransform creditsButton;
    [SerializeField]
    private RectTransform aboutButton;
    [SerializeField]
    private RectTransform quitButton;
    [SerializeField]
    private Button muteButton;

    [Header("Submenus")]
    [SerializeField]
    private CanvasGroup mainMenu;
    [SerializeField]
    private CanvasGroup creditsMenu;
    [SerializeField]
    private CanvasGroup aboutMenu;

    [Header("Loading Screen")]
    [SerializeField]
    private CanvasGroup loadingScreen;
    [SerializeField]
    private Image loadingBar;

    [SerializeField]
    float menuTransitionDuration = 0.5f;

    public Action<CanvasGroup> OnMenuOpen;

    [SerializeField]
    float extraFakeLoadTime = 2f;


    /// <summary>
    /// Not kept across scene loads; OnDestroy clears the reference so a later menu scene can
    /// register again.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Debug.LogWarning("Multiple instances of MenuManager, destroying conflict");
            Destroy(this.gameObject);
            return;
        }

        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Start()
    {
        InitializeMenus();

        // Killing by the id "blackScreen" stops any running tween tagged with it before this 1 s
        // wait and 2 s fade to clear; the buttons appear only when that fade ends.
        DOTween.Kill("blackScreen");
        blackScreen.alpha = 1f;
        blackScreen.DOFade(0f, 2f).SetDelay(1f).SetId("blackScreen").SetEase(Ease.Linear).OnComplete(() =>
        {
            ShowMainMenu();
        });

        // The mute button gets the same listener either way; the branch only decides whether a
        // MusicManager has to be created first.
        if (MusicManager.instance == null)
        {
            Instantiate(musicManagerPrefab);

            if (muteButton != null)
            {
                muteButton.onClick.AddListener(() =>
                {
                    MusicManager.ToggleMute();
                });
            }
        }
        else
        {
            if (muteButton != null)
            {
                muteButton.onClick.AddListener(() =>
                {
                    MusicManager.ToggleMute();
                });
            }
        }

        if(NavigationSystem.instance != null)
            NavigationSystem.instance.isActive = true;

        MusicManager.PlayMenuMusic();
        MusicManager.SetVolume(0.75f);
    }

    private void InitializeMenus()
    {
        SetMenuState(mainMenu, true);
        SetMenuState(creditsMenu, false);
        SetMenuState(aboutMenu, false);
        SetMenuState(loadingScreen, false);

        ResetButtons();
    }

    private void SetMenuState(CanvasGroup menu, bool isActive)
    {
        menu.alpha = isActive ? 1 : 0;
        menu.interactable = isActive;
        menu.blocksRaycasts = isActive;
    }

    private void ShowMainMenu()
    {
        AnimateButton(playButton, 0.2f);
        AnimateButton(creditsButton, 0.4f);
        AnimateButton(aboutButton, 0.6f);
        AnimateButton(quitButton, 0.8f);
    }

    /// <summary>
    /// Scaling the buttons to zero hides them until ShowMainMenu pops them in 0.2 s apart, each
    /// over 0.5 s with an overshoot ease.
    /// </summary>
    private void ResetButtons()
    {
        playButton.localScale = Vector3.zero;
        creditsButton.localScale = Vector3.zero;
        aboutButton.localScale = Vector3.zero;
        quitButton.localScale = Vector3.zero;
    }

    private void AnimateButton(RectTransform button, float delay)
    {
        button.localScale = Vector3.zero;
        button.DOScale(1f, 0.5f).SetEase(Ease.OutBack).SetDelay(delay);
    }

    public void OpenSubMenu(CanvasGroup menuToOpen)
    {
        // Interaction on the closing menu is cut at once, and the next menu starts fading in only
        // when the fade-out ends, so the two never overlap.
        CloseMenu(mainMenu, () => OpenMenu(menuToOpen));
    }

    public void CloseSubMenu(CanvasGroup menuToClose)
    {
        CloseMenu(menuToClose, () => OpenMenu(mainMenu));
    }

    private void OpenMenu(CanvasGroup menu)
    {
        menu.interactable = true;
        menu.blocksRaycasts = true;
        menu.DOFade(1, menuTransitionDuration).SetEase(Ease.OutCubic);
        OnMenuOpen?.Invoke(menu);
    }

    private void CloseMenu(CanvasGroup menu, TweenCallback onComplete = null)
    {
        menu.interactable = false;
        menu.blocksRaycasts = false;

        if (onComplete != null)
            menu.DOFade(0, menuTransitionDuration).SetEase(Ease.OutCubic).OnComplete(onComplete);
        else
            menu.DOFade(0, menuTransitionDuration).SetEase(Ease.OutCubic);
    }

    public void StartGame()
    {
        StartCoroutine(LoadGameAsync());
    }

    bool loadingGame;

    private IEnumerator LoadGameAsync()
    {
        loadingGame = true;
        // Close Main Menu and Show Loading Screen
        CloseMenu(mainMenu);
        OpenMenu(loadingScreen);
        SetMenuState(creditsMenu, false);
        SetMenuState(aboutMenu, false);

        // Keep track of both real progress and smooth progress
        float realProgress = 0f;
        // Grows by deltaTime / extraFakeLoadTime and is clamped, so it reaches 1 after
        // extraFakeLoadTime seconds: 0.5 after 1 s with the default 2 s.
        float fakeProgress = 0;  // Our fake progress
        float smoothedProgress = 0f; // For visual smoothness
        float smoothedProgressVelocity = 0f; // Velocity for SmoothDamp
        bool almostDone = false; // To trigger the fade-out event once

        loadingBar.fillAmount = 0f; // Reset loading bar

        yield return new WaitForSeconds(0.5f); // Initial delay before loading

        // Preload the target scene asynchronously
        AsyncOperation operation = SceneManager.LoadSceneAsync(gameScene);
        // With activation held back, Unity stops operation.progress at 0.9 and isDone stays false
        // until activation is allowed.
        operation.allowSceneActivation = false; // Prevent scene from activating immediately

        // Loop while waiting for loading to finish or the bar to be nearly full
        while (!operation.isDone && smoothedProgress < 0.99f)
        {
            // Update fake progress to simulate loading over time
            fakeProgress += (Time.deltaTime / extraFakeLoadTime);
            fakeProgress = Mathf.Clamp01(fakeProgress);  // Ensure it stays between 0 and 1

            // The held-back load tops out at 0.9, so the sum tops out at 1.9, and InverseLerp maps
            // it to 0..1; the Lerp from 0 to 1 returns that unchanged. Example: load at 0.9 and
            // fake at 0.5 give 1.4 / 1.9, about 0.74.
            realProgress = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(0f, 1.9f, operation.progress + fakeProgress));

            // Smoothly transition the loading bar's fill amount with SmoothDamp
            smoothedProgress = Mathf.SmoothDamp(smoothedProgress, realProgress, ref smoothedProgressVelocity, 0.1f);
            loadingBar.fillAmount = smoothedProgress;

            // Define the moment to start fading when the bar is almost complete (85%)
            if (smoothedProgress >= 0.85f && !almostDone)
            {
                // At 85% the black screen fades in over 1 s, and only its completion allows
                // activation, so the new scene appears behind a full black screen; almostDone
                // keeps the fade from being restarted each frame.
                blackScreen.DOFade(1f, 1f).OnComplete(() =>
                {
                    operation.allowSceneActivation = true; // Allow scene to activate
                }).SetEase(Ease.OutCubic);

                almostDone = true; // Ensure this only triggers once
            }

            // The loop exits when the scene has activated or the smoothed bar passes 0.99,
            // whichever comes first.
            yield return null; // Wait until the next frame before continuing the loop
        }

        MusicManager.SetVolume(0.25f);
        MusicManager.PlayGameplayMusic();

        loadingGame = false;
    }

    public void QuitGame()
    {
        // Application.Quit has no effect in the Unity editor, only in a built player.
        Application.Quit();
    }
}
