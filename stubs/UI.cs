// Stand-in for UnityEngine.UI (uGUI): the UI components keep the values set on them; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;

		// Height of the text laid out in its rect: lines (wrapped at the rect's width, a glyph taken as half the font size wide) times the line height.
		public float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(text))
					return 0f;
				var rectTransform = transform as RectTransform;
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				int perLine = width > 0f ? Mathf.Max(1, (int)(width / (fontSize * 0.5f))) : int.MaxValue;
				int lines = 0;
				foreach (var line in text.Split('\n'))
					lines += line.Length == 0 ? 1 : (line.Length + perLine - 1) / perLine;
				return lines * fontSize;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		float _fillAmount = 1f;

		public Sprite sprite { get; set; }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public virtual bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// A click reaches the listeners only on an active, interactable button, as in uGUI.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
				onClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class ScrollRect : UIBehaviour
	{
		public Vector2 normalizedPosition { get; set; }
	}
}

namespace UnityEngine
{
	// Stand-in for UnityEngine.CanvasGroup.
	public sealed class CanvasGroup : Behaviour
	{
		float _alpha = 1f;

		public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
	}
}
