using Prism.Ioc;
using Prism.Modularity;
using SellingCards.ViewModels; 
using SellingCards.Views;
using SystemCard.Base.Interfaces;

namespace SellingCards
{
    /// <summary>
    /// Prism module for card selling; its initialization hook does nothing.
    /// </summary>
    public class SellingCardsModule : IModule
    {

        public void OnInitialized(IContainerProvider containerProvider) 
        { 
        }
    }
}
