/*
 * An arrow control that reports taps through Tapped, passing the direction fixed at construction
 * so one handler can serve a forward and a backward instance.
 */
using System.Diagnostics.CodeAnalysis;
using Mobile.Core.Views.AwesomeV6;
namespace LannoTix.Core.Views.Xaml.Agenda
{
    public partial class DateInfoAdd
    {
        public delegate void TappedHandler(bool next);
        public event TappedHandler Tapped;


        public bool IsNext { get; }
        public DateInfoAdd(bool isNext)
        {
            IsNext = isNext;

            InitializeComponent();

            // This must follow InitializeComponent, which creates IconText from the XAML.
            IconText.Icon = IsNext ? AwesomeCharV6.AngleDoubleRight : AwesomeCharV6.AngleDoubleLeft;        
        }

        /// <summary>
        /// The null-conditional call drops taps when no handler is subscribed.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            Tapped?.Invoke(IsNext);
        }
    }
}
