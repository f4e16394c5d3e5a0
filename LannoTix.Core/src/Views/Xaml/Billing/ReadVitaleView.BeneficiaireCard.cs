/*
 * Builds, in code, the visual tree for one beneficiary entry in the reader view's list. Each item
 * is a card with a checkbox bound to the item's IsSelected and a styled, tappable border. The
 * border shows the item, a warning when no patient record is linked, a list of errors, and a
 * patient count with an icon. Style, converter and colour lookups go through
 * CreateServiceProvider, which passes the chain of enclosing elements, innermost first, followed
 * by this template's own parentValues, so that resources can be resolved before the elements are
 * attached to a page.
 */
#pragma warning disable
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.Views.MarkupExtensions;

namespace LannoTix.Core.Views.Xaml.Billing
{
    public partial class ReadVitaleView : global::Microsoft.Maui.Controls.ContentView, global::LannoTix.Core.Interfaces.Billing.IContentPage
    {
        private sealed partial class BeneficiaireCardTemplate
        {
            /// <summary>
            /// Returns a new, independent tree on each call, so every item in the list gets its own
            /// controls bound to its own context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The outer grid has an Auto column that holds the checkbox, a Star column that
                // holds the card, and caps the whole card at 400 units wide.
                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
                    MaximumWidthRequest = 400d
                };

                var selectedCheckBox = new LannoTix.Core.Views.UserControls.CheckBox();
                selectedCheckBox.SetBinding(LannoTix.Core.Views.UserControls.CheckBox.IsToggledProperty, new Binding(nameof(BeneficiaireViewModel.IsSelected)));
                grid.Children.Add(selectedCheckBox);

                var border = new Border();
                // The "BorderButton" style is resolved while the border is not yet in the grid, so
                // the grid is passed explicitly as a parent for the resource lookup.
                border.SetValue(VisualElement.StyleProperty, new StaticResourceExtension { Key = "BorderButton" }.ProvideValue(CreateServiceProvider(VisualElement.StyleProperty, border, grid)));
                Grid.SetColumn(border, 1);
                border.Margin = new Thickness(4d);

                var contentGrid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
                    RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) }
                };
                var tapGesture = new TapGestureRecognizer();
                // Tapping anywhere inside the card's content raises the root view's handler, which
                // is separate from toggling the checkbox.
                tapGesture.Tapped += root.BeneficiaireButton_OnClicked;
                contentGrid.GestureRecognizers.Add(tapGesture);

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path "." binds to the item itself instead of one of its properties.
                nameLabel.SetBinding(Label.TextProperty, new Binding("."));
                nameLabel.TextColor = ProvideMaterial(MaterialColorEnum.Primary, nameLabel, contentGrid, border, grid);
                nameLabel.Padding = new Thickness(0d);
                contentGrid.Children.Add(nameLabel);

                var noPatientLabel = new Label();
                Grid.SetRow(noPatientLabel, 1);
                var hasPatientBinding = new Binding(nameof(BeneficiaireViewModel.HasPatient));
                // The inverted HasPatient value drives visibility, so this warning shows only when
                // HasPatient is false.
                hasPatientBinding.Converter = (IValueConverter)new StaticResourceExtension { Key = "InverseBoolConverter" }.ProvideValue(CreateServiceProvider(typeof(Binding).GetProperty(nameof(Binding.Converter)), hasPatientBinding, noPatientLabel, contentGrid, border, grid));
                noPatientLabel.SetBinding(VisualElement.IsVisibleProperty, hasPatientBinding);
                noPatientLabel.HorizontalOptions = LayoutOptions.Center;
                noPatientLabel.VerticalOptions = LayoutOptions.Center;
                noPatientLabel.TextColor = ProvideMaterial(MaterialColorEnum.Secondary, noPatientLabel, contentGrid, border, grid);
                noPatientLabel.Padding = new Thickness(0d);
                var warningSpan = new AwesomeSpanV6();
                warningSpan.SetValue(AwesomeSpanV6.IconProperty, AwesomeCharV6.CircleExclamation);
                noPatientLabel.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        warningSpan,
                        new Span { Text = " Aucune fiche associée", FontAttributes = FontAttributes.Italic, FontSize = 12d }
                    }
                };
                contentGrid.Children.Add(noPatientLabel);

                var errorsLayout = new VerticalStackLayout();
                // Each entry in Errors becomes one child built by the nested error template,
                // stacked vertically in row 2.
                errorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(BeneficiaireViewModel.Errors)));
                Grid.SetRow(errorsLayout, 2);
                var errorTemplate = new DataTemplate();
                var errorTemplateLoader = new ErrorTemplate
                {
                    parentValues = new object[] { errorTemplate, errorsLayout, contentGrid, border, grid }.Concat(parentValues).ToArray(),
                    root = root
                };
                // Only the loader method is assigned here, so error rows are built later by the
                // bindable layout, once per error item.
                errorTemplate.LoadTemplate = errorTemplateLoader.LoadDataTemplate;
                BindableLayout.SetItemTemplate(errorsLayout, errorTemplate);
                contentGrid.Children.Add(errorsLayout);

                var patientsLayout = new HorizontalStackLayout();
                // No row is set, so the count and icon sit in row 0, to the right of the name.
                Grid.SetColumn(patientsLayout, 1);

                var patientCountLabel = new Label();
                // Patients.Count is rendered as text, for example a beneficiary with two linked
                // patients shows "2" before the user icon.
                patientCountLabel.SetBinding(Label.TextProperty, new Binding("Patients.Count"));
                patientCountLabel.FontAttributes = FontAttributes.Italic;
                patientCountLabel.Margin = new Thickness(0d, 1d);
                patientCountLabel.TextColor = ProvideMaterial(MaterialColorEnum.Secondary, patientCountLabel, patientsLayout, contentGrid, border, grid);
                patientCountLabel.Padding = new Thickness(0d);
                patientsLayout.Children.Add(patientCountLabel);

                var patientIcon = new AwesomeIconsV6();
                patientIcon.SetValue(AwesomeLabelV6.IconProperty, AwesomeCharV6.User);
                patientIcon.SetValue(AwesomeLabelV6.AwesomeStyleProperty, AwesomeStyleV6.Regular);
                patientIcon.SetValue(View.MarginProperty, new Thickness(8d, 4d, 4d, 4d));
                patientIcon.SetValue(Label.TextColorProperty, ProvideMaterial(MaterialColorEnum.Secondary, patientIcon, patientsLayout, contentGrid, border, grid));
                patientsLayout.Children.Add(patientIcon);

                contentGrid.Children.Add(patientsLayout);
                border.Content = contentGrid;
                grid.Children.Add(border);
                return grid;
            }

            /// <summary>
            /// Puts the given targets in front of parentValues, so the nearest element comes first.
            /// A single SimpleValueTargetProvider serves the target, reference and root-object
            /// requests, with no name scopes.
            /// </summary>
            private XamlServiceProvider CreateServiceProvider(object targetProperty, params object[] targets)
            {
                var valueTargetProvider = new SimpleValueTargetProvider(targets.Concat(parentValues).ToArray(), targetProperty, Array.Empty<INameScope>(), root);
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
                serviceProvider.Add(typeof(IRootObjectProvider), valueTargetProvider);
                return serviceProvider;
            }

            /// <summary>
            /// The target property is always Label.TextColorProperty, which matches every caller
            /// here, including the icon whose text colour is set through that same property.
            /// </summary>
            private Color ProvideMaterial(MaterialColorEnum color, params object[] targets)
            {
                var material = new MaterialExtension { Color = color };
                return material.ProvideValue(CreateServiceProvider(Label.TextColorProperty, targets));
            }
        }
    }
}
