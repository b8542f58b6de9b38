using System;
using Renbevia.Core;
using System.Windows.Input;
using System.ComponentModel;

namespace Renbevia.Office.Base.ViewModel
{
    public class NewReminderViewModel : ViewModelBase
    {
        private DateTime date;
        private string name;
        private PropertyChangedEventArgs dateChangedEventArgs;
        private ICommand setDateToNowCommandValue;
        private ICommand setReminderCommandValue;

        public bool IsCanceled { get; set; }

        public NewReminderViewModel(string date, string name)
        {
            IsCanceled = true;
            this.name = name;
            try
            {
                if (date == string.Empty)
                {
                    this.date = DateTime.Now;
                }
                else
                {
                    var dateArray = date.Split('.');
                    this.date = new DateTime(Int32.Parse(dateArray[2]), Int32.Parse(dateArray[1]), Int32.Parse(dateArray[0]));
                }
                
            }
            catch (Exception)
            { 
            }
        }

        public string Name
        {
            get { return name; }
        }

        public DateTime Date 
        {
            get { return date; }
            set
            {
                date = value;
                if (dateChangedEventArgs == null)
                    dateChangedEventArgs = new PropertyChangedEventArgs("Date");
                NotifyPropertyChanged(dateChangedEventArgs);
            }
        }

        public ICommand SetDateToNowCommand
        {
            get
            {
                if (setDateToNowCommandValue == null)
                {
                    setDateToNowCommandValue = new RelayCommand(param => SetDateToNow(), "SetDateToNowCommand");
                }
                return setDateToNowCommandValue;
            }
        }

        public ICommand SetReminderCommand
        {
            get
            {
                if (setReminderCommandValue == null)
                {
                    setReminderCommandValue = new RelayCommand(param => SetReminder(), "SetReminderCommand");
                }
                return setReminderCommandValue;
            }
        }

        private void SetDateToNow()
        {
            Date = DateTime.Now;
        }

        private void SetReminder()
        {
            IsCanceled = false;
        }
    }
}
