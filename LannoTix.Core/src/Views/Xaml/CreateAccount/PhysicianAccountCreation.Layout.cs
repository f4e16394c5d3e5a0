/*
 * Builds the whole physician sign-up page in code: page styles, a coloured header band with a
 * circular icon, and seven panels that share row 1 of one grid. The panels are three form steps, a
 * summary, a sending spinner, a success view and an error view. Every panel starts at opacity 0,
 * and all but Step1 also start hidden. Inputs and summary labels bind by property name to the
 * CreateAccountViewModel set as binding context. Small static factories build the repeated titles,
 * entries, buttons, error lists and summary rows.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Account;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.UserControls;
using System;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

public partial class PhysicianAccountCreation : ContentPage
{
	private Grid Header;
	private Grid IconContainer;
	private AwesomeLabelV6 PageIcon;
	/// <summary>
	/// Step and result panels are shown one at a time by changing their visibility and opacity.
	/// </summary>
	private StackLayout Step1;
	private StackLayout Step2;
	private StackLayout Step3;
	private StackLayout Summary;
	private StackLayout Sending;
	private StackLayout Success;
	private StackLayout Error;
	private ButtonLocked Step1ContinueButton;
	private ButtonLocked Step1CancelButton;
	private ButtonLocked Step2ContinueButton;
	private ButtonLocked Step2CancelButton;
	private ButtonLocked Step3ContinueButton;
	private ButtonLocked Step3CancelButton;
	private ButtonLocked SummaryContinueButton;
	private ButtonLocked SummaryCancelButton;
	private ButtonLocked SuccessContinueButton;
	private ButtonLocked ErrorContinueButton;
	private ButtonLocked ErrorCancelButton;

	private void InitializeComponent()
	{
		BackgroundColor = Theme.FormBackgroundColor;
		ControlTemplate = FindResource("TemplateBaseModal") as ControlTemplate;
		Title = "Création de compte";
		BindingContext = new CreateAccountViewModel();

		Resources.Add(new Style(typeof(Label))
		{
			Setters = { new Setter { Property = Label.TextColorProperty, Value = Theme.FormTextColor } }
		});
		Resources.Add(new Style(typeof(Span))
		{
			Setters = { new Setter { Property = Span.TextColorProperty, Value = Theme.FormTextColor } }
		});
		Resources.Add(new Style(typeof(Picker))
		{
			Setters =
			{
				new Setter { Property = Picker.TextColorProperty, Value = Colors.Black },
				new Setter { Property = Picker.TitleColorProperty, Value = Colors.Black }
			}
		});

		var formLabelStyle = new Style(typeof(Label))
		{
			Setters =
			{
				new Setter { Property = Label.TextColorProperty, Value = Colors.Black },
				new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
				new Setter { Property = Label.PaddingProperty, Value = new Thickness(0, 7, 0, 0) }
			}
		};
		Resources.Add("FormLabel", formLabelStyle);

		var entryFrameStyle = new Style(typeof(Microsoft.Maui.Controls.Frame))
		{
			Setters =
			{
				new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent },
				new Setter { Property = Microsoft.Maui.Controls.Frame.BorderColorProperty, Value = MaterialColor(MaterialColorEnum.Grey100) },
				new Setter { Property = Microsoft.Maui.Controls.Frame.PaddingProperty, Value = new Thickness(2) },
				new Setter { Property = View.MarginProperty, Value = new Thickness(20, 0, 20, 0) }
			}
		};
		Resources.Add("EntryFrame", entryFrameStyle);

		var formFrameStyle = new Style(typeof(Microsoft.Maui.Controls.Frame))
		{
			Setters =
			{
				new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White },
				new Setter { Property = Microsoft.Maui.Controls.Frame.BorderColorProperty, Value = Colors.Transparent },
				new Setter { Property = Microsoft.Maui.Controls.Frame.CornerRadiusProperty, Value = 10f },
				new Setter { Property = Microsoft.Maui.Controls.Frame.PaddingProperty, Value = new Thickness(20) },
				new Setter { Property = View.MarginProperty, Value = new Thickness(20) }
			}
		};
		Resources.Add("FormFrame", formFrameStyle);

		var formBorderStyle = new Style(typeof(Border))
		{
			Setters =
			{
				new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White },
				new Setter { Property = Border.StrokeProperty, Value = Brush.Transparent },
				new Setter
				{
					Property = Border.StrokeShapeProperty,
					Value = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(10) }
				},
				new Setter { Property = View.MarginProperty, Value = new Thickness(20) }
			}
		};
		Resources.Add("FormBorder", formBorderStyle);

		Header = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			}
		};

		Header.Children.Add(new Grid
		{
			BackgroundColor = Theme.ThemeColor,
			HeightRequest = 80,
			IsClippedToBounds = false,
			VerticalOptions = LayoutOptions.Start
		});

		IconContainer = new Grid
		{
			Padding = new Thickness(0, 15, 0, 0),
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(IconContainer, 0);
		Grid.SetRowSpan(IconContainer, 2);
		IconContainer.Children.Add(new Microsoft.Maui.Controls.Shapes.Ellipse
		{
			Fill = Theme.LoginButtonBackground,
			Stroke = Theme.BarTintColor,
			StrokeThickness = 4,
			WidthRequest = 100,
			HeightRequest = 100,
			HorizontalOptions = LayoutOptions.Center
		});
		PageIcon = new AwesomeLabelV6
		{
			TextColor = Theme.BarTintColor,
			FontSize = 65,
			Margin = new Thickness(2, 14, 0, 0),
			HorizontalOptions = LayoutOptions.Center
		};
		PageIcon.SetValue(AwesomeLabelV6.IconProperty, (AwesomeCharV6)2464);
		PageIcon.SetValue(AwesomeLabelV6.AwesomeStyleProperty, AwesomeStyleV6.Light);
		IconContainer.Children.Add(PageIcon);
		Header.Children.Add(IconContainer);

		// Step 1: identity
		Step1 = new StackLayout
		{
			Opacity = 0,
			Spacing = 6,
			Margin = new Thickness(10, 50, 10, 0)
		};
		Grid.SetRow(Step1, 1);
		Step1.Children.Add(CreateTitle("Nouveau compte praticien"));
		Step1.Children.Add(CreateDescription("Pour créer votre compte en tant que masseur-kinésithérapeute, merci de bien vouloir renseigner quelques informations."));

		var identityForm = new StackLayout { Spacing = 10 };
		var lastNameEntry = CreateEntry("Nom", new Binding("LastName", BindingMode.TwoWay));
		lastNameEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		identityForm.Children.Add(lastNameEntry);
		var firstNameEntry = CreateEntry("Prénom", new Binding("FirstName"));
		firstNameEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		identityForm.Children.Add(firstNameEntry);
		var phoneEntry = CreateEntry("Téléphone pro", new Binding("PhoneNumber"));
		phoneEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Telephone);
		identityForm.Children.Add(phoneEntry);
		identityForm.Children.Add(CreateErrorList(LoadErrorTemplate));
		Step1.Children.Add(new Border { Style = formBorderStyle, Content = identityForm });

		Step1ContinueButton = CreatePrimaryButton("Continuer");
		Step1.Children.Add(Step1ContinueButton);
		Step1CancelButton = CreateSecondaryButton("Annuler");
		Step1.Children.Add(Step1CancelButton);
		Header.Children.Add(Step1);

		// Step 2: credentials
		Step2 = new StackLayout
		{
			Spacing = 6,
			Opacity = 0,
			IsVisible = false,
			Margin = new Thickness(10, 50, 10, 0)
		};
		Grid.SetRow(Step2, 1);
		Step2.Children.Add(CreateTitle("Identifiants"));
		Step2.Children.Add(CreateDescription("Nous utilisons votre e-mail pour vous envoyer les messages de vos patients, les nouveautés et les factures."));

		var credentialsForm = new StackLayout();
		var emailEntry = CreateEntry("Email", new Binding("Email"));
		emailEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Email);
		emailEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		credentialsForm.Children.Add(emailEntry);
		var userNameEntry = CreateEntry("Identifiant", new Binding("UserName"));
		userNameEntry.SetValue(FrameEntry.IsTextPredictionEnabledProperty, false);
		userNameEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		credentialsForm.Children.Add(userNameEntry);
		var passwordEntry = CreateEntry("Mot de passe", new Binding("Password"));
		passwordEntry.SetValue(FrameEntry.IsPasswordProperty, true);
		passwordEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		credentialsForm.Children.Add(passwordEntry);
		credentialsForm.Children.Add(CreateErrorList(LoadErrorTemplate));
		Step2.Children.Add(new Border { Style = formBorderStyle, Content = credentialsForm });

		Step2ContinueButton = CreatePrimaryButton("Continuer");
		Step2.Children.Add(Step2ContinueButton);
		Step2CancelButton = CreateSecondaryButton("Précédent");
		Step2.Children.Add(Step2CancelButton);
		Header.Children.Add(Step2);

		// Step 3: location
		Step3 = new StackLayout
		{
			Spacing = 6,
			Opacity = 0,
			IsVisible = false,
			Margin = new Thickness(10, 50, 10, 0)
		};
		Grid.SetRow(Step3, 1);
		Step3.Children.Add(CreateTitle("Localisation"));
		Step3.Children.Add(CreateDescription("Saisissez votre adresse pour localiser votre cabinet sur une carte."));

		var locationForm = new StackLayout();
		var addressEntry = CreateEntry("Adresse", new Binding("Address"));
		addressEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		locationForm.Children.Add(addressEntry);
		var zipEntry = CreateEntry("Code postal", new Binding("Zipstr"));
		zipEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		locationForm.Children.Add(zipEntry);
		var cityEntry = CreateEntry("Ville", new Binding("City"));
		cityEntry.SetValue(FrameEntry.ShowHideKeyboardButtonProperty, true);
		locationForm.Children.Add(cityEntry);
		var countryPicker = new FramePicker { HorizontalOptions = LayoutOptions.Fill };
		countryPicker.SetBinding(FramePicker.ItemsProperty, new Binding("CountryList"));
		countryPicker.SetValue(FramePicker.PlaceholderProperty, "Pays");
		countryPicker.SetBinding(FramePicker.SelectedItemProperty, new Binding("SelectedCountry"));
		locationForm.Children.Add(countryPicker);
		locationForm.Children.Add(CreateErrorList(LoadErrorTemplate));
		Step3.Children.Add(new Border { Style = formBorderStyle, Content = locationForm });

		Step3ContinueButton = CreatePrimaryButton("Continuer");
		Step3.Children.Add(Step3ContinueButton);
		Step3CancelButton = CreateSecondaryButton("Précédent");
		Step3.Children.Add(Step3CancelButton);
		Header.Children.Add(Step3);

		// Summary
		Summary = new StackLayout
		{
			Spacing = 6,
			Opacity = 0,
			IsVisible = false,
			Margin = new Thickness(10, 50, 10, 0)
		};
		Grid.SetRow(Summary, 1);
		Summary.Children.Add(CreateTitle("Résumé"));
		Summary.Children.Add(CreateDescription("Vous êtes sur le point de créer un compte en tant que masseur-kinésithérapeute. Vérifiez vos informations avant la création de votre compte."));

		var summaryGrid = new Grid
		{
			RowSpacing = 10,
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)
			}
		};
		for (int row = 0; row < 9; row++)
		{
			summaryGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		}

		var emptyStringConverter = FindResource("EmptyStringToMessageConverter") as IValueConverter;
		AddSummaryRow(summaryGrid, formLabelStyle, 0, "Nom", new Binding("LastName"));
		AddSummaryRow(summaryGrid, formLabelStyle, 1, "Prénom", new Binding("FirstName"));
		AddSummaryRow(summaryGrid, formLabelStyle, 2, "Téléphone", new Binding("PhoneNumber", converter: emptyStringConverter, converterParameter: "Non fourni"));
		AddSummaryRow(summaryGrid, formLabelStyle, 3, "Email", new Binding("Email"));
		AddSummaryRow(summaryGrid, formLabelStyle, 4, "Identifiant", new Binding("UserName"));
		AddSummaryRow(summaryGrid, formLabelStyle, 5, "Adresse", new Binding("Address"));
		AddSummaryRow(summaryGrid, formLabelStyle, 6, "Code postal", new Binding("Zipstr"));
		AddSummaryRow(summaryGrid, formLabelStyle, 7, "Ville", new Binding("City"));
		AddSummaryRow(summaryGrid, formLabelStyle, 8, "Pays", new Binding("SelectedCountry"));
		Summary.Children.Add(new Microsoft.Maui.Controls.Frame { Style = formFrameStyle, Content = summaryGrid });

		SummaryContinueButton = CreatePrimaryButton("Créer mon compte");
		Summary.Children.Add(SummaryContinueButton);
		SummaryCancelButton = CreateSecondaryButton("Modifier");
		Summary.Children.Add(SummaryCancelButton);
		Header.Children.Add(Summary);

		// Sending
		Sending = new StackLayout
		{
			Spacing = 6,
			Opacity = 0,
			IsVisible = false,
			Margin = new Thickness(0, 50, 0, 0)
		};
		Grid.SetRow(Sending, 1);
		Sending.Children.Add(CreateTitle("Vérification en cours..."));
		Sending.Children.Add(new ActivityIndicator
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Start,
			Margin = new Thickness(80),
			Color = Colors.Black,
			IsRunning = true
		});
		Header.Children.Add(Sending);

		// Success
		Success = new StackLayout
		{
			Spacing = 12,
			Opacity = 0,
			IsVisible = false,
			Margin = new Thickness(0, 50, 0, 0),
			Padding = new Thickness(20, 40)
		};
		Grid.SetRow(Success, 1);

		var successIcon = new AwesomeSpanV6();
		successIcon.SetValue(AwesomeSpanV6.IconProperty, (AwesomeCharV6)1388);
		successIcon.SetValue(AwesomeSpanV6.AwesomeStyleProperty, AwesomeStyleV6.Light);
		Success.Children.Add(new Label
		{
			FontSize = 24,
			TextColor = MaterialColor(MaterialColorEnum.Green500),
			HorizontalOptions = LayoutOptions.Center,
			FormattedText = new FormattedString
			{
				Spans =
				{
					successIcon,
					new Span { Text = " Compte créé" }
				}
			}
		});

		var emailSpan = new Span { FontAttributes = FontAttributes.Bold };
		emailSpan.SetBinding(Span.TextProperty, new Binding("Email"));
		Success.Children.Add(new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin = new Thickness(0, 20, 0, 0),
			FormattedText = new FormattedString
			{
				Spans =
				{
					new Span { Text = "Vous allez recevoir un mail de confirmation à " },
					emailSpan,
					new Span { Text = ". Confirmez votre email pour utiliser l'application mobile et la plateforme. Vous pourrez synchroniser votre agenda, vos fiches patients et vos rendez-vous avec la plateforme agenda-praticien.example." }
				}
			}
		});
		Success.Children.Add(new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin = new Thickness(0, 20),
			Text = "Pour gérer vos patients et vos rendez-vous, vous pouvez également vous connecter à la plateforme agenda-praticien.example."
		});
		SuccessContinueButton = CreatePrimaryButton("Fermer");
		Success.Children.Add(SuccessContinueButton);
		Header.Children.Add(Success);

		// Error
		Error = new StackLayout
		{
			Spacing = 6,
			Opacity = 0,
			IsVisible = false,
			Margin = new Thickness(0, 50, 0, 0),
			Padding = new Thickness(20, 40)
		};
		Grid.SetRow(Error, 1);
		Error.Children.Add(new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.Center,
			Text = "Votre compte n'a pu être créé pour les raisons suivantes :"
		});
		Error.Children.Add(CreateErrorList(LoadErrorTemplate));
		ErrorContinueButton = CreatePrimaryButton("Modifier");
		Error.Children.Add(ErrorContinueButton);
		ErrorCancelButton = CreateSecondaryButton("Fermer");
		Error.Children.Add(ErrorCancelButton);
		Header.Children.Add(Error);

		Content = Header;
	}

	/// <summary>
	/// Looks in page resources first, then application resources, and returns null when neither has
	/// the key, so the callers' `as` casts give null instead of throwing.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
		{
			return value;
		}
		return null;
	}

	/// <summary>
	/// Resolves a material palette colour by calling the markup extension directly with a null
	/// service provider.
	/// </summary>
	private static Color MaterialColor(MaterialColorEnum color)
	{
		return new MaterialExtension { Color = color }.ProvideValue(null);
	}

	private static Label CreateTitle(string text)
	{
		return new Label
		{
			Text = text,
			FontSize = 24,
			HorizontalTextAlignment = TextAlignment.Center
		};
	}

	private static Label CreateDescription(string text)
	{
		return new Label
		{
			Text = text,
			FontSize = 16,
			HorizontalTextAlignment = TextAlignment.Center
		};
	}

	/// <summary>
	/// The placeholder is set as a fixed value while the text is bound, with the binding mode taken
	/// from the caller's Binding.
	/// </summary>
	private static FrameEntry CreateEntry(string placeholder, BindingBase text)
	{
		var entry = new FrameEntry();
		entry.SetValue(FrameEntry.PlaceholderProperty, placeholder);
		entry.SetBinding(FrameEntry.TextProperty, text);
		return entry;
	}

	/// <summary>
	/// Every call binds a new list to the same ValidationErrors source, so all four error lists on
	/// the page show the same items.
	/// </summary>
	private static StackLayout CreateErrorList(Func<object> loadTemplate)
	{
		var list = new StackLayout();
		list.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ValidationErrors"));
		BindableLayout.SetItemTemplate(list, new DataTemplate(loadTemplate));
		return list;
	}

	private static ButtonLocked CreatePrimaryButton(string text)
	{
		return new ButtonLocked
		{
			Text = text,
			BorderColor = Theme.LoginButtonBackground,
			TextColor = Theme.LoginButtonBackground,
			BackgroundColor = Theme.ThemeColor
		};
	}

	private static ButtonLocked CreateSecondaryButton(string text)
	{
		return new ButtonLocked
		{
			Text = text,
			BorderColor = Theme.LoginTextColor,
			TextColor = Theme.LoginButtonColor,
			BackgroundColor = Theme.LoginButtonBackground
		};
	}

	/// <summary>
	/// The row index must fall within the nine rows the summary grid defines; the caption goes in
	/// column 0 and the bound value in column 1.
	/// </summary>
	private static void AddSummaryRow(Grid grid, Style style, int row, string caption, BindingBase value)
	{
		var captionLabel = new Label { Text = caption, Style = style };
		Grid.SetRow(captionLabel, row);
		Grid.SetColumn(captionLabel, 0);
		grid.Children.Add(captionLabel);

		var valueLabel = new Label { Style = style };
		valueLabel.SetBinding(Label.TextProperty, value);
		Grid.SetRow(valueLabel, row);
		Grid.SetColumn(valueLabel, 1);
		grid.Children.Add(valueLabel);
	}
}
