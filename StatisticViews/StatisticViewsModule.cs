/*
 * Registers the statistic view model and view against their interfaces, so the container can build
 * the view model with its view injected; initialization does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;
using StatisticViews.ViewModels;
using StatisticViews.Views;
using SystemCard.Base.Interfaces;

namespace StatisticViews
{
    public class StatisticViewsModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
           // Register, not RegisterSingleton, so each resolve creates a new instance.
           containerRegistry.Register<IStatisticViewModel, StatisticViewModel>();
            containerRegistry.Register<IStatisticView, StatisticView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
