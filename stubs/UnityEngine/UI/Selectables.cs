// Stands in for part of Unity's engine: uGUI's input controls UnityEngine.UI.Toggle, InputField and Dropdown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; }
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text { get; set; }

			public OptionData(string text) { this.text = text; }
		}

		[System.Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		public List<OptionData> options { get; set; } = new List<OptionData>();
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
	}
}
