/*
 * Every frame sets image to muteIcon or unmuteIcon to match MusicManager.instance.IsMute, and does
 * nothing while either is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchSoundIcon : MonoBehaviour
{
    public Image image;
    public Sprite muteIcon, unmuteIcon;

    private void Update()
    {
        if (image == null) return;

        if(MusicManager.instance != null)
        {
            image.sprite = MusicManager.instance.IsMute ? muteIcon : unmuteIcon;
        }
    }
}
