/*
 * Wraps a GroupSettingViewModel in mode 0 as the content of a closable screen, so the group picker
 * can be shown as a window of its own. When the inner picker reports a chosen group number, the
 * screen passes that number on to its own subscribers and then closes itself.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications;
using System;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Login
{
    public class GroupSettingScreenViewModel : Screen
    {
        private GroupSettingViewModel _groupSettingViewModel;

        public event Action<int> OnGroupSetting;

        public GroupSettingScreenViewModel()
        {
            _groupSettingViewModel = new GroupSettingViewModel(0);
            _groupSettingViewModel.OnGroupSetting += _groupSettingViewModel_OnGroupSetting;
            Content = _groupSettingViewModel;
        }

        private void _groupSettingViewModel_OnGroupSetting(int obj)
        {
            // Subscribers are notified before TryClose, so they get the number while the screen is
            // still open.
            OnGroupSetting?.Invoke(obj);
            TryClose();
        }

        private ViewAware content;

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
