// Stand-in of the Unity engine for running the game outside Unity: uGUI components as plain data
// holders (text, sprite, colour, toggle, slider, input), and the mesh-effect base the game extends.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return enabled && gameObject.activeInHierarchy;
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		static Material defaultMaterial;

		public static Material defaultGraphicMaterial
		{
			get { return defaultMaterial ?? (defaultMaterial = new Material { name = "Default UI Material" }); }
		}

		public Color color { get; set; } = Color.white;
		public Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetNativeSize()
		{
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }

		string[] Lines { get { return (text ?? "").Split('\n'); } }

		/// <summary>0.6 em a character of the longest line.</summary>
		public float preferredWidth { get { return fontSize * 0.6f * Lines.Max(l => l.Length); } }

		/// <summary>1.2 em a line.</summary>
		public float preferredHeight { get { return fontSize * 1.2f * Lines.Length; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;

		public override void SetNativeSize()
		{
			if (sprite != null && rectTransform != null)
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public override void SetNativeSize()
		{
			if (texture != null && rectTransform != null)
				rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
	}

	public class Toggle : Selectable
	{
		/// <summary>
		/// Stored only; Unity's Toggle also fires onValueChanged when isOn changes.
		/// </summary>
		public bool isOn { get; set; } = true;
	}

	public class Slider : Selectable
	{
		/// <summary>
		/// Stored as given, unlike Unity's Slider, which clamps the value to minValue..maxValue and
		/// fires onValueChanged.
		/// </summary>
		public float value { get; set; }
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// Stored as given, unlike Unity, which derives it from the content and viewport bounds.
		/// </summary>
		public float verticalNormalizedPosition { get; set; }
	}

	public class VertexHelper
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();

		public int currentVertCount { get { return vertices.Count; } }

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			vertices[i] = vertex;
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}
}

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}
