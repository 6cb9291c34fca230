/*
 * View model for a second one-message dialog with the same close behaviour as the card dialog. It
 * also subscribes to CloseNewCardDialogEvent on the UI thread, so one published event reaches
 * every subscribed instance of both dialog view models and closes each with OK. The button command
 * maps "true" to OK and "false" to Cancel, ignoring case. Any other value closes with
 * ButtonResult.None.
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
    public class EnterNewFlexiDialogViewModel : BindableBase, IDialogAware
    {
        private string _message;
        private readonly IEventAggregator _eventAggregator;

        public EnterNewFlexiDialogViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            // The subscription is made once per instance; the handler always closes with OK.
            _eventAggregator.GetEvent<CloseNewCardDialogEvent>().Subscribe(() =>
            {
                RaiseRequestClose(new DialogResult(ButtonResult.OK));
            }, ThreadOption.UIThread);
        }

        public event Action<IDialogResult> RequestClose;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }
        private DelegateCommand<string> _closeDialogCommand;
        public DelegateCommand<string> CloseDialogCommand =>
            _closeDialogCommand ?? (_closeDialogCommand = new DelegateCommand<string>(CloseDialog));

        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            // Example: "true" gives OK, "False" gives Cancel, and null leaves None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        /// <summary>
        /// Notifies the class event first, then the listener used by the dialog service.
        /// </summary>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
            _requestClose.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {

        }

        /// <summary>
        /// Reads only "message"; the title stays empty unless it is set elsewhere.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Message = parameters.GetValue<string>("message");
        }

        /// <summary>
        /// Explicit implementation that the dialog service uses, kept apart from the public
        /// RequestClose event.
        /// </summary>
        DialogCloseListener IDialogAware.RequestClose
        {
            get => _requestClose;
        }
        private string _title = "";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private DialogCloseListener _requestClose;
    }
}
