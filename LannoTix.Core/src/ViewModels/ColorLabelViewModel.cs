/*
 * Wraps either a Motive or an Asset as a bindable label with an id, a text and a color, where the
 * color comes from looking up the entity's slot color in the confirmed-slot palette. The
 * constructor used decides which of Motive or Asset is set, and the other stays null. The
 * selection and conflict flags and the counter are not derived from the entity; callers set them
 * afterwards. Every setter returns early on an equal value, so RaisePropertyChanged fires only on
 * a real change.
 */
using System;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using Color = Microsoft.Maui.Graphics.Color;

namespace LannoTix.Core.ViewModels;

public class ColorLabelViewModel : ViewModelBase
{
    public ColorLabelViewModel(Motive motive)
    {
        // A null motive returns before any assignment, leaving Id 0, Text and Motive null and
        // Color at its default.
        if (motive == null)
            return;

        Id = motive.Id;
        Text = motive.Title;
        Motive = motive;
        // The entity's SlotColor is resolved through the ConfirmedSlotColors palette rather than
        // used directly as a color.
        Color = MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, motive.SlotColor);
    }

    public ColorLabelViewModel(Asset asset)
    {
        // As with the Motive constructor, null leaves every property at its default value.
        if (asset == null)
            return;

        Asset = asset;
        Id = asset.Id;
        Text = asset.Name;
        Color = MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, asset.SlotColor);
    }

    /// <summary>
    /// Set only by the Asset constructor; a label built from a Motive keeps this null, so a
    /// non-null value identifies the source.
    /// </summary>
    public Asset Asset { get; }
    public Motive Motive { get; }

    private int _id;

    public int Id
    {
        get { return _id; }
        set
        {
            if (_id == value)
                return;
            _id = value;
            RaisePropertyChanged(nameof(Id));
        }
    }

    private string _text;

    public string Text
    {
        get { return _text; }
        set
        {
            // Ordinal comparison, so a change of case alone still raises a notification.
            if (String.Equals(_text, value, StringComparison.Ordinal))
                return;
            _text = value;
            RaisePropertyChanged(nameof(Text));
        }
    }

    private Color _color;

    public Color Color
    {
        get { return _color; }
        set
        {
            // Uses object.Equals, so a null and a non-null color count as different.
            if (Equals(_color, value))
                return;
            _color = value;
            RaisePropertyChanged(nameof(Color));
        }
    }

    private bool _isSelected;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            if (_isSelected == value)
                return;
            _isSelected = value;
            RaisePropertyChanged(nameof(IsSelected));
        }
    }

    private bool _bookingConflicts;

    public bool BookingConflicts
    {
        get { return _bookingConflicts; }
        set
        {
            if (_bookingConflicts == value)
                return;
            _bookingConflicts = value;
            RaisePropertyChanged(nameof(BookingConflicts));
        }
    }

    private int _conflictsCount;

    public int ConflictsCount
    {
        get { return _conflictsCount; }
        set
        {
            if (_conflictsCount == value)
                return;
            _conflictsCount = value;
            RaisePropertyChanged(nameof(ConflictsCount));
        }
    }

    private bool _isConflictedConfirmed;

    public bool IsConflictedConfirmed
    {
        get { return _isConflictedConfirmed; }
        set
        {
            if (_isConflictedConfirmed == value)
                return;
            _isConflictedConfirmed = value;
            RaisePropertyChanged(nameof(IsConflictedConfirmed));
        }
    }
}
