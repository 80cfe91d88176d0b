// Stand-in for part of the NGUI plug-in: UIEventTrigger, which runs delegate lists for the events its object receives (press, release, click).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		Run(pressed ? onPress : onRelease);
	}

	void OnClick()
	{
		Run(onClick);
	}

	void Run(List<EventDelegate> _list)
	{
		if (current != null || !enabled)
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(_list);
		}
		finally
		{
			current = null;
		}
	}
}
