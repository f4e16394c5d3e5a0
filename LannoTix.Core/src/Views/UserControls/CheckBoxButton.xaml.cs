/*
 * A bordered toggle button that shows an icon glyph and text and flips its checked state on each
 * tap. Each public property is backed by a bindable property whose setter ignores an unchanged
 * value. Every change then reaches the OnPropertyChanged override, which pushes the new value into
 * the child views ContentLabel, ContentSpan or ContentIcon. A tap inverts IsToggled, which
 * recolours the control, and then raises Toggled.
 */
using Microsoft.Maui;using Microsoft.Maui.Controls;using Microsoft.Maui.Graphics;
using LannoTix.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views.UserControls;

public partial class CheckBoxButton : Border
{
	/// <summary>
	/// Two-way by default, so a state flipped by a tap is written back to the bound source.
	/// </summary>
	public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CheckBoxButton), false, BindingMode.TwoWay);

	public event EventHandler Toggled;
	
	public static readonly BindableProperty TextProperty = BindableProperty.Create(
		nameof(Text),
		typeof(string),
		typeof(CheckBoxButton),
		null,
		BindingMode.OneWay
	);
	
	public static readonly BindableProperty AwesomeStyleProperty = BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(CheckBoxButton), AwesomeStyleV6.Solid, BindingMode.OneWay);
	public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(CheckBoxButton), AwesomeCharV6.check, BindingMode.OneWay);
	public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CheckBoxButton), 18d, BindingMode.OneWay);
	
	public bool IsToggled
	{
		get => (bool)GetValue(IsToggledProperty);
		set
		{
			if(value.Equals(IsToggled))
				return;
			
			SetValue(IsToggledProperty, value);
			OnPropertyChanged(nameof(IsToggled));
		}
	}
	
	public string Text
	{
		get => (string)GetValue(TextProperty);
		set
		{
			if(string.Equals(Text, value, StringComparison.Ordinal))
				return;
			
			SetValue(TextProperty, value);
			OnPropertyChanged();
		}
	}
	
	public AwesomeStyleV6 AwesomeStyle
	{
		get => (AwesomeStyleV6)GetValue(AwesomeStyleProperty);
		set
		{
			if(value.Equals(AwesomeStyle))
				return;
			
			SetValue(AwesomeStyleProperty, value);
			OnPropertyChanged();
		}
	}
	
	public AwesomeCharV6 Icon
	{
		get => (AwesomeCharV6)GetValue(IconProperty);
		set
		{
			if(value.Equals(Icon))
				return;
			
			SetValue(IconProperty, value);
			OnPropertyChanged();
		}
	}
	
	public double FontSize
	{
		get => (double)GetValue(FontSizeProperty);
		set
		{
			if(value.Equals(FontSize))
				return;
			
			SetValue(FontSizeProperty, value);
			OnPropertyChanged();
		}
	}
	
	public CheckBoxButton()
	{
		InitializeComponent();
	}
	
	/// <summary>
	/// Runs for the setters' explicit calls and for values set by bindings, since
	/// BindableObject.SetValue also raises property change notifications; it maps each property
	/// name to the child view that property drives.
	/// </summary>
	protected override void OnPropertyChanged(string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		switch (propertyName)
		{
			case nameof(IsToggled):
				// On shows a Primary200 background with white text; off shows a white background
				// with black text.
				if (IsToggled)
				{
					this.BackgroundColor = MaterialHelper.EnumToColor(MaterialColorEnum.Primary200);
					ContentLabel.TextColor = Colors.White;
				}
				else
				{
					this.BackgroundColor = Colors.White;
					ContentLabel.TextColor = Colors.Black;
				}
				
				break;
			
			case nameof(Text):
				ContentSpan.Text = Text;
				break;
			
			case nameof(Icon):
			case nameof(AwesomeStyle):
				this.SetFont();
				break;
			
			case nameof(FontSize):
				ContentLabel.FontSize = FontSize;
				break;
		}
	}
	
	private void SetFont()
	{
		// The trailing space keeps a gap between the glyph and whatever text follows it.
		this.ContentIcon.Text = AwesomeV6.Icons[this.Icon] + " ";

		// Icon and AwesomeStyle share this path because the glyph only renders correctly in the
		// font file matching its style.
		var fontFile = FontHelper.GetFontFile(this.AwesomeStyle);
		ContentIcon.FontFamily = fontFile;
	}

	private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
	{
		// The flip happens before Toggled is raised, so handlers read the new IsToggled.
		IsToggled = !IsToggled;
		Toggled?.Invoke(sender, e);
	}
}
