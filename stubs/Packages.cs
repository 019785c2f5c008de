// Stand-in for Unity's UI, EventSystems, TextMeshPro and the packages RTLTMPro, LightScrollSnap, SALSA lip sync and
// Vuforia: only what the scripts in src/ call, each keeping what it was told so that the example can show it.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour { }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new();
        public GameObject currentSelectedGameObject;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Behaviour
    {
        public TMP_Text textComponent;
        public bool interactable = true;
        public Action<string> onEndEdit;
        string _text = "";

        public string text
        {
            get => _text;
            set => textComponent.text = _text = value;
        }
    }
}

namespace RTLTMPro
{
    public class RTLTextMeshPro : TMPro.TextMeshProUGUI
    {
        public string OriginalText => text;
    }
}

namespace LightScrollSnap
{
    // A wheel whose items are its child objects.
    public class ScrollSnap : Behaviour
    {
        public Action<ScrollSnap, int> onItemSelected;
        public int SelectedItemIndex { get; private set; }
        public void ScrollTo(float position) => Select((int)Math.Round(position * (transform.children.Count - 1)));
        public void SmoothScrollTo(float position) => ScrollTo(position);
        public void ScrollToNextItem() => Select(SelectedItemIndex + 1);

        public void Select(int index)
        {
            SelectedItemIndex = Math.Clamp(index, 0, transform.children.Count - 1);
            onItemSelected?.Invoke(this, SelectedItemIndex);
        }
    }
}

namespace CrazyMinnow.SALSA
{
    public class Salsa3D : Playable
    {
        public AudioClip clip;
        public void SetAudioClip(AudioClip audioClip) => clip = audioClip;
    }
}

namespace Vuforia
{
    public class VuforiaRenderer
    {
        public static readonly VuforiaRenderer Instance = new();
        public bool paused;
        public void Pause(bool pause) => paused = pause;
    }
}
