/*
 * A Grid-based picker control that shows a placeholder icon and text next to an inner Picker, and
 * keeps that Picker's selection in step with a bindable SelectedItem. Property changes pass
 * through OnPropertyChanged, which sets icon visibility, padding and rotation and passes
 * SelectedItem to SelectPickerItem. In the other direction, the Picker's index-change handler
 * copies its chosen PickerItem back into SelectedItem and re-raises SelectedIndexChanged. Items
 * are matched by Key, not by reference.
 */
using System.Collections;
using System.Linq;
using Mobile.Core.Models;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Services;

namespace LannoTix.Core.Views.UserControls;

#region Binders

public partial class FramePicker
{
	public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FramePicker));
	/// <summary>
	/// Icon.Default as the default value means "no icon", and OnPropertyChanged hides the icon for
	/// it.
	/// </summary>
	public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(AwesomeCharV6), typeof(FramePicker), (AwesomeCharV6)Icon.Default);
	public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(IList), typeof(FramePicker));
	public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(FramePicker), null, BindingMode.TwoWay);
	public static readonly BindableProperty PlaceHolderIconRotationProperty = BindableProperty.Create(nameof(PlaceHolderIconRotation), typeof(double), typeof(FramePicker), null, BindingMode.TwoWay);
}

#endregion

public partial class FramePicker : Grid
{
	#region Constructors

	public FramePicker()
	{
		InitializeComponent();
	}

	#endregion

	#region Methods

	protected override void OnPropertyChanged(string propertyName = null)
	{
		switch (propertyName)
		{
			// This guarded case must stay above the general PlaceholderIcon case so the default
			// value hides the icon and gives the text symmetric 10-unit padding.
			case nameof(PlaceholderIcon) when PlaceholderIcon == (AwesomeCharV6)Icon.Default:
				FrameIcon.IsVisible = false;
				FrameText.Padding = new Thickness(10, 0);
				break;

			case nameof(PlaceholderIcon):
				FrameIcon.IsVisible = true;
				FrameIcon.Icon = PlaceholderIcon;
				FrameIcon.Padding = new Thickness(10, 0, 0, 0);
				FrameText.Padding = new Thickness(5, 0, 10, 0);
				break;

			case nameof(PlaceHolderIconRotation):
				FrameIcon.Rotation = PlaceHolderIconRotation;
				break;

			case nameof(SelectedItem):
				SelectPickerItem(SelectedItem);
				break;
		}

		base.OnPropertyChanged(propertyName);
	}

	private void SelectPickerItem(object item)
	{
		// Every ItemsSource element must be a PickerItem, because Cast throws on any other element
		// type.
		var list = Picker.ItemsSource.Cast<PickerItem>();
		switch (item)
		{
			case PickerItem pickerItem:
			{
				// Matching by Key lets a different PickerItem instance with an equal Key select
				// the list's own instance, or null when no key matches.
				var itemToSet = list.FirstOrDefault(x => Equals(x.Key, pickerItem.Key));
				// The selection is assigned only when the Picker is empty or holds a different
				// key, which avoids redundant index-change events.
				if (Picker.SelectedItem is PickerItem selectedItem && !Equals(itemToSet?.Key, selectedItem.Key) || Picker.SelectedItem == null)
				{
					Picker.SelectedItem = itemToSet;
				}

				break;
			}

			case int itemInt:
			{
				// For example, the value 3 selects the element whose Key is 3; if none matches,
				// the result is null and the selection is cleared.
				var itemToSet = list.FirstOrDefault(x => (int)x.Key == itemInt);
				Picker.SelectedItem = itemToSet;

				break;
			}
		}
	}

	private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
	{
		//If picker.SelectedItem and FramePicker.SelectedItem are of different type
		//Binding break
		//We make it manually

		if (sender is not Picker picker || picker.SelectedItem is not PickerItem pickerItem)
		{
			SelectedIndexChanged?.Invoke(sender, e);
		}
		else
		{
			// An int SelectedItem is compared directly, so SelectedItem 3 and a picked item with
			// Key 3 count as equal and the int is kept.
			if (!Equals(SelectedItem is PickerItem item ? item.Key : SelectedItem, pickerItem.Key))
			{
				// This write re-enters SelectPickerItem, which finds the same key and does not
				// reassign, so the round trip stops.
				SelectedItem = pickerItem;
			}

			SelectedIndexChanged?.Invoke(sender, e);
		}
	}

	#endregion

	#region Event Handlers

	public event EventHandler SelectedIndexChanged;

	#endregion

	#region Properties

	public IList Items
	{
		get => GetValue(ItemsProperty) as IList;
		set
		{
			if (Equals(Items, value))
			{
				return;
			}

			SetValue(ItemsProperty, value);
			OnPropertyChanged();
		}
	}

	public object SelectedItem
	{
		get => GetValue(SelectedItemProperty);
		set
		{
			if (Equals(SelectedItem, value))
			{
				return;
			}

			SetValue(SelectedItemProperty, value);

			OnPropertyChanged();
		}
	}
	
	public string Placeholder
	{
		// String interpolation turns an unset (null) value into an empty string.
		get => $"{GetValue(PlaceholderProperty)}";
		set
		{
			if (string.Equals(Placeholder, value, StringComparison.Ordinal))
			{
				return;
			}

			SetValue(PlaceholderProperty, value);
			OnPropertyChanged();
		}
	}

	public AwesomeCharV6 PlaceholderIcon
	{
		get => (GetValue(PlaceholderIconProperty) as AwesomeCharV6?) ?? (AwesomeCharV6)Icon.Default;
		set
		{
			if (PlaceholderIcon == value)
			{
				return;
			}

			SetValue(PlaceholderIconProperty, value);
			OnPropertyChanged();
		}
	}

	public double PlaceHolderIconRotation
	{
		get => (GetValue(PlaceHolderIconRotationProperty) as double?) ?? 0;
		set
		{
			if (PlaceHolderIconRotation == value)
			{
				return;
			}

			SetValue(PlaceHolderIconRotationProperty, value);
			OnPropertyChanged();
		}
	}

	#endregion
}
