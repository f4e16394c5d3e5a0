/*
 * Shows four slot-status counts in a grid header. SetInfo stores the available, to-be-confirmed,
 * confirmed and cancelled counts in properties that raise change notifications. It then writes
 * each count as text into labels declared in the XAML half of this partial class, so
 * InitializeComponent must have run before SetInfo is called.
 */
using LannoTix.Core.Models.Agenda;

namespace LannoTix.Core.Views.Xaml.Agenda.Header;

public partial class AgendaStatsSummaryHeaderView
    :   Grid
{
    #region Read-only Properties

    private AgendaDayModel _model;
    private int availableCount;
    private int toBeConfirmedCount;
    private int confirmedCount;
    private int cancelledCount;

    #endregion


    #region Constructors

    public AgendaStatsSummaryHeaderView()
    {
        InitializeComponent();
    }

    #endregion


    #region Properties

    public int AvailableCount
    {
        get => availableCount;
        private set
        {
            // An equal value returns early, so no PropertyChanged is raised; for example, setting
            // 3 when the count is already 3 does nothing.
            if (availableCount == value)
                return;
            
            availableCount = value;
            OnPropertyChanged();
        }
    }
    public int ToBeConfirmedCount
    {
        get => toBeConfirmedCount;
        private set
        {
            if (toBeConfirmedCount == value)
                return;
            
            toBeConfirmedCount = value;
            OnPropertyChanged();
        }
    }
    public int ConfirmedCount
    {
        get => confirmedCount;
        private set
        {
            if (confirmedCount == value)
                return;
            
            confirmedCount = value;
            OnPropertyChanged();
        }
    }
    public int CancelledCount
    {
        get => cancelledCount;
        private set
        {
            if (cancelledCount == value)
                return;
            
            cancelledCount = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Methods

    public void SetInfo(int availableStats, int tobeConfirmed, int confirmed, int cancelled)
    {
        AvailableCount = availableStats;
        ToBeConfirmedCount = tobeConfirmed;
        ConfirmedCount = confirmed;
        CancelledCount = cancelled;

        // The labels are written directly on every call, even when an unchanged value raised no
        // notification above.
        SlotsAvailable.Text = AvailableCount.ToString();
        SlotsToConfirm.Text = ToBeConfirmedCount.ToString();
        ConfirmedSlots.Text = ConfirmedCount.ToString();
        CancelledSlots.Text = CancelledCount.ToString();
    }

    #endregion
    
}
