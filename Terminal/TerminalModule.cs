/*
 * Prism module that registers ITerminalReader implementations, choosing them by the ClubId of the
 * navigation controller resolved from the global ContainerLocator.
 */
using Microsoft.VisualBasic;
using Prism.Ioc;
using Prism.Modularity;
using SystemCard.Base.Interfaces;
using Terminal.Services;
using Terminal.Terminal;

namespace Terminal
{
    public class TerminalModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var controller = ContainerLocator.Container.Resolve<INavigationController>();
            
            // Club ids 43001 to 43012 get three readers, two of them named; a null controller or
            // any other id gets only TerminalCherry.
            if(controller?.ClubId is >=43001 and <=43012)
            {
                containerRegistry.Register<ITerminalReader, CherryMifareTerminalService>();
                containerRegistry.Register<ITerminalReader, AcsTerminalService>("ACS ACR122 0");
                containerRegistry.Register<ITerminalReader, SiliconService>("Silicon");

            }
            else
                containerRegistry.Register<ITerminalReader, TerminalCherry>();
        }
    }
}
