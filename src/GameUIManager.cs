/*
 * Runs the in-game menu stack and a shared fading black screen. A menu opens by its toggle key, by
 * name or on restore. Opening one over another pushes the old one onto menuStack and hides it, and
 * closing the current one pops and reopens the last pushed. Each open or close fades the menu's
 * CanvasGroup with DOTween, plays RectTransformAnimator clips, switches NavigationSystem and, per
 * menu, the black screen. Pause, restart and return-to-menu change Time.timeScale or fade to black
 * before loading a scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using NaughtyAttributes;

public class GameUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last GameUIManager to wake is the one
    /// referenced here.
    /// </summary>
    public static GameUIManager instance = null;

    #region MENU SYSTEM
    GameMenu currentMenu;
    public string CurrentMenu;
    public GameMenu[] menus;
    public CanvasGroup blackScreen;

    private Stack<GameMenu> menuStack = new Stack<GameMenu>();
    public int menuStackCount;

    /// <summary>
    /// Inspector setup for one menu: its canvas, toggle key, animators, buttons and open and close
    /// events; GameUIManager decides when it is shown.
    /// </summary>
    [Serializable]
    public class GameMenu
    {
        public string menuName;
        public CanvasGroup menuCanvas;
        public KeyCode toggleMenuKey;
        public RectTransformAnimator[] animators;
        /// <summary>
        /// Alpha the black screen fades to while this menu is open; 0 leaves the black screen alone
        /// on both open and close.
        /// </summary>
        public float blackScreenBackground = 0f;
        public float fadeDuration;

        public UnityEvent openMenuEvent;
        public UnityEvent closeMenuEvent;

        public GameButton[] buttons;
        public Navigable activeButton;

        [Serializable]
        public struct GameButton
        {
            public Button button;
            public UnityEvent action;
        }

        public bool hasButtons
        {
            get
            {
                return buttons != null && buttons.Length > 0;
            }
        }

        public void SetMenuState(bool state)
        {
            menuCanvas.alpha = state ? 1 : 0;
            SetCanvasInteraction(state);
        }

        public void SetCanvasInteraction(bool state)
        {
            menuCanvas.interactable = state;
            menuCanvas.blocksRaycasts = state;

            if (state)
                openMenuEvent?.Invoke();
            else
                closeMenuEvent?.Invoke();
        }

        public void Fade(float targetAlpha = 1)
        {
            // Tweens are tagged with the canvas's instance ID, so a new fade kills an unfinished
            // one on the same canvas, along with its OnComplete, instead of both driving alpha.
            DOTween.Kill(menuCanvas.GetInstanceID());
            menuCanvas.DOFade(targetAlpha, fadeDuration).SetId(menuCanvas.GetInstanceID()).SetEase(Ease.OutCubic);
        }

        public void Fade(Action OnCompleteEvent, float targetAlpha = 1)
        {
            DOTween.Kill(menuCanvas.GetInstanceID());
            menuCanvas.DOFade(targetAlpha, fadeDuration).SetId(menuCanvas.GetInstanceID()).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                OnCompleteEvent?.Invoke();
            });
        }
    }
    #endregion

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Hooks each button's action to its click, hides every menu, which fires each closeMenuEvent
    /// once, and puts all animators in their restart clip.
    /// </summary>
    void Initialize()
    {
        foreach (GameMenu menu in menus)
        {
            foreach (GameMenu.GameButton button in menu.buttons)
            {
                button.button.onClick.AddListener(() =>
                {
                    button.action.Invoke();
                });
            }
            menu.SetMenuState(false);

            foreach(RectTransformAnimator animator in menu.animators)
            {
                animator.Play(animator.GetClip("restart"));
            }
        }
    }

    private void OnDestroy()
    {
        foreach (GameMenu menu in menus)
        {
            foreach (GameMenu.GameButton item in menu.buttons)
            {
                item.button.onClick.RemoveAllListeners();
            }
        }
    }

    private void Update()
    {
        // A key toggles its own menu closed; a key for another menu opens that one over the
        // current. A menu already in menuStack is refused by OpenMenu with a warning.
        foreach(GameMenu menuChecking in menus)
        {
            if (locked)
                continue;

            if (menuChecking.toggleMenuKey != KeyCode.None && Input.GetKeyDown(menuChecking.toggleMenuKey))
            {
                if (currentMenu == null)
                {
                    OpenMenu(menuChecking);
                }
                else if (currentMenu == menuChecking)
                {
                    CloseCurrentMenu();
                }
                else
                {
                    OpenMenu(menuChecking);
                }
            }
        }

        #region Debugging
        menuStackCount = menuStack.Count;
        CurrentMenu = (currentMenu != null) ? currentMenu.menuName : "none";
        #endregion
    }
    #region Black screen methods
    public void BlackScreen(float targetAlpha, bool setAsLastSibling = false)
    {
        BlackScreen(targetAlpha, null, setAsLastSibling);
    }

    public void BlackScreen(float targetAlpha, Action OnCompleteEvent, bool setAsLastSibling = false)
    {
        // One shared tween ID, so a new call cancels the previous fade and that fade's OnComplete
        // never runs. It runs on unscaled time, so it also ends while the game is paused.
        DOTween.Kill("blackScreen");
        blackScreen.DOFade(targetAlpha, 0.7f).SetId("blackScreen").SetUpdate(true).OnComplete(() =>
        {
            OnCompleteEvent?.Invoke();
        });

        if (setAsLastSibling)
        {
            blackScreen.transform.SetAsLastSibling();
        }

        // Input blocking follows the target at once rather than the tween: fading in blocks clicks
        // from the first frame, and fading to 0 frees them immediately.
        blackScreen.interactable = targetAlpha > 0;
        blackScreen.blocksRaycasts = targetAlpha > 0;
    }
    #endregion

    #region Open and Close Menus

    public void OpenMenu(string menu)
    {
        // Matches names case-insensitively and takes the first match; an unknown name only logs a
        // warning.
        var gameMenu = menus.ToList().Find(x => x.menuName.ToLower() == menu.ToLower());

        if(gameMenu != null)
        {
            OpenMenu(gameMenu);
        }
        else
        {
            Debug.LogWarning("No se encontró el menú llamado: " + menu);
        }
    }

    void OpenMenu(GameMenu menu, float targetAlpha = 1f)
    {
        OpenMenu(menu, null, targetAlpha);
    }

    void OpenMenu(GameMenu menu, Action OnCompleteEvent, float targetAlpha = 1f)
    {
        if (locked)
            return;
        if (menu == null)
        {
            Debug.LogWarning("Menu es nulo.");
            return;
        }

        // Keeps a menu from being shown twice or pushed and restored more than once.
        if (currentMenu == menu || menuStack.Contains(menu))
        {
            Debug.LogWarning("Este menú ya está abierto o en la pila: " + menu.menuName);
            return;
        }

        if (currentMenu != null)
        {
            if (!menuStack.Contains(currentMenu))
            {
                menuStack.Push(currentMenu);
            }

            // Closing with restorePrevious false keeps the just-pushed menu on the stack;
            // otherwise CloseCurrentMenu would pop and reopen it right away.
            CloseCurrentMenu(false);
        }

        menu.menuCanvas.transform.SetAsLastSibling();

        menu.SetCanvasInteraction(true);
        menu.Fade(OnCompleteEvent, targetAlpha);

        foreach (RectTransformAnimator animator in menu.animators)
        {
            animator.Play(animator.GetClip("restart"), () =>
            {
                animator.Play(animator.GetClip("showTitle"), () =>
                {
                    animator.Play(animator.GetClip("idle"));
                });
            });
        }

        // Navigation is turned on only for menus with buttons; for others it keeps its prior
        // state, which is off when a menu was just closed.
        if(menu.hasButtons && NavigationSystem.instance != null)
        {
            NavigationSystem.instance.isActive = menu.hasButtons;
            if(menu.activeButton != null)
                NavigationSystem.instance.SetActiveButton(menu.activeButton);
        }

        if (menu.blackScreenBackground > 0)
        {
            BlackScreen(menu.blackScreenBackground);
        }

        currentMenu = menu;
    }

    private void CloseCurrentMenu(bool restorePrevious = true)
    {
        if (currentMenu == null)
        {
            Debug.LogWarning("No hay un menú activo para cerrar.");
            return;
        }

        currentMenu.SetCanvasInteraction(false);
        currentMenu.Fade(0);

        foreach (RectTransformAnimator animator in currentMenu.animators)
        {
            animator.Play(animator.GetClip("hide"));
        }

        if (NavigationSystem.instance != null)
        {
            NavigationSystem.instance.isActive = false;
        }

        if (currentMenu.blackScreenBackground > 0)
        {
            BlackScreen(0f);
        }

        currentMenu = null;

        // Example: with A open, opening B pushes A; closing B pops A and reopens it, and since
        // currentMenu is now null, A is not pushed again.
        if (restorePrevious && menuStack.Count > 0)
        {
            GameMenu previousMenu = menuStack.Pop();

            if (previousMenu != null)
            {
                print("Restaurando menú previo: " + previousMenu.menuName);
                OpenMenu(previousMenu, 1f);
            }
            else
            {
                Debug.LogError("El menú extraído de la pila es nulo, algo salió mal.");
            }
        }
    }

    public void CloseMenu()
    {
        CloseCurrentMenu();
    }

    /// <summary>
    /// Once set, nothing in this class clears it, and Update and OpenMenu ignore every later
    /// request.
    /// </summary>
    bool locked;

    public void LockGameUI()
    {
        locked = true;
        // Because locked is set first, the restore inside CloseCurrentMenu pops the previous menu
        // but OpenMenu returns early, so that menu stays closed.
        CloseCurrentMenu();
    }
    #endregion

    #region Public methods
    public void ToggleMute()
    {
        MusicManager.ToggleMute();
    }
    #endregion

    #region Game methods

    public bool isPaused;

    public void PauseGame()
    {
        isPaused = true;
        // Scaled time stops, so menu fades, which use the default scaled update, stall at
        // timeScale 0, while the black screen tween runs on unscaled time and still completes.
        Time.timeScale = 0;
    }
    public void ContinueGame()
    {
        isPaused = false;
        Time.timeScale = 1;
    }

    [Scene]
    public int menuScene;
    [Scene]
    public int gameScene;

    public void ReturnToMainMenu()
    {
        if (NavigationSystem.instance != null)
            NavigationSystem.instance.isActive = false;

        // The scene loads only when the fade to black finishes; timeScale is reset first because
        // it carries over into the loaded scene.
        BlackScreen(1f, () =>
        {
            Time.timeScale = 1;
            SceneManager.LoadScene(menuScene);
            print("returning to menu");
        }, true);
    }

    public void RestartGame()
    {
        if (NavigationSystem.instance != null)
            NavigationSystem.instance.isActive = false;

        BlackScreen(1f, () =>
        {
            Time.timeScale = 1;
            SceneManager.LoadScene(gameScene);
            print("restarting game");
        }, true);
    }

    #endregion
}
