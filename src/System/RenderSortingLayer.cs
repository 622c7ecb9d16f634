/*
 * Applies one sorting layer name and one order in layer to every Renderer on this object and its
 * descendants. Each property setter stores the value and then walks the hierarchy recursively.
 * Awake and OnValidate reassign both properties, so the serialized values are pushed out at load
 * and after each inspector edit. ExecuteInEditMode makes Awake run in the editor too. Renderers
 * added later keep their own values until a property is set again.
 */
using UnityEngine;

namespace Game.System {
	[ExecuteInEditMode]
	public class RenderSortingLayer : MonoBehaviour {
		
		[SerializeField] int orderInLayer = 0;
		[SortingLayerAttribute]
        [SerializeField] string layerName = "Default";
		
		public string LayerName {
			get {
				return layerName;
			}
			set {
				layerName = value;
	        	overrideSortingLayer_LayerName(transform);
			}
		}

		public int OrderInLayer {
			get {
				return orderInLayer;
			}
			set {
				orderInLayer = value;
	        	overrideSortingLayer_OrderInLayer(transform);
			}
		}
		
		void overrideSortingLayer_LayerName(Transform parent) {
			Renderer rend = parent.GetComponent<Renderer>();
			if (rend != null) {
				rend.sortingLayerName = layerName;
			}
			
			// GetComponentInChildren checks the object itself first, so this is parent's own
			// Transform. Enumerating it visits the direct children, and the recursion reaches
			// deeper levels.
			Transform hasChilds = parent.GetComponentInChildren<Transform>();
			if (hasChilds.childCount > 0) {
				foreach (var item in hasChilds) {
					var trans = (Transform)item;
					this.overrideSortingLayer_LayerName(trans);
				}
			}
		}
		
		void overrideSortingLayer_OrderInLayer(Transform parent) {
			Renderer rend = parent.GetComponent<Renderer>();
			if (rend != null) {
				rend.sortingOrder = orderInLayer;
			}
			
			Transform hasChilds = parent.GetComponentInChildren<Transform>();
			if (hasChilds.childCount > 0) {
				foreach (var item in hasChilds) {
					var trans = (Transform)item;
					this.overrideSortingLayer_OrderInLayer(trans);
				}
			}
		}
		
		void Awake() {
			this.LayerName = layerName;
			this.OrderInLayer = orderInLayer;
		}
		
		void OnValidate() {
			this.LayerName = layerName;
			this.OrderInLayer = orderInLayer;
		}
	}
	
	/// <summary>
	/// Marker attribute with no members, placed on layerName.
	/// </summary>
	internal class SortingLayerAttribute : PropertyAttribute {
	}
}
