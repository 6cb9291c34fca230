/*
 * Binds one mandate entry, given by Name and Acceptance, to its view. On selection it publishes a
 * MandateChanged event, then a CloseEvent.
 */
using System.IO;
using Prism.Commands;
using Prism.Events;
using SellingCards.Views;
using SystemCard.Base.Classes;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace SellingCards.ViewModels
{
    public class SingleMandatViewModel : ViewModelBase, ISingleMandatViewModel, IViewModelFirst
    {
        private readonly IEventAggregator _eventAggregator;
        private string _path;

        /// <summary>
        /// Publishes a new active Mandate with Title copied from Name, then closes. Subscribers
        /// receive the selection before the close request.
        /// </summary>
        public void SelectMandateExecute()
        {
            _eventAggregator.GetEvent<MandateChanged>().Publish(new Mandate()
            {
                Acceptance = Acceptance,
                IsActive = true,
                Name = Name,
                Title = Name,
            });
            _eventAggregator.GetEvent<CloseEvent>().Publish();
        }

        /// <summary>
        /// Wires the view and view model together in both directions.
        /// </summary>
        public SingleMandatViewModel(ISingleMandatView view, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            View = view;
            View.ViewModel = this;
        }

        public string Path
        {
            get { return _path; }
            set { SetProperty(ref _path, value); }
        }
        public string Name { get; set; }
        public string Acceptance { get; set; }

        public IView View { get; set; }
    }
}
