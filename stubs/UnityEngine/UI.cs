// Stand-in for Unity's UI package (not rebuilt): Text, Image, Slider, Toggle as plain components; a Graphic makes
// its object's transform a RectTransform, as in the engine.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}
