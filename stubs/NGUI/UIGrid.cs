// Stand-in for part of the NGUI plug-in: UIGrid, which lays its children out in cells (rows or columns of
// maxPerLine, cellWidth x cellHeight, sorted as asked, offset by the pivot) at Start, when enabled, and on Reposition.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Order used when sorting is Custom.</summary>
	public System.Comparison<Transform> onCustomSort;

	void Start()
	{
		Reposition();
		enabled = false;
	}

	// Enabling the grid lays it out again on the next frame.
	void Update()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>The children, in the grid's order.</summary>
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			list.Add(myTrans.GetChild(i));
		}
		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			if (sorting == Sorting.Alphabetic)
			{
				list.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
			}
			else if (sorting == Sorting.Horizontal)
			{
				list.Sort(delegate(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); });
			}
			else if (sorting == Sorting.Vertical)
			{
				list.Sort(delegate(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); });
			}
			else if (onCustomSort != null)
			{
				list.Sort(onCustomSort);
			}
		}
		return list;
	}

	/// <summary>Makes the transform a child of the grid and lays the grid out.</summary>
	public void AddChild(Transform trans)
	{
		if (trans != null)
		{
			trans.parent = transform;
			Reposition();
		}
	}

	/// <summary>Lays the children out in their cells.</summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0;
		int y = 0;
		int maxX = 0;
		int maxY = 0;
		foreach (Transform t in list)
		{
			Vector3 pos = t.localPosition;
			float depth = pos.z;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0f)
				{
					pos.x = (float)System.Math.Round(pos.x / cellWidth) * cellWidth;
				}
				if (cellHeight > 0f)
				{
					pos.y = (float)System.Math.Round(pos.y / cellHeight) * cellHeight;
				}
			}
			else if (arrangement == Arrangement.Horizontal)
			{
				pos = new Vector3(cellWidth * x, -cellHeight * y, depth);
			}
			else
			{
				pos = new Vector3(cellWidth * y, -cellHeight * x, depth);
			}
			t.localPosition = pos;
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		// Shift everything so that the pivot point of the whole block sits at the grid's origin.
		if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx;
			float fy;
			if (arrangement == Arrangement.Horizontal)
			{
				fx = maxX * cellWidth * po.x;
				fy = -maxY * cellHeight * (1f - po.y);
			}
			else
			{
				fx = maxY * cellWidth * po.x;
				fy = -maxX * cellHeight * (1f - po.y);
			}
			foreach (Transform t in list)
			{
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}
	}
}
