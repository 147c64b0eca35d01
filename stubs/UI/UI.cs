// Stand-in for the Unity engine's UI (UnityEngine.UI): the components the game's panels use, as
// MonoBehaviours like the engine's. Buttons and scroll views raise their events when the host
// clicks or drags; the grid lays out its active children and the size fitter fits the content.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>A left-to-right bar: its value places the handle (targetGraphic) along its width.</summary>
    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float>
        {
        }

        public ScrollEvent onValueChanged = new ScrollEvent();
        private float current;

        public float value
        {
            get => current;
            set
            {
                current = Mathf.Clamp01(value);
                Transform handle = targetGraphic.transform;
                handle.localPosition = new Vector3((current - 0.5f) * ((RectTransform)transform).sizeDelta.x, handle.localPosition.y, handle.localPosition.z);
                onValueChanged.Invoke(current);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>Host: moves the content, as a drag does, and raises the event.</summary>
        public void Scroll(Vector2 position)
        {
            content.anchoredPosition = position;
            Vector2 room = content.sizeDelta - ((RectTransform)transform).sizeDelta;
            onValueChanged.Invoke(new Vector2(room.x > 0 ? -position.x / room.x : 0, room.y > 0 ? 1 - position.y / room.y : 1));
        }
    }

    /// <summary>Places the active children in cells from the top left, row by row (or column by column).</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public Constraint constraint = Constraint.FixedColumnCount;
        public int constraintCount = 1;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        internal int ActiveCount => transform.Cast<Transform>().Count(c => c.gameObject.activeSelf);

        private void OnEnable() => LateUpdate();

        private void LateUpdate()
        {
            int i = 0;
            foreach (RectTransform child in transform.Cast<Transform>().Where(c => c.gameObject.activeSelf))
            {
                int line = i / constraintCount;
                int place = i % constraintCount;
                int col = constraint == Constraint.FixedColumnCount ? place : line;
                int row = constraint == Constraint.FixedColumnCount ? line : place;
                child.anchoredPosition = new Vector2(col * (cellSize.x + spacing.x), -row * (cellSize.y + spacing.y));
                i++;
            }
        }
    }

    /// <summary>Sizes the content to its grid's rows (or columns).</summary>
    public class ContentSizeFitter : MonoBehaviour
    {
        private void OnEnable() => LateUpdate();

        private void LateUpdate()
        {
            GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
            RectTransform rect = (RectTransform)transform;
            int lines = (grid.ActiveCount + grid.constraintCount - 1) / grid.constraintCount;
            if (grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            {
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, lines * (grid.cellSize.y + grid.spacing.y) - grid.spacing.y);
            }
            else
            {
                rect.sizeDelta = new Vector2(lines * (grid.cellSize.x + grid.spacing.x) - grid.spacing.x, rect.sizeDelta.y);
            }
        }
    }
}
