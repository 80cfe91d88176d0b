// Stand-in for part of the NGUI plug-in: UIDragDropRoot, the object that holds a drag-drop item while it is
// dragged (the last one enabled is the root).
using UnityEngine;

public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	void OnEnable()
	{
		root = transform;
	}

	void OnDisable()
	{
		if (root == transform)
		{
			root = null;
		}
	}
}
