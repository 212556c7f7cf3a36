// Stand-in for Unity: the UI, event system and TextMeshPro types that the scripts call.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        /// <summary>
        /// Plain fields here: setting color, sprite or fillAmount redraws nothing, whereas Unity's
        /// Image marks itself dirty for a rebuild.
        /// </summary>
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1;
        public bool raycastTarget = true;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerDrag;
    }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
