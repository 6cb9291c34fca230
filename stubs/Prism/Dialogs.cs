// Stand-in for the Prism library (not served by NuGet here): modal dialogs around registered views.
using System.Collections;
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;

namespace Prism.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; }
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);
        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters, IEnumerable
    {
        private readonly Dictionary<string, object> _values = new();

        public DialogParameters()
        {
        }

        /// <summary>
        /// Reads "key=value" pairs joined by '&amp;'; the values are unescaped.
        /// </summary>
        public DialogParameters(string query)
        {
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                if (at > 0)
                    _values[pair[..at]] = Uri.UnescapeDataString(pair[(at + 1)..]);
            }
        }

        public void Add(string key, object value) => _values[key] = value;

        public T GetValue<T>(string key)
        {
            if (!_values.TryGetValue(key, out var value) || value == null)
                return default;
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
        }

        public IEnumerator GetEnumerator() => _values.GetEnumerator();
    }

    /// <summary>
    /// Set by the dialog service; invoking a listener the service has not set does nothing.
    /// </summary>
    public readonly struct DialogCloseListener
    {
        private readonly Action<IDialogResult> _callback;

        public DialogCloseListener(Action<IDialogResult> callback)
        {
            _callback = callback;
        }

        public void Invoke(IDialogResult result) => _callback?.Invoke(result);
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        DialogCloseListener RequestClose { get; }
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    /// <summary>
    /// Shows the view registered under the name in a modal window, with its view model as
    /// DataContext and the view model's Title as the window title.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _containerProvider;

        public DialogService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)_containerProvider.Resolve(typeof(object), name);
            var viewModel = (IDialogAware)_containerProvider.Resolve(typeof(IDialogAware), name);
            view.DataContext = viewModel;
            var window = new Window
            {
                Content = view,
                DataContext = viewModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
                window.Owner = owner;
            window.SetBinding(Window.TitleProperty, new Binding("Title"));

            IDialogResult result = null;
            var closed = false;
            var listener = new DialogCloseListener(r =>
            {
                result = r;
                if (!closed)
                    window.Close();
            });
            var field = viewModel.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(f => f.FieldType == typeof(DialogCloseListener));
            field?.SetValue(viewModel, listener);

            window.Closing += (s, e) => e.Cancel = !viewModel.CanCloseDialog();
            window.Closed += (s, e) =>
            {
                closed = true;
                viewModel.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
            };
            viewModel.OnDialogOpened(parameters);
            window.ShowDialog();
        }
    }
}
