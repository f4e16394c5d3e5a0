using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.ViewModels.Parameters;
using CheckBox = LannoTix.Core.Views.UserControls.CheckBox;

namespace LannoTix.Core.Views.Xaml.Parameters;

public partial class SmsParametersView : ScrollView, IWrappedView
{
	public SmsParametersView()
	{
        this.InitializeComponent();
	}

	private sealed partial class md
	{
		internal object LoadDataTemplate()
		{
			var grid = new Grid();
			// The name takes whatever width the two Auto switch columns leave.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label();
			Grid.SetColumn(nameLabel, 0);
			// Binding paths are plain strings, so renaming FullName, Sim1, Sim2 or HasManySim
			// breaks them without a compile error.
			nameLabel.SetBinding(Label.TextProperty, "FullName");
			grid.Children.Add(nameLabel);

			var sim1CheckBox = new CheckBox();
			Grid.SetColumn(sim1CheckBox, 1);
			sim1CheckBox.SetBinding(CheckBox.IsToggledProperty, "Sim1");
			grid.Children.Add(sim1CheckBox);

			var sim2CheckBox = new CheckBox();
			Grid.SetColumn(sim2CheckBox, 2);
			sim2CheckBox.SetBinding(CheckBox.IsToggledProperty, "Sim2");
			// Hidden on single-SIM devices, so its Auto column collapses and only the first switch
			// remains.
			sim2CheckBox.SetBinding(VisualElement.IsVisibleProperty, "HasManySim");
			grid.Children.Add(sim2CheckBox);

			return grid;
		}
	}
}
