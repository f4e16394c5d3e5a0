using LannoTix.Core.Models.Db;


namespace LannoTix.Core.Resources.Styles;

public partial class Templates : ResourceDictionary
{
    /// <summary>
    /// Must run InitializeComponent so the XAML templates exist when merged.
    /// </summary>
    public Templates()
    {
        InitializeComponent();
    }
}
