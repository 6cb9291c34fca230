/*
 * Backs the round-choice dialog. OnDialogOpened stores the incoming parameter object and copies
 * its message and the two enable flags onto bindable properties for the view. Both commands end in
 * CloseDialog. CloseDialog turns the button parameter into a result code, adds that code to the
 * same stored parameter object under "bresult", publishes a BookingEvent for the two booking
 * choices and asks the dialog service to close. OnDialogOpened has to run before either command,
 * because CloseDialog writes into the parameters it saved.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using SystemCard.Base.Events;
using System;
using SystemCard.Base.Regions;
using Prism.Events;

namespace RegisterRound.ViewModels
{
    public class ChooseRoundDialogViewModel : BindableBase, IDialogAware
    {
        private string _message;
        private bool _enabled18;
        private bool _enabled9;
        /// <summary>
        /// The parameter object handed to OnDialogOpened; CloseDialog adds its "bresult" entry to
        /// this same object.
        /// </summary>
        IDialogParameters _parameters;
        private DelegateCommand<string> _bookOperationCommand;
        private DelegateCommand<string> _closeDialogCommand;
        private readonly IEventAggregator _eventAggregator;

        public DialogCloseListener RequestClose { get; }

        public DelegateCommand<string> CloseDialogCommand =>
            _closeDialogCommand ?? (_closeDialogCommand = new DelegateCommand<string>(CloseDialog));

        public DelegateCommand<string> BookOperationCommand =>
      _bookOperationCommand ?? (_bookOperationCommand = new DelegateCommand<string>(BookOperationExecute));

        public ChooseRoundDialogViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        /// <summary>
        /// Enabled9 and Enabled18 come only from the "enabled9" and "enabled18" parameters when the
        /// dialog opens.
        /// </summary>
        public bool Enabled9
        {
            get => _enabled9;
            set => SetProperty(ref _enabled9, value);
        }
        public bool Enabled18
        {
            get => _enabled18;
            set => SetProperty(ref _enabled18, value);
        }

        private string _title = "Rundenauswahl";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;
            // The title is replaced by the raw button parameter, for example "9", just before the
            // dialog closes.
            Title = parameter;

            // Only "3" and "9" count as a choice: each stores and publishes its own code and
            // closes with OK. Any other value, including null, stores "C", publishes nothing and
            // closes with Cancel.
            if (parameter?.ToLower() == "3")
            {
                _parameters.Add("bresult", "3");
                _eventAggregator.GetEvent<BookingEvent>().Publish("3");
                result = ButtonResult.OK;
            }
            else if (parameter?.ToLower() == "9")
            {
                _parameters.Add("bresult", "9");
                _eventAggregator.GetEvent<BookingEvent>().Publish("9");
                result = ButtonResult.OK;
            }
            else
            {
                result = ButtonResult.Cancel;
                _parameters.Add("bresult", "C");
            }

            RequestClose.Invoke(new DialogResult(result));
        }

        /// <summary>
        /// BookOperationCommand and CloseDialogCommand run the same closing logic with the same
        /// parameter.
        /// </summary>
        private void BookOperationExecute(string parameter)
        {
            CloseDialog(parameter);
        }

        public virtual bool CanCloseDialog() => true;

        public virtual void OnDialogClosed()
        {

        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            _parameters = parameters;
            Message = parameters.GetValue<string>("message");
            Enabled18 = parameters.GetValue<bool>("enabled18");
            Enabled9 = parameters.GetValue<bool>("enabled9");
        }
    }
}
