using System;
using System.Globalization;
using SynoRel;
using SynoRel.concurrent;
using SynoRel.observable;

namespace FennoBex.UI
{
	public static class UIElementExtension
	{
		/// <summary>
		/// Shows the child's entries in the parent under "name.key" (a null name: under the key
		/// itself) and keeps them in step as the child changes.
		/// </summary>
		public static void attachSubMap(this MutableMap<string, object> parent, MutableMap<string, object> child, string name)
		{
			Function<string, string> toKey = key => name == null ? key : name + "." + key;
			foreach (var kv in child) {
				parent [toKey (kv.Key)] = kv.Value;
			}
			child.register (parent.bulk, new ChangeHandler<string, object> (
				(key, value) => parent [toKey (key)] = value,
				(key, value) => parent.remove (toKey (key)),
				(key, value, oldValue) => parent [toKey (key)] = value));
		}
	}

	/// <summary>
	/// A panel's data. It starts hidden: "active" is false until showPanel.
	/// </summary>
	public class UIPanelElement : MutableMap<string, object>
	{
		public const string activeKey = "active";

		/// <summary>
		/// Called with true when the panel is shown, false when hidden.
		/// </summary>
		public Procedure<bool> onEnable;

		public UIPanelElement()
		{
			this [activeKey] = false;
		}

		public void showPanel()
		{
			this [activeKey] = true;
			if (onEnable != null) onEnable (true);
		}

		public void hidePanel()
		{
			this [activeKey] = false;
			if (onEnable != null) onEnable (false);
		}
	}

	/// <summary>
	/// A button; its widget calls "onLeftClick" when pressed.
	/// </summary>
	public class ButtonElement : MutableMap<string, object>
	{
		Procedure leftClick;

		public ButtonElement()
		{
			this ["onLeftClick"] = new OnElementCallback (value => leftClick.dispatch ());
		}

		public void setLeftClick(Procedure procedure)
		{
			leftClick = procedure;
		}
	}

	/// <summary>
	/// A selectable area; its widget calls "onSelect" when selected.
	/// </summary>
	public class SelectableElement : MutableMap<string, object>
	{
		Procedure selectCallback;

		public SelectableElement()
		{
			this ["onSelect"] = new OnElementCallback (value => selectCallback.dispatch ());
		}

		public void setSelectCallback(Procedure procedure)
		{
			selectCallback = procedure;
		}
	}

	/// <summary>
	/// A slider; its widget calls "onValueChanged" with the new value, which is kept under
	/// "value" before onSliderChanged runs.
	/// </summary>
	public class SliderElement : MutableMap<string, object>
	{
		public Procedure<float> onSliderChanged;

		public SliderElement()
		{
			this ["onValueChanged"] = new OnElementCallback (value => {
				float val = Convert.ToSingle (value, CultureInfo.InvariantCulture);
				this ["value"] = val;
				if (onSliderChanged != null) onSliderChanged (val);
			});
		}

		/// <summary>
		/// Moves the slider without running onSliderChanged.
		/// </summary>
		public void setSliderValue(float val)
		{
			this ["value"] = val;
		}
	}

	/// <summary>
	/// A toggle; its widget calls "onValueChanged" with the new state, kept under "isOn" before
	/// onToggle runs.
	/// </summary>
	public class ToggleElement : MutableMap<string, object>
	{
		public Procedure<bool> onToggle;

		public ToggleElement()
		{
			this ["onValueChanged"] = new OnElementCallback (value => {
				bool isOn = Convert.ToBoolean (value, CultureInfo.InvariantCulture);
				this ["isOn"] = isOn;
				if (onToggle != null) onToggle (isOn);
			});
		}
	}

	/// <summary>
	/// A text input; its widget calls "onValueChanged" with the typed text, kept under "text".
	/// </summary>
	public class ValueInputElement : MutableMap<string, object>
	{
		public ValueInputElement()
		{
			this ["onValueChanged"] = new OnElementCallback (value => this ["text"] = value as string);
		}

		public string currentValue {
			get { return containsKey ("text") ? this ["text"] as string : null; }
		}
	}

	/// <summary>
	/// A list view; its rows are the sequence under "items".
	/// </summary>
	public class UISequence<T> : MutableMap<string, object>
	{
		public void setSequence(Seq<T> sequence)
		{
			this ["items"] = sequence;
		}
	}
}
