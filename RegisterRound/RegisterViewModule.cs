/*
 * Registers this module's views, view models and dialogs with the Prism container when the module
 * loads. Every view model but ChangeFenroLinViewModel has a matching view interface registered,
 * and a view model such as CardNumberControlViewModel takes its view in the constructor and sets
 * itself as that view's view model, so resolving the view model also builds its view.
 * OnInitialized is empty, so loading the module opens nothing by itself.
 */
using Prism.Ioc;
using Prism.Modularity;
using RegisterRound.Events;
using RegisterRound.ViewModels;
using RegisterRound.Views;
using SystemCard.Base.Interfaces;

namespace RegisterRound
{
    public  class RegisterViewModule : IModule
    {
        /// <summary>
        /// Views and view models are transient: every screen change makes fresh ones.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IRegisterViewModel, RegisterViewModel>();
            containerRegistry.Register<IRegisterView, RegisterView>();
            containerRegistry.Register<IManualBookViewModel, ManualBookViewModel>();
            containerRegistry.Register<IManualBookView, ManualBookView>();
            containerRegistry.Register<IMessageControlViewModel, MessageControlViewModel>();
            containerRegistry.Register<IMessageControlView, MessageControlView>();
            containerRegistry.Register<ICardNumberControlViewModel, CardNumberControlViewModel>();
            containerRegistry.Register<ICardNumberControlView, CardNumberControlView>();
            // No view of its own is registered here; the constructor asks for IRegisterView, so
            // each resolve also builds another transient RegisterView.
            containerRegistry.Register<IChangeFenroLinViewModel, ChangeFenroLinViewModel>();
            containerRegistry.Register<IOversightViewModel, OversightViewModel>();
            containerRegistry.Register<IOversightView, OversightView>();
            containerRegistry.Register<ISingleMandantBookViewModel, SingleMandantBookViewModel>();
            containerRegistry.Register<ISingleMandantBookView, SingleMandantBookView>();
            containerRegistry.Register<IGroupBookingViewModel, GroupBookingViewModel>();
            containerRegistry.Register<IGroupBookingView, GroupBookingView>();
            // Dialogs are opened by these names, so a caller must pass exactly "ChooseRound" to
            // the dialog service.
            containerRegistry.RegisterDialog<ChooseRoundDialog, ChooseRoundDialogViewModel>("ChooseRound");
            containerRegistry.RegisterDialog<EnterNewFlexiDialog, EnterNewFlexiDialogViewModel>("EnterNewFlexi");
            containerRegistry.RegisterDialog<EnterNewCardDialog, EnterNewCardDialogViewModel>("EnterNewCard");
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
