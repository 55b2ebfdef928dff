/*
 * Opens and closes the group broadcast window in response to broadcast start/stop events from the
 * Caliburn.Micro event aggregator. Handle records whether a broadcast is running, and
 * ExhibitionSwitch uses that flag to hide the window during an exhibition and bring it back
 * afterwards. All window creation and closing is marshalled to the UI thread.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.ViewModels.SingleView;
using K12SmartLessonForPad.ScreenDevice.Views.SingleView;
using K12SmartLessonForPad.WPF.Controls;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using System;
using System.Windows;
using System.Windows.Interop;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    public class BroadcastManager : IHandle<GroupBroadcastEventModel>
    {
        private MediaPlayView _mediaPlayView;
        private GroupBoardcastViewModel _groupBoardcastViewModel;

        private bool _isBroadcasting;

        private IWindowManager _windowManager;

        /// <summary>
        /// Subscribing here means the instance starts receiving GroupBroadcastEventModel messages
        /// as soon as it is constructed.
        /// </summary>
        public BroadcastManager()
        {
            IoC.Get<IEventAggregator>().Subscribe(this);
            _windowManager = IoC.Get<IWindowManager>();
        }

        private static BroadcastManager _instance;
        private static object _lock = new object();
        public static BroadcastManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BroadcastManager();
                }
                return _instance;
            }
        }



        public void Handle(GroupBroadcastEventModel message)
        {
            try
            {
                // The flag is set even when the window is not shown because send-framing is
                // active, so a later ExhibitionSwitch(false) will still open it.
                _isBroadcasting = message.IsStart;
                if (_isBroadcasting)
                {
                    if (!MultiScreenManager.Instance.IsSendFraming)
                    {
                        ShowGroupBroadcast();
                    }
                }
                else
                {
                    CloseGroupBroadcast();
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error(ex);
            }
           
        }

        public void ShowGroupBroadcast()
        {
            // Any existing window is closed first, so repeated calls leave at most one broadcast
            // window open.
            Execute.OnUIThread(() =>
            {
                if (_groupBoardcastViewModel != null)
                {
                    _groupBoardcastViewModel.TryClose();
                }
                _groupBoardcastViewModel = new GroupBoardcastViewModel();
                _windowManager.ShowWindow(_groupBoardcastViewModel);
            });
        }

        public void CloseGroupBroadcast()
        {
            Execute.OnUIThread(() =>
            {
                if (_groupBoardcastViewModel != null)
                {
                    _groupBoardcastViewModel.TryClose();
                    _groupBoardcastViewModel = null;
                }
            });
        }

        /// <summary>
        /// Ignored when no broadcast is running, so exhibition changes never open the window on
        /// their own.
        /// </summary>
        public void ExhibitionSwitch(bool isExhibition)
        {
            if (!_isBroadcasting)
                return;
            if (isExhibition)
            {
                CloseGroupBroadcast();
            }
            else
            {
                ShowGroupBroadcast();
            }
        }
    }
}
