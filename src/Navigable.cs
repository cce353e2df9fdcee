/*
 * A UI element that joins a grid navigated by directional input from NavigationSystem. Enter
 * subscribes it to the four direction events and shows its highlight, and Exit undoes both. While
 * it is subscribed, a press moves focus to the linked neighbour in that direction through
 * SetActiveButton. Enabled instances are kept in a shared static list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Navigable : MonoBehaviour
{
    /// <summary>
    /// The neighbours reached by each direction. A null link leaves focus where it is on that
    /// press.
    /// </summary>
    public Navigable up, down, left, right;
    public string buttonName = "button name";
    public Image highlightGraphic;
    public bool disableImageOnHighlight;

    /// <summary>
    /// Holds each enabled instance, added in OnEnable and removed in OnDisable.
    /// </summary>
    public static List<Navigable> instances = new List<Navigable>();

    /// <summary>
    /// Guards Enter and Exit so the handlers are subscribed at most once. A second subscription
    /// would make one press fire twice.
    /// </summary>
    private bool active = false;
    private Image myButtonImage;
    
    private Button button;

    private void Awake() 
    {
        myButtonImage = GetComponent<Image>();
        button = GetComponent<Button>();  
        if(highlightGraphic != null) highlightGraphic.enabled = false;
    }

    private void OnEnable() 
    {
        instances.Add(this);                
    }


    private void OnDisable() 
    {
        instances.Remove(this);                
    }

    public void Enter()
    {
        if(NavigationSystem.instance == null || active) return;

        NavigationSystem.instance.OnUpPressed += OnUpPressed;
        NavigationSystem.instance.OnDownPressed += OnDownPressed;
        NavigationSystem.instance.OnLeftPressed += OnLeftPressed;
        NavigationSystem.instance.OnRightPressed += OnRightPressed;

        NavigationSystem.instance.PlayHighlightSFX();
        if(button != null) button.Select();
        if(highlightGraphic != null) 
        {
            highlightGraphic.enabled = true;
            // When disableImageOnHighlight is set, this hides the element's own image behind the
            // highlight. Exit restores it to white.
            if(myButtonImage != null) myButtonImage.color = disableImageOnHighlight ? Color.clear : Color.white;
        }
        active = true;
    }
    
    public void Exit()
    {
        if(NavigationSystem.instance == null || !active) return;

        NavigationSystem.instance.OnUpPressed -= OnUpPressed;
        NavigationSystem.instance.OnDownPressed -= OnDownPressed;
        NavigationSystem.instance.OnLeftPressed -= OnLeftPressed;
        NavigationSystem.instance.OnRightPressed -= OnRightPressed;

        if(highlightGraphic != null) highlightGraphic.enabled = false;
        if (myButtonImage != null) myButtonImage.color = Color.white;
        // Clears the EventSystem selection that button.Select made in Enter.
        EventSystem.current.SetSelectedGameObject(null);
        active = false;
    }

    void OnUpPressed()
    {
        if (up != null)
        {
            NavigationSystem.instance.SetActiveButton(up);
        }
    }

    void OnDownPressed()
    {
        if (down != null)
        {
            NavigationSystem.instance.SetActiveButton(down);
        }
    }

    void OnLeftPressed()
    {
        if (left != null)
        {
            NavigationSystem.instance.SetActiveButton(left);
        }
    }

    void OnRightPressed()
    {
        if (right != null)
        {
            NavigationSystem.instance.SetActiveButton(right);
        }
    }
}
