/*
 * Hosts the activation flow as a standalone screen: it creates the activation container in mode 0,
 * shows it as its Content, and closes itself when the container reports it was closed.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Activate
{
    /// <summary>
    /// ActivateContainerScreenViewModel.xaml 的交互逻辑
    /// </summary>
    public class ActivateContainerScreenViewModel:Screen
    {
        private ActivateContainerViewModel _activateContainerViewModel;
        private ViewAware content;

        public ActivateContainerScreenViewModel()
        {
            // Mode 0 leaves the container's Step text unset; only mode 1 fills it.
            _activateContainerViewModel = new ActivateContainerViewModel(mode: 0);
            _activateContainerViewModel.OnClosed += _activateContainerViewModel_OnClosed;
            Content = _activateContainerViewModel;
        }

        private void _activateContainerViewModel_OnClosed()
        {
            TryClose();
        }

        public ViewAware Content
        {
            get
            {
                return content;
            }

            set
            {
                content = value;
                NotifyOfPropertyChange(() => Content);
            }
        }
    }
}
