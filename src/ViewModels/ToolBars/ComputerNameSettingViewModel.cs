/*
 * Drives the toolbar area that shows the stored group number, a connection indicator and an exit
 * button. The constructor subscribes to the shared aggregator, so session connect and disconnect
 * events flip IsConnected. IsConnected starts as true. Exit opens a confirmation window and
 * replaces any one already open. Only a true result from that window publishes
 * ToolBarExitEventModel. ConnectStatus publishes a request to show the shell view.
 */
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels;
using Caliburn.Micro;
using System;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Views.Notifications;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class ComputerNameSettingViewModel : ViewAware,
        IHandle<SessionConnectedEventModel>, IHandle<SessionDisconnectedEventModel>
    {
        private readonly IEventAggregator _event;
        /// <summary>
        /// Holds the confirmation window currently open, or null. At most one is kept, because Exit
        /// closes the old one before it creates another.
        /// </summary>
        private ComfirmView comfirmView;
        /// <summary>
        /// Exit does nothing while this is false.
        /// </summary>
        private bool canExit = true;
        private bool isConnected = true;
        private string displayText;

        public ComputerNameSettingViewModel()
        {
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
        }

        public bool CanExit
        {
            get { return canExit; }
            set
            {
                canExit = value;
                NotifyOfPropertyChange(() => CanExit);
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                NotifyOfPropertyChange(() => IsConnected);
            }
        }

        public string DisplayText
        {
            get { return displayText; }
            set { displayText = value; NotifyOfPropertyChange(() => DisplayText); }
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // With no stored group number, DisplayText stays null. Otherwise the number is put
            // into the group label format.
            var groupNumber = CustomerSettingManager.GetGroupNumber();
            if (groupNumber != null)
            {
                DisplayText = string.Format("第{0}组", groupNumber);
            }
        }

        public void Exit()
        {
            if (!CanExit) { return; }

            Execute.OnUIThread(() =>
            {
                if (comfirmView != null)
                {
                    // Unhooking before Close keeps the replaced window's closing from reaching
                    // ComfirmView_OnClosed, which could publish an exit or clear the field.
                    comfirmView.OnClosed -= ComfirmView_OnClosed;
                    comfirmView.Close();
                }

                comfirmView = new ComfirmView("是否退出?");
                comfirmView.OnClosed += ComfirmView_OnClosed;
                comfirmView.Show();
                comfirmView.Activate();
            });
        }

        /// <summary>
        /// The window's result decides whether exit is published. The field is cleared either way,
        /// so the next Exit builds a fresh window.
        /// </summary>
        private void ComfirmView_OnClosed(bool obj)
        {
            if (obj)
            {
                _event.Publish(new ToolBarExitEventModel());
            }

            comfirmView = null;
        }

        public void ConnectStatus()
        {
            _event.Publish(new ShowShellViewEventModel());
        }

        public void Handle(SessionConnectedEventModel message)
        {
            IsConnected = true;
        }

        public void Handle(SessionDisconnectedEventModel message)
        {
            IsConnected = false;
        }
    }
}
