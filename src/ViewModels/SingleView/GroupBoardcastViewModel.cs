/*
 * Shows a live image received over UDP group packets. A listener started on view load delivers
 * compressed byte blocks; each block is decompressed and turned into a bitmap that replaces
 * Source, and TryClose stops the listener.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.Utility.Protocols.Udp;
using K12SmartLessonForPad.ScreenDevice.Converters;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using System.Windows;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.SingleView
{
    public class GroupBoardcastViewModel : Screen
    {
        private UdpGroupPackageListener _listener;

        private ImageSource source;

        public ImageSource Source
        {
            get { return source; }
            set
            {
                source = value;
                NotifyOfPropertyChange(() => Source);
            }
        }

        protected override void OnViewLoaded(object view)
        {
            // The listener is created on view load and released in TryClose, which also runs when
            // the window closes by another route (Alt+F4, its owner).
            _listener = new UdpGroupPackageListener();
            _listener.OnDataReceviced += _listener_OnDataReceviced;
            _listener.Start(CacheData.CurrentNetwork.InterNetwork);
            ((Window)view).Closed += (sender, e) => TryClose();

            base.OnViewLoaded(view);
        }

        private void _listener_OnDataReceviced(byte[] obj)
        {
            // Decompression and conversion both run inside the UI-thread call because the
            // resulting image is bound to the view. A null buffer from decompression skips the
            // frame and keeps the last image on screen.
            Execute.OnUIThread(() =>
            {
                var buffer = GZipHelper.DecompressByte(obj);
                if (buffer != null)
                {
                    Source = BitmapConverter.ByteArrayToBitmapImage(buffer);
                }
            });
        }

        public override void TryClose(bool? dialogResult = null)
        {
            // The null check makes repeated closes harmless: the first call stops and detaches the
            // listener, and later calls only reach the base close.
            if (_listener != null)
            {
                _listener.Close();
                _listener.OnDataReceviced -= _listener_OnDataReceviced;
                _listener = null;
            }
            base.TryClose(dialogResult);
        }
    }
}
