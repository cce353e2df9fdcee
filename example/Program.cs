/*
 * Drives the game from console input: it registers both scenes, loads the title scene, then reads
 * lines until input ends or Host.quit is set. Each non-blank line is split on spaces and handed to
 * Run, and its reply or any exception is printed before the next line is read. Time advances only
 * through wait and press, in fixed steps of 1/60 s passed to Host.Frame; axis and click change
 * input without running a frame. The show command walks every live root object and prints one line
 * per active object with the state of its UI, audio and animator components.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. It loads the title scene, then runs frames of 1/60 s while
/// it reads typed commands: wait S, press KEY, axis NAME V, click NAME, show.
/// </summary>
public static class Program
{
    const float Frame = 1f / 60f;

    public static void Main()
    {
        Escenas.Registrar();
        Host.Load(Escenas.Titulo);
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets repeated spaces through and turns a blank line into no
            // words, which is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                try
                {
                    Console.WriteLine(Run(words));
                }
                catch (Exception e)
                {
                    // The whole exception, stack trace included, is printed and the loop goes on
                    // with the next line.
                    Console.WriteLine("error: " + e);
                }
            }
        }
    }

    static string Run(string[] words)
    {
        switch (words[0])
        {
            // The frame count is the seconds over 1/60, rounded: wait 1 runs 60 frames, wait 0.01
            // runs 1 (0.6 rounds up), and wait 0.005 runs none yet still replies. Parsing uses the
            // invariant culture, so the decimal point is always a dot.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                for (int i = 0; i < Math.Round(seconds / Frame) && !Host.quit; i++)
                    Host.Frame(Frame);
                return $"> waited {words[1]} s";
            // Enum.TryParse takes a case-sensitive name such as Escape or a number such as 27; one
            // frame runs after the press so that GetKeyDown sees the key.
            case "press" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Host.PressKey(key);
                Host.Frame(Frame);
                return $"> pressed {key}";
            case "axis" when words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value):
                // No frame runs here; the new value is read on the next wait or press.
                Host.SetAxis(words[1], value);
                return $"> axis {words[1]} = {words[2]}";
            case "click" when words.Length == 2:
                return Host.Click(words[1]) ? $"> clicked {words[1]}" : $"> no clickable button named {words[1]}";
            case "show":
                var text = new StringBuilder($"> scene {Host.scene}, timeScale {Time.timeScale}, cursor {(Cursor.visible ? "shown" : "hidden")} {Cursor.lockState}\n");
                foreach (GameObject root in Host.Live())
                {
                    // Only roots start a walk; Show reaches every child from them.
                    if (root.transform.parent == null)
                        Show(root.transform, "  ", text);
                }
                return text.ToString().TrimEnd();
            default:
                return $"> unknown command or bad value: {string.Join(' ', words)}";
        }
    }

    static void Show(Transform t, string indent, StringBuilder text)
    {
        // An inactive object is skipped along with its whole subtree.
        if (!t.gameObject.activeInHierarchy)
            return;
        var parts = new List<string> { indent + t.gameObject.name };
        if (t is RectTransform rect)
        {
            // UI objects print their anchored position and size only when either is non-zero and
            // their scale only when x differs from 1; other objects print their world position cut
            // to x and y.
            if (rect.anchoredPosition != Vector2.zero || rect.sizeDelta != Vector2.zero)
                parts.Add($"anchored={rect.anchoredPosition} size={rect.sizeDelta}");
            if (rect.localScale.x != 1)
                parts.Add($"scale={rect.localScale.x:0.##}");
        }
        else
            parts.Add($"pos={(Vector2)t.position}");
        if (t.GetComponent<CanvasGroup>() is CanvasGroup group)
            parts.Add($"alpha={group.alpha:0.##}{(group.interactable ? "" : " not-interactable")}");
        if (t.GetComponent<TMP_Text>() is TMP_Text label)
            parts.Add($"text=\"{label.text}\"");
        if (t.GetComponent<Image>() is Image image)
            parts.Add($"image={(image.enabled ? "on" : "off")} sprite={image.sprite?.name ?? "none"} fill={image.fillAmount:0.##}");
        if (t.GetComponent<Slider>() is Slider slider)
            parts.Add($"slider={slider.value}/{slider.maxValue}");
        if (t.GetComponent<Animator>() is Animator animator)
            parts.Add($"animator={animator.currentState ?? "none"}{(animator.GetBool("atacando") ? " atacando" : "")}");
        foreach (AudioSource source in t.gameObject.GetComponentsInChildren<AudioSource>())
        {
            // GetComponentsInChildren also returns the children's sources, so this keeps only t's
            // own, and each child's sources print on that child's line.
            if (source.gameObject == t.gameObject)
                parts.Add($"audio={source.clip?.name ?? "none"}{(source.isPlaying ? " playing" : "")} vol={source.volume:0.##}{(source.mute ? " muted" : "")}");
        }
        text.AppendLine(string.Join("  ", parts));
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), indent + "  ", text);
    }
}
