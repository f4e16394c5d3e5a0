/*
 * Code-behind for a cards page that takes its view model from the binding context once and routes
 * button taps to card-reading pages. A card reader tap opens the Vitale or CPS page depending on
 * the tapped reader's card type. The other button opens the Vitale page without any reader.
 */
using System;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Pages;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Billing;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class CardsHomeView : ICardsPage
{
    #region Constructor

    public CardsHomeView()
    {
        InitializeComponent();

        // Null when the binding context is not a CardsHomeViewModel, which makes every card reader
        // tap return early.
        _cardsHomeViewModel = BindingContext as CardsHomeViewModel;
    }

    #endregion
    
    #region Methods

    private async void CardReaderButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        // The tapped element's binding context must be a CardReaderInfo.
        if ((sender as VisualElement)?.BindingContext is not CardReaderInfo cardInfo || _cardsHomeViewModel == null)
            return;
        
        switch (cardInfo.CardType)
        {
            case CardType.Vitale:
                await Navigation.PushAsync(new PageContainer<ReadVitaleView>(new ReadVitaleViewModel(cardInfo)));
                break;
            case CardType.CPS:
            // An undefined card type is sent to the CPS page as well.
            case CardType.Undefined:
                await Navigation.PushAsync(new PageContainer<ReadCPSView>(new ReadCPSViewModel(cardInfo)));
                break;
            // No card means no navigation.
            case CardType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async void ADRiButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // The Vitale view model is built without reader info.
        await Navigation.PushAsync(new PageContainer<ReadVitaleView>(new ReadVitaleViewModel()));
    }

    #endregion

    #region Fields

    private readonly CardsHomeViewModel? _cardsHomeViewModel;

    #endregion
}
