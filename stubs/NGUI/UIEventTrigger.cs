// Stand-in for part of the NGUI plug-in: UIEventTrigger, which runs delegate lists for the events its object receives.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (current != null || !enabled)
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
