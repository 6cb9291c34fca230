/*
 * Registers the selling screens with the Prism container so they can be resolved by interface. It
 * covers each view and view model pair, the receipts view model as its own type, and the message
 * dialog under a name.
 */
using Prism.Ioc;
using Prism.Modularity;
using SellingCards.ViewModels; 
using SellingCards.Views;
using SystemCard.Base.Interfaces;

namespace SellingCards
{
    public class SellingCardsModule : IModule
    {
        /// <summary>
        /// Views and view models are transient; each mandate of the mandant list gets its own
        /// ISingleMandatViewModel.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ISellingViewModel, SellingViewModel>();
            containerRegistry.Register<ISellingView, SellingView>();
            containerRegistry.Register<ISellingButtonRegionViewModel, SellingButtonRegionViewModel>();
            containerRegistry.Register<ISellingButtonRegionView, SellingButtonRegionView>();
            containerRegistry.Register<IMandatViewModel, MandatViewModel>();
            containerRegistry.Register<IMandatView, MandatView>();
            containerRegistry.Register<ISingleMandatViewModel, SingleMandatViewModel>();
            containerRegistry.Register<ISingleMandatView, SingleMandatView>();
            containerRegistry.Register<ShowBelegeViewModel, ShowBelegeViewModel>();
            // Pairs the dialog view with its view model under the key "MessageDialog", the name a
            // dialog service call must pass to open it.
            containerRegistry.RegisterDialog<MessageDialog, MessageDialogViewModel>("MessageDialog");
        }

        /// <summary>
        /// Nothing runs after the module loads; all setup happens through registration.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider) 
        { 
        }
    }
}
