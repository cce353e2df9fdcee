/*
 * Keeps one cursor manager alive across scene loads and switches the system cursor between visible
 * and free, or hidden and locked, applying the state at Start and whenever ShowCursor takes a new
 * value.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour
{
    public static CursorManager instance = null;

    [Tooltip("Activa para mostrar el cursor, desactiva para ocultarlo y bloquearlo.")]
    [SerializeField]
    private bool showCursor = true;

    public bool ShowCursor
    {
        get => showCursor;
        set
        {
            // Assigning the current value does nothing, and writing showCursor directly, as the
            // inspector does, is not applied until the next real change.
            if (showCursor != value)
            {
                showCursor = value;
                UpdateCursorState();
            }
        }
    }

    private void UpdateCursorState()
    {
        if (showCursor)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        print("cursor state updated");
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        instance = this;
    }

    void Start()
    {
        UpdateCursorState();
    }
}
