// Plain stand-in for Unity's events, UI, scene loading and TextMeshPro (not Unity itself):
// only the members that the scripts and Host call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();

        // Host: registers a scene under the next build index
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static void LoadScene(string name) => LoadScene(scenes.FindIndex(s => s.name == name));

        // Destroys every object not kept with DontDestroyOnLoad, then builds the scene
        public static void LoadScene(int index)
        {
            foreach (GameObject g in Engine.objects.ToList()) if (g.transform.parent == null && !g.kept) Engine.DestroyNow(g);
            scenes[index].build();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }
}
