/*
 * View model for a one-message dialog that can be closed from its own button or from elsewhere in
 * the program. The constructor subscribes to CloseNewCardDialogEvent on the UI thread, so
 * publishing that event closes the dialog with OK. The button command maps "true" to OK and
 * "false" to Cancel, ignoring case. Any other parameter closes with ButtonResult.None. Every close
 * path goes through RaiseRequestClose.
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
    public class EnterNewCardDialogViewModel : BindableBase, IDialogAware
    {
        private string _message;
        private readonly IEventAggregator _eventAggregator;

        public EnterNewCardDialogViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            // Each instance subscribes once, in its constructor, and this handler always reports
            // OK.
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

            // Example: "True" gives OK, "FALSE" gives Cancel, and null or "x" leaves None.
            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        /// <summary>
        /// Tells the subscribers of RequestClose and the dialog service, which closes the dialog.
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
        /// Only the "message" parameter is read; the title keeps its empty default.
        /// </summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Message = parameters.GetValue<string>("message");
        }

        /// <summary>
        /// Explicit implementation: the dialog service reaches the listener through this property,
        /// while code in the class uses the public RequestClose event of the same name.
        /// </summary>
        DialogCloseListener IDialogAware.RequestClose 
        { 
            get => _requestClose; 
        }

        private DialogCloseListener _requestClose;

        private string _title = "";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
    }
}
