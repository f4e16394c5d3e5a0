/*
 * Builds a feedback and sharing page with a button that opens a contact form as a modal, a button
 * that opens a mail composer prefilled with an HTML invitation, and a like button. Every element
 * starts hidden, at opacity 0 or scale 0. The constructor starts an animation that drops the title
 * in, scales the other blocks in one after another, and lastly fades in a thanks label. All
 * timings derive from App.AnimationSpeed.
 */
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Utils;
using LannoTix.Core.Views.Xaml;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Icons = Mobile.Core.Resources.Assets.AwesomeIcons;

namespace LannoTix.Core.Views
{
    public class SharingPage : ContentPageBase
    {
        private readonly AwesomButtonText _contactFormButton;
        private readonly Label _title;
        private readonly Label _subTitle;
        private readonly Label _subTitle2;
        private readonly View _facebookButtons;
        private readonly AwesomButtonText _sendMails;
        private readonly View _thanksLabel;
        /// <summary>
        /// The multiply runs before the integer division. Speed 300 gives 600 / 3 = 200 ms, and
        /// speed 250 gives 500 / 3 = 166 ms. Being static readonly, it is computed once when the
        /// type initializes.
        /// </summary>
        private static readonly int TransitionDelay = 2 * App.AnimationSpeed / 3;
        private const string MailTitle = "Je souhaite te faire découvrir MonRdvKiné";
        private const string MailBody = "<div><p>Salut, <br/><br/>Je souhaite partager avec toi mon expérience avec MonRdvKiné. C'est un agenda connecté pour faciliter le quotidien des kinés. Cela inclut le partage avec les collègues, les applications mobiles, le rappel automatique par SMS, la prise de rdv en ligne configurable, un site internet, la proposition de rdv par mail ou sms pour combler un trou. Ça facilite bien les relations au sein du cabinet et avec les patients pour diminuer les coups de fil.</p><p>Tu peux découvrir l'application à cette adresse <a href=\"https://agenda.example/App/Agenda\">https://agenda.example/App/Agenda</a>. Tu as également une application mobile <a href=\"https://apps.example/ios\">iPhone</a>, <a href=\"https://apps.example/android\">Android</a> et <a href=\"https://apps.example/windowsphone\">Windows Phone</a>. J'espère que ça te plaira.</p><p>À bientôt!</p></div>";

        public SharingPage()
        {
            Title = "MonRdvKiné";

            _title = new Label
            {
                Text = "Vos impressions sont les bienvenues",
                TextColor = Theme.TitleColor,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = Device.Styles.TitleStyle,
                Opacity = 0
            };

            _subTitle = new Label
            {
                Text = "MonRdvKiné est une application développée spécialement pour les kinés. Pour faire des critiques ou des remarques, j'utilise le formulaire suivant :",
                HorizontalTextAlignment = TextAlignment.Center,
                Scale = 0
            };

            _contactFormButton = new AwesomButtonText(
                "Formulaire",
                Icons.EnvelopeOpen,
                new Command(o => Navigation.PushModalAsync(new ContactView()))
            ) { Scale = 0 };

            _subTitle2 = new Label
            {
                Text = "Pour faire connaitre l'application à mes connaissances et mon réseau, : ",
                HorizontalTextAlignment = TextAlignment.Center,
                Scale = 0
            };

            _facebookButtons = Facebook();

            // The device service is resolved at tap time. It gets an empty recipient, the fixed
            // subject and the HTML body.
            _sendMails = new AwesomButtonText(
                "J'envoie des mails",
                Icons.MailBulk,
                new Command(o => MobileUnity.Resolve<IDeviceApi>().Mail(string.Empty, MailTitle, MailBody, true))
            ) { Scale = 0 };

            _thanksLabel = new Label
            {
                Text = "Merci!",
                TextColor = Theme.ThemeColor,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 24,
                Margin = new Thickness(12, 12),
                Opacity = 0
            };

            // Child order sets the top-to-bottom layout and matches the order Animate reveals
            // them. Top padding is 20 only on iOS.
            var mainStack = new StackLayout
            {
                Padding = new Thickness(10, Device.RuntimePlatform == Device.iOS ? 20 : 0, 10, 10),
                Children = { _title, _subTitle, _contactFormButton, _subTitle2, _sendMails, _facebookButtons, _thanksLabel }
            };

            Content = new ScrollView { Content = mainStack };

            // Animate is async void and not awaited, so the constructor returns at once while the
            // animation keeps running.
            Animate();
        }

        async void Animate()
        {
            // This 50 ms move shifts the still-invisible title 100 units up. Making it opaque and
            // translating back to 0 then makes it drop in from above.
            await _title.TranslateTo(0, -100, 50, Easing.SinIn);
            _title.Opacity = 1;
            await _title.TranslateTo(0, 0, (uint)App.AnimationSpeed, Easing.SinIn);

            // AnimateIn awaits only its delay, not the scale. Successive elements therefore start
            // TransitionDelay apart, and their scales overlap. At speed 300, a new 300 ms scale
            // starts every 200 ms.
            await AnimateIn(_subTitle);
            await AnimateIn(_contactFormButton);
            await AnimateIn(_subTitle2);
            await AnimateIn(_sendMails);
            await AnimateIn(_facebookButtons);

            // Waits six transition delays after the last scale starts, 1200 ms at speed 300. The
            // label then fades in over four times the speed, and that fade is not awaited.
            await Task.Delay(6 * TransitionDelay);
            _thanksLabel.FadeTo(1, (uint)(4 * App.AnimationSpeed), Easing.SinIn);
        }

        protected static async Task AnimateIn(VisualElement elem)
        {
            await Task.Delay(TransitionDelay);
            elem.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
        }

        /// <summary>
        /// Two equal star columns put the like button in the left half only. The grid starts at
        /// scale 0 so AnimateIn can reveal it with the others.
        /// </summary>
        static View Facebook()
        {
            var facebookButton = new AwesomButtonText(
                "J'aime",
                Icons.Facebook,
                new Command(o => MobileUnity.Resolve<IDeviceApi>().LikeFacebookPage("https://social.example/agenda-page"))
            ) { Margin = new Thickness(0, 0, 8, 0) };
            facebookButton.SetBackgroundColor(Theme.LinkColor);
            facebookButton.SetTextColor(Colors.White);

            var grid = new Grid
            {
                Scale = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)}
                }
            };
            grid.Add(facebookButton, 0, 0);
            return grid;
        }
    }
}
