using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using SystemCard.Base.Classes;

namespace SellingCards.ViewModels;

public class MessageDialogViewModel : BindableBase, IDialogAware
{
    private DelegateCommand<string> _closeDialogCommand;
    private string _message;
    private string _title;
    private readonly IEventAggregator _eventAggregator;

    public DialogCloseListener RequestClose { get; }

    /// <summary>
    /// Call this method to close the dialog. A parameter of true will be treated as a ButtonResult of OK,
    /// false will translate to ButtonResult of cancel
    /// </summary>
    public DelegateCommand<string> CloseDialogCommand =>
        _closeDialogCommand ??= new DelegateCommand<string>(CloseDialog);



    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    /// <summary>
    /// Call this method to close the dialog. A parameter of True will be treated as a ButtonResult of OK,
    /// False will be treated as ButtonResult of Cancel
    /// </summary>
    /// <param name="parameter"></param>
    protected virtual void CloseDialog(string parameter)
    {
        var result = ButtonResult.None;

        // Case-insensitive match; null or any other text closes with ButtonResult.None.
        if (parameter?.ToLower() == "true")
            result = ButtonResult.OK;
        else if (parameter?.ToLower() == "false")
            result = ButtonResult.Cancel;

        RequestClose.Invoke(new DialogResult(result));
    }

    /// <summary>
    /// Closing is never vetoed.
    /// </summary>
    public virtual bool CanCloseDialog()
    {
        return true;
    }

    /// <summary>
    /// Called when the dialog is closed by any means
    /// </summary>
    public virtual void OnDialogClosed()
    {

    }
    /// <summary>
    /// Called when the dialog is opened; takes the message from the parameters.
    /// </summary>
    /// <param name="parameters"></param>
    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        // Only the "message" parameter is read; Title keeps whatever value it already had.
        Message = parameters.GetValue<string>("message");         
    }
}
