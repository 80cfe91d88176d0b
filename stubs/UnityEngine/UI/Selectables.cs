// Stands in for part of Unity's engine: uGUI's input controls UnityEngine.UI.Toggle, InputField and Dropdown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : MonoBehaviour
	{
		[System.Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool isOn_;

		/// <summary>Turned on or off; a change calls onValueChanged (what a scene wires to its handler).</summary>
		public bool isOn
		{
			get { return isOn_; }
			set
			{
				if (isOn_ == value) return;
				isOn_ = value;
				onValueChanged.Invoke(value);
			}
		}

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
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

		int value_;

		public List<OptionData> options { get; set; } = new List<OptionData>();
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		/// <summary>The index of the option chosen; choosing another calls onValueChanged with it.</summary>
		public int value
		{
			get { return value_; }
			set
			{
				if (value_ == value) return;
				value_ = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
