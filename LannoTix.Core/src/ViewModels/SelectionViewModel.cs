/*
 * Wraps an item of type T with the state needed to select it and send it a reminder: an id,
 * selected and sent flags, a sent date and the phone number to use. SetPhoneNumber picks that
 * number from a list and fills in the displayed text and HasPhone from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Extensions;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.ViewModels
{
    public class SelectionViewModel<T> : ViewModelBase
    {
        private T _info;
        public T Info
        {
            get => _info;
            set => Set(value, RaisePropertyChanged, ref _info);
        }
        private int _id;
        public int Id
        {
            get => _id;
            set => Set(value, RaisePropertyChanged, ref _id);
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => Set(value, RaisePropertyChanged, ref _isSelected);
        }
        private bool _isSent;
        public bool IsSent
        {
            get => _isSent;
            set => Set(value, RaisePropertyChanged, ref _isSent);
        }
        private DateTime _sentDate;
        public DateTime SentDate
        {
            get => _sentDate;
            set => Set(value, RaisePropertyChanged, ref _sentDate);
        }
        private string _reminderPhone;
        public string ReminderPhone
        {
            get => _reminderPhone;
            set => Set(value, RaisePropertyChanged, ref _reminderPhone);
        }
        private bool _hasPhone;
        public bool HasPhone
        {
            get => _hasPhone;
            set => Set(value, RaisePropertyChanged, ref _hasPhone);
        }
        public SelectionViewModel(T info)
        {
            Info = info;
        }
        public PhoneNumber SetPhoneNumber(IEnumerable<PhoneNumber> phoneNumbers)
        {
            // A number typed as mobile is preferred. Failing that, the first number whose text
            // passes IsMobilePhone is used. Null input or no match gives null.
            var number = phoneNumbers?.FirstOrDefault(x => x.PhoneNumberType == PhoneNumberType.Mobile)
                ?? phoneNumbers?.FirstOrDefault(x => x.Phone.IsMobilePhone());
            // When no number is found, the displayed text is a fixed message, so HasPhone, not
            // ReminderPhone, tells whether a number exists.
            ReminderPhone = number?.Phone ?? "Pas de portable trouvé";
            HasPhone = !string.IsNullOrEmpty(number?.Phone);
            return number;
        }
        public void RaiseDatePropertyUpdate()
        {
            // Raises the change notice for SentDate without changing its value.
            RaisePropertyChanged(() => SentDate);
        }
    }
}
