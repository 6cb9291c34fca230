/*
 * Collects a group name and its players, then replaces the main content region's active view with
 * a newly resolved register screen. Adding a player trims the typed name, ticks the player and
 * clears the entry field. Booking passes a copy of the players to the register screen and enables
 * its booking only if a player is ticked. Cancelling shows the register screen without a group.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SystemCard.Base.Classes;
using SystemCard.Base.Helpers;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Models;
using SystemCard.Base.Regions;

namespace RegisterRound.ViewModels
{
    /// <summary>
    /// A group's name and its players, each with a tick; "Buchen" hands the group to a fresh
    /// register screen, which books every ticked player through the round dialog.
    /// </summary>
    public class GroupBookingViewModel : ViewModelBase, IGroupBookingViewModel
    {
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Owns MainContentRegion, in which the register screen takes this view's place.
        /// </summary>
        private readonly IRegionManager _regionManagerParent;
        private IRegionManager _scopedRegionManager;
        private string _groupName;
        private string _memberName;
        private ICommand _addMemberCommand;
        private ICommand _bookCommand;
        private ICommand _cancelCommand;

        public GroupBookingViewModel(IGroupBookingView view, IContainerProvider containerProvider, IRegionManager regionManagerParent)
        {
            _containerProvider = containerProvider;
            _regionManagerParent = regionManagerParent;
            View = view;
            // Resolving this view model also wires its view to it.
            View.ViewModel = this;
        }

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager { get => _scopedRegionManager; set => SetProperty(ref _scopedRegionManager, value); }

        public string GroupName { get => _groupName; set => SetProperty(ref _groupName, value); }

        public string MemberName { get => _memberName; set => SetProperty(ref _memberName, value); }

        public ObservableCollection<GroupMember> Members { get; } = new();

        /// <summary>
        /// Each command is created on first read and reused afterwards.
        /// </summary>
        public ICommand AddMemberCommand => _addMemberCommand ??= new DelegateCommand(AddMemberExecute);
        public ICommand BookCommand => _bookCommand ??= new DelegateCommand(BookExecute);
        public ICommand CancelCommand => _cancelCommand ??= new DelegateCommand(() => ShowRegisterView(null));

        private void AddMemberExecute()
        {
            // Blank entries are ignored, and the field keeps its text.
            if (string.IsNullOrWhiteSpace(MemberName))
                return;
            Members.Add(new GroupMember { Name = MemberName.Trim(), IsCustomerChecked = true });
            MemberName = string.Empty;
        }

        private void BookExecute()
        {
            // ToList copies the players, so later changes to Members do not reach the handed-over
            // group.
            ShowRegisterView(new CommissionGroupContainer { GroupName = GroupName, Groups = Members.ToList() });
        }

        private void ShowRegisterView(CommissionGroupContainer group)
        {
            // The cast requires the resolved IRegisterViewModel to be a RegisterViewModel, or it
            // throws.
            var registerViewModel = (RegisterViewModel)_containerProvider.Resolve<IRegisterViewModel>();
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            // Passing true makes the region create a scoped region manager for the new view.
            // Handing it to the register screen keeps its nested regions apart from those of
            // earlier instances.
            var scopedRegionManager = region.Add(registerViewModel.View, null, true);
            region.Activate(registerViewModel.View);
            registerViewModel.ScopedRegionManager = scopedRegionManager;
            // Cancelling stops here, leaving the register screen without a group.
            if (group == null)
                return;
            registerViewModel.CommissionGroupContainer = group;
            registerViewModel.BookingEnabled = group.Groups.Any(m => m.IsCustomerChecked);
        }
    }
}
