using Prism.Ioc;
using Prism.Modularity;
using RegisterRound.Events;
using RegisterRound.Views;
using SystemCard.Base.Interfaces;

namespace RegisterRound
{
    /// <summary>
    /// Prism module for these screens; initialization adds nothing once the container is built.
    /// </summary>
    public  class RegisterViewModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
