/*
 * Shows barraProtectora only while a Player-tagged collider is inside this object's 2D trigger;
 * Start hides it before any trigger event can arrive.
 */
using UnityEngine;
using UnityEngine.UI;

public class BotonActivador : MonoBehaviour
{
    public GameObject barraProtectora;

    void Start()
    {
        barraProtectora.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            barraProtectora.SetActive(true);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            barraProtectora.SetActive(false);
        }
    }
}
