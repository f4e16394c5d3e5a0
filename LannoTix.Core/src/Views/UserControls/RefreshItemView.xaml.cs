/*
 * Shows one refresh item as a title label next to a status area that is either an icon or a
 * running activity indicator. Title writes straight into the label, while State is stored as a
 * bindable property. The OnPropertyChanged override reacts to the State name by choosing which
 * visual is shown and which glyph the icon carries.
 */
using LannoTix.Core.Models.Enums;
using Mobile.Core.Views.AwesomeV6;


namespace LannoTix.Core.Views.UserControls;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RefreshItemView : Grid
{
    /// <summary>
    /// Defaults to Waiting, and no propertyChanged callback is registered, so visual updates come
    /// only from the OnPropertyChanged override below.
    /// </summary>
    public static readonly BindableProperty StateProperty = BindableProperty.Create("State", typeof(RefreshState), typeof(RefreshItemView), RefreshState.Waiting, propertyChanged: null);

    private string _title;

    public RefreshItemView()
    {
	    InitializeComponent();
    }

    public string Title
    {
	    get
        {
		    return _title;
	    }
	    set
        {
		    // An unchanged title, including null replaced by null, skips both the notification and
		    // the label write.
		    if (!string.Equals(_title, value, StringComparison.Ordinal))
            {
			    _title = value;
			    OnPropertyChanged(nameof(Title));
			    TitleLabel.Text = value;
		    }
	    }
    }

    public RefreshState State
    {
	    get
        {
		    return (RefreshState)GetValue(StateProperty);
	    }
	    set
        {
		    if (State != value)
            {
			    SetValue(StateProperty, value);
			    OnPropertyChanged(nameof(State));
		    }
	    }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
	    // SetValue on a bindable property also raises OnPropertyChanged with its name, so a State
	    // set through a binding reaches this switch as well as the explicit call in the setter.
	    if (propertyName == "State")
        {
		    switch (State)
            {
		    case RefreshState.Waiting:
			    Icon.IsVisible = true;
			    ActivityIndicator.IsVisible = false;
			    ActivityIndicator.IsRunning = false;
			    Icon.Icon = AwesomeCharV6.SyncAlt;
			    break;
		    case RefreshState.InProgress:
			    // The icon keeps whatever glyph it had and is only hidden while the indicator
			    // spins.
			    Icon.IsVisible = false;
			    ActivityIndicator.IsVisible = true;
			    ActivityIndicator.IsRunning = true;
			    break;
		    case RefreshState.Success:
			    Icon.IsVisible = true;
			    ActivityIndicator.IsVisible = false;
			    ActivityIndicator.IsRunning = false;
			    Icon.Icon = AwesomeCharV6.CheckCircle;
			    break;
		    case RefreshState.Error:
			    Icon.IsVisible = true;
			    ActivityIndicator.IsVisible = false;
			    ActivityIndicator.IsRunning = false;
			    Icon.Icon = AwesomeCharV6.Times;
			    break;
		    default:
			    // Any enum value outside the four handled states is rejected.
			    throw new ArgumentOutOfRangeException();
		    }
	    }

	    base.OnPropertyChanged(propertyName);
    }
}
