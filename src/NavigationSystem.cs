/*
 * Drives keyboard or gamepad menu navigation as a single shared instance. While `isActive` is set,
 * each frame it keeps some `Navigable` highlighted and polls the raw axes. A press past the
 * threshold starts a coroutine that raises the matching direction action once, then repeats it
 * while the input is held. Other code subscribes to those actions to move the highlight. This
 * class tracks the highlighted button with `Exit`/`Enter` pairs and turns EventSystem navigation
 * events on or off. When `MenuManager` reports a menu opening, it highlights that menu's play or
 * back button and plays a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NavigationSystem : MonoBehaviour
{
    /// <summary>
    /// Set in `Awake`. A later duplicate destroys its own GameObject instead of replacing this.
    /// </summary>
    public static NavigationSystem instance;
    public bool isActive = false;
    /// <summary>
    /// The highlighted button, or null when nothing is highlighted.
    /// </summary>
    public Navigable activeButton;
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
    /// <summary>
    /// Written only after the direction's handlers have run, so those handlers still see the
    /// previous direction here.
    /// </summary>
    public Direction currentDirection;

    /// <summary>
    /// Raised on the first press and on every repeat while held, and skipped when nothing is
    /// subscribed.
    /// </summary>
    public Action OnUpPressed;
    public Action OnDownPressed;
    public Action OnLeftPressed;
    public Action OnRightPressed;

    /// <summary>
    /// All four sound helpers share this one source, so starting one cuts off any clip still
    /// playing.
    /// </summary>
    public AudioSource audioSource;
    public AudioClip highlightSoundEffect;
    public AudioClip selectSoundEffect;
    public AudioClip openMenuSoundEffect;
    public AudioClip closeMenuSoundEffect;

    private void Awake()
    {
        // Cleared even on a duplicate that is about to be destroyed, and before `Start`, so
        // `Start`'s name search always runs.
        activeButton = null;
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void Start()
    {
        if(activeButton == null)
        {
            // Case-insensitive match on the first registered button named "play" or "continue".
            // With no match, `Find` returns null and the selection is cleared.
            Navigable playButton = Navigable.instances.Find(x => x.buttonName.ToLower() == "play" || x.buttonName.ToLower() == "continue");
            SetActiveButton(playButton);
        }

        // `OnEnable` can run before `MenuManager` has set its instance, so `Start` retries the
        // subscription. The flag stops the handler being added twice.
        if(MenuManager.instance != null && !menuManagerSuscribed)
        {
            MenuManager.instance.OnMenuOpen += OnMenuOpen;
            menuManagerSuscribed = true;
        }
    }
    private void OnEnable()
    {
        if(MenuManager.instance != null && !menuManagerSuscribed)
        {
            MenuManager.instance.OnMenuOpen += OnMenuOpen;
            menuManagerSuscribed = true;
        }
    }

    bool menuManagerSuscribed;
    private void OnDisable()
    {
        // Disabling stops the press coroutine, so its handle is cleared here or no new press starts.
        navigationCoroutine = null;
        if (MenuManager.instance != null && menuManagerSuscribed)
        {
            MenuManager.instance.OnMenuOpen -= OnMenuOpen;
            menuManagerSuscribed = false;
        }
    }

    private void OnDestroy()
    {
        // Only the live instance clears the static, so a destroyed duplicate leaves it in place.
        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        if (isActive)
        {
            if (activeButton == null)
            {
                Navigable playButton = Navigable.instances.Find(x => x.buttonName.ToLower() == "play" || x.buttonName.ToLower() == "continue" || x.buttonName.ToLower() == "back" || x.buttonName.ToLower() == "new button");
                // This uses Unity's bool conversion, so a destroyed button counts as missing. If
                // no named button is found, a random registered one is picked, or none if none is.
                SetActiveButton(playButton ? playButton : Navigable.instances.ElementAtOrDefault(UnityEngine.Random.Range(0, Navigable.instances.Count)));
            }

            HandleNavigation();
        }
        else
        {
            // Leaving the active state deselects once; later frames skip this because
            // `activeButton` is already null.
            if (activeButton != null)
            {
                SetActiveButton(null);
                activeButton = null;
            }
        }
    }

    /// <summary>
    /// Non-null while a press is being held; `HandleNavigation` starts a new press only when it is
    /// null.
    /// </summary>
    Coroutine navigationCoroutine;
    public float initialDelay = 0.5f; // Initial delay before repeated action starts
    public float repeatDelay = 0.1f;  // Delay between repeated actions
    /// <summary>
    /// An axis must pass 0.9 in either direction to count, so a slight stick tilt does nothing.
    /// </summary>
    public float inputThreshold = 0.9f; // Threshold to determine input direction
    void HandleNavigation()
    {
        // Vertical is checked before horizontal, so a diagonal past the threshold on both axes
        // moves up or down.
        if(navigationCoroutine == null)
        {
            if (Input.GetAxisRaw("Vertical") > inputThreshold)
            {
                navigationCoroutine = StartCoroutine(HandleInput(Direction.Up));
            }
            else if (Input.GetAxisRaw("Vertical") < -inputThreshold)
            {
                navigationCoroutine = StartCoroutine(HandleInput(Direction.Down));
            }
            else if (Input.GetAxisRaw("Horizontal") > inputThreshold)
            {
                navigationCoroutine = StartCoroutine(HandleInput(Direction.Right));
            }
            else if (Input.GetAxisRaw("Horizontal") < -inputThreshold)
            {
                navigationCoroutine = StartCoroutine(HandleInput(Direction.Left));
            }
        }

    }

    bool cancel;
    float initialTimer, repeatTimer;
    /// <summary>
    /// With the defaults, one press fires at once. After about 0.5 s held, the repeat timer starts
    /// at 0.1 and fires when it drops below zero, so the second press lands near 0.6 s and later
    /// ones roughly every 0.1 s. Unscaled time keeps this working when the game is paused with a
    /// time scale of zero.
    /// </summary>
    IEnumerator HandleInput(Direction direction)
    {
        PressDirection(direction); 

        // The hold ends on any change in either raw axis, even one that stays past the threshold.
        Vector2 startAxisDir = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        Vector2 currentAxisDir = startAxisDir;

        initialTimer = initialDelay; 
        repeatTimer = repeatDelay;
        cancel = false;

        while (!cancel)
        {
            // Check if the direction has changed
            currentAxisDir = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

            // If the input direction has changed, stop the loop
            cancel = currentAxisDir != startAxisDir;
            if (!cancel)
            {
                // Initial delay
                if (initialTimer > 0)
                {
                    initialTimer -= Time.unscaledDeltaTime;
                }
                else
                {
                    // Repeated action
                    if (repeatTimer < 0)
                    {
                        PressDirection(direction);
                        repeatTimer = repeatDelay;
                    }

                    repeatTimer -= Time.unscaledDeltaTime;
                }
            }

            yield return null;
        }
        // Clearing the handle lets the next `Update` start a fresh press, so release-and-press
        // again fires immediately.
        navigationCoroutine = null;

    }

    /// <summary>
    /// Expects a current EventSystem. Passing null deselects and stops navigation events. Otherwise
    /// the old button gets `Exit` before the new one gets `Enter`, even when they are the same
    /// button.
    /// </summary>
    public void SetActiveButton(Navigable button)
    {
        if(button == null)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = false;
            if(activeButton != null)
            {
                activeButton.Exit();
                activeButton = null;
            }
            return;
        }


        UnityEngine.EventSystems.EventSystem.current.sendNavigationEvents = true;
        if (activeButton != null)
        {
            activeButton.Exit();
        }

        activeButton = button;
        activeButton.Enter();
    }

    void PressDirection(Direction direction)
    {
        switch(direction)
        {
            case Direction.Up:
                OnUpPressed?.Invoke();
                break;
            case Direction.Down:
                OnDownPressed?.Invoke();
                break;
            case Direction.Left:
                OnLeftPressed?.Invoke();
                break;
            case Direction.Right:
                OnRightPressed?.Invoke();
                break;
        }
        currentDirection = direction;
    }

    public void PlayHighlightSFX()
    {
        if(audioSource != null && highlightSoundEffect != null)
        {
            // The highlight sound plays at half the volume of the other three.
            audioSource.volume = 0.25f;
            audioSource.clip = highlightSoundEffect;
            audioSource.Play();
        }
    }
    public void PlaySelectedSFX()
    {
        if (audioSource != null && selectSoundEffect != null)
        {
            audioSource.volume = 0.5f;
            audioSource.clip = selectSoundEffect;
            audioSource.Play();
        }
    }

    public void PlayOpenMenuSFX()
    {
        if (audioSource != null && openMenuSoundEffect != null)
        {
            audioSource.volume = 0.5f;
            audioSource.clip = openMenuSoundEffect;
            audioSource.Play();
        }
    }
    public void PlayCloseMenuSFX()
    {
        if (audioSource != null && closeMenuSoundEffect != null)
        {
            audioSource.volume = 0.5f;
            audioSource.clip = closeMenuSoundEffect;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Searches only the opened menu's active children for "play" or "back". With no match, the
    /// selection is cleared, and the next active `Update` falls back to the global search.
    /// </summary>
    public void OnMenuOpen(CanvasGroup menu)
    {
        if (activeButton != null)
        {
            activeButton.Exit();
        }

        Navigable playButton = menu.GetComponentsInChildren<Navigable>().ToList().Find(x => x.buttonName.ToLower() == "play" || x.buttonName.ToLower() == "back");
        SetActiveButton(playButton);
        
        PlayOpenMenuSFX();
    }
}
