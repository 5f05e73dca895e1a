// Stand-in for Unity's UI (UnityEngine.UI): buttons and images, with the members this project calls.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine
{
    public class RectTransform
    {
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            UnityAction calls;
            public void AddListener(UnityAction call) => calls += call;
            public void Invoke() => calls?.Invoke();
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        /// <summary>
        /// Here each Image has its own RectTransform; Unity returns the object's shared one.
        /// </summary>
        public RectTransform rectTransform = new RectTransform();
    }
}
