/*
 * A MAUI Grid control wraps an inner Editor with an optional leading icon and a microphone button,
 * exposing text, placeholder, keyboard, auto-size and icon as bindable properties. Each property
 * setter returns early on an unchanged value, stores the value through SetValue, then calls
 * OnPropertyChanged. The override of OnPropertyChanged applies PlaceholderIcon and DisableAutoSize
 * to the inner icon and editor. Weather.Umbrella is the icon default, and choosing it hides the
 * icon.
 */
namespace LannoTix.Core.Views.UserControls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Views.MarkupExtensions;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Services;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FrameEditor : Grid
{
    public FrameEditor()
    {
        InitializeComponent();

        // This must run after InitializeComponent, because the named panel, editor and button are
        // created there. The wrapper instance is not kept in a field.
        new SpeechRecognizerWrapper(PermissionPanel, InnerEditor, MicButton);
    }
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        switch (propertyName)
        {
            case nameof(PlaceholderIcon):
                // Umbrella hides the icon and gives the text 10 padding on both sides. Any other
                // icon is shown with 10 left padding, and the text's left padding shrinks to 5.
                if (PlaceholderIcon == Weather.Umbrella)
                {
                    FrameIcon.IsVisible = false;
                    FrameText.Padding = new Thickness(10, 0);
                }
                else
                {
                    FrameIcon.IsVisible = true;
                    FrameIcon.Icon = PlaceholderIcon;
                    FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                    FrameText.Padding = new Thickness(5, 0, 10, 0);
                }
                break;

            case nameof(DisableAutoSize):
                // With true the editor keeps a fixed height; with false it resizes as the text
                // changes.
                InnerEditor.AutoSize = DisableAutoSize ? EditorAutoSizeOption.Disabled : EditorAutoSizeOption.TextChanges;
                break;
            default:
                break;
        }

        // Runs after the inner controls are updated, so PropertyChanged listeners see the adjusted
        // layout.
        base.OnPropertyChanged(propertyName);
    }
    public bool DisableAutoSize
    {
        get => (bool)GetValue(DisableAutoSizeProperty);
        set
        {
            if (DisableAutoSize == value) return;
            SetValue(DisableAutoSizeProperty, value);
            // The caller name fills in "DisableAutoSize", which matches the case in the override.
            OnPropertyChanged();
        }
    }

    public string Text
    {
        // Interpolation turns a stored null into "", so the getter never returns null, even with
        // the null default.
        get => $"{GetValue(TextProperty)}";
        set
        {
            if (Text == value) return;
            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }
    public string Placeholder
    {
        get => $"{GetValue(PlaceholderProperty)}";
        set
        {
            if (Placeholder == value) return;
            SetValue(PlaceholderProperty, value);
            OnPropertyChanged();
        }
    }
    public Keyboard Keyboard
    {
        // Yields null if the stored value is not a Keyboard.
        get => GetValue(KeyboardProperty) as Keyboard;
        set
        {
            if (Keyboard == value) return;
            SetValue(KeyboardProperty, value);
            OnPropertyChanged();
        }
    }

    public AwesomeCharV6 PlaceholderIcon
    {
        // Falls back to Umbrella when nothing of the icon type is stored.
        get => GetValue(PlaceholderIconProperty) is not AwesomeCharV6 icon ? Weather.Umbrella : icon;
        set
        {
            if (PlaceholderIcon == value) return;
            SetValue(PlaceholderIconProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Gives callers direct access to the inner editor.
    /// </summary>
    public Editor Editor => InnerEditor;

    /// <summary>
    /// Only Text defaults to two-way binding; the other properties are one-way.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(FrameEditor), null, BindingMode.TwoWay);
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FrameEditor), null, BindingMode.OneWay);
    public static readonly BindableProperty DisableAutoSizeProperty = BindableProperty.Create(nameof(DisableAutoSize), typeof(bool), typeof(FrameEditor), false, BindingMode.OneWay);
    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(FrameEditor), Keyboard.Default, BindingMode.OneWay);
    public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(AwesomeCharV6), typeof(FrameEditor), Weather.Umbrella, BindingMode.OneWay);
}
