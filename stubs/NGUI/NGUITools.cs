// Stand-in for part of the NGUI plug-in: NGUITools, helpers to add children and widgets, find components in
// parents, adjust depths and destroy objects.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child of the parent (local position, rotation and scale reset, parent's layer).</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Attach(go, parent);
		}
		return go;
	}

	/// <summary>A copy of the prefab made a child of the parent (local position, rotation and scale reset).</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Attach(go, parent);
		}
		return go;
	}

	/// <summary>A new child named after the component type ("UIPanel" → "Panel") carrying that component.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = GetTypeName(typeof(T));
		return go.AddComponent<T>();
	}

	static void Attach(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	static string GetTypeName(System.Type type)
	{
		string s = type.Name;
		return s.StartsWith("UI") ? s.Substring(2) : s;
	}

	/// <summary>A new 100 x 100 widget child, drawn above every widget already under the object.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	/// <summary>A new sprite child showing the atlas's named sprite.</summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		if (go != null)
		{
			foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			{
				depth = Mathf.Max(depth, w.depth);
			}
		}
		return depth + 1;
	}

	/// <summary>Gives the object a box collider the size of its widget, so that it takes touches.</summary>
	public static void AddWidgetCollider(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
		{
			box = go.AddComponent<BoxCollider>();
		}
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null)
		{
			Vector2 po = NGUIMath.GetPivotOffset(widget.pivot);
			box.center = new Vector3((0.5f - po.x) * widget.width, (0.5f - po.y) * widget.height, 0f);
			box.size = new Vector3(widget.width, widget.height, 0f);
		}
	}

	/// <summary>Raises (or lowers) the depth of the panels under the object, or of its widgets when it is no panel.</summary>
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null)
		{
			return 0;
		}
		if (go.GetComponent<UIPanel>() != null)
		{
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true))
			{
				p.depth = p.depth + adjustment;
			}
			return 1;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
		{
			w.depth = w.depth + adjustment;
		}
		return 2;
	}

	/// <summary>The component on the object or the nearest of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	/// <summary>Destroys the object (a GameObject, or a Transform's GameObject, is taken out of its parent first).</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		Transform trans = obj as Transform;
		GameObject go = trans != null ? trans.gameObject : obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
			Object.Destroy(go);
		}
		else
		{
			Object.Destroy(obj);
		}
	}
}
