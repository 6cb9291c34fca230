/*
 * Represents one mandate's name and acceptance as an entry that owns its view. Selecting the entry
 * publishes a new Mandate through the shared event aggregator, and subscribers to MandateChanged
 * react to it. No reference back to the list is kept.
 */
using Prism.Events;
using SystemCard.Base.Classes;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace RegisterRound.ViewModels
{
    /// <summary>
    /// One mandate in the list of the manual booking; a click makes it the booking's mandate.
    /// </summary>
    public class SingleMandantBookViewModel : ViewModelBase, ISingleMandantBookViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private string _path;

        public SingleMandantBookViewModel(ISingleMandantBookView view, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            View = view;
            // Links both ways: the view's ViewModel setter makes this object its DataContext, so
            // bindings resolve against it.
            View.ViewModel = this;
        }

        public void SelectMandateExecute()
        {
            // Builds a fresh Mandate on every call, with IsActive always true and Title copied
            // from Name; Path is not part of the payload.
            _eventAggregator.GetEvent<MandateChanged>().Publish(new Mandate()
            {
                Acceptance = Acceptance,
                IsActive = true,
                Name = Name,
                Title = Name,
            });
        }

        /// <summary>
        /// Only Path raises change notification; Name and Acceptance are plain properties, so the
        /// view sees their changes only if they are set before it binds.
        /// </summary>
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
