/*
 * Backs an extra toolbar whose buttons publish whiteboard, full-screen and minimise events on the
 * shared event aggregator, and whose QR-code button opens a popup. The popup image is built from
 * the cached current network and converted to a bindable bitmap. It is rebuilt when the view loads
 * and again whenever a network-change or group-number event arrives. IP and Port are read from the
 * network cache and the network manager when the view becomes ready. IP is renewed on network
 * changes.
 */
using K12SmartLessonForPad.ScreenDevice.Converters;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using Caliburn.Micro;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class AdditionToolViewModel : ViewAware,
        IHandle<NetworkChangedEventModel>,IHandle<GroupNumberEventModel>
    {
        private readonly IEventAggregator _event;
        private bool isShowPopup;
        private ImageSource qCode;
        private string ip;
        private int port;

        public AdditionToolViewModel()
        {
            // Subscribing here lets both Handle overloads receive their messages as soon as the
            // view model exists, even before any view is attached.
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
        }

        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);

            // With no cached network, IP keeps its previous value, which is null on first use.
            // Port is read either way.
            if (CacheData.CurrentNetwork != null)
            {
                IP = CacheData.CurrentNetwork.InterNetwork;
            }

            Port = NetworkManager.Instance.SocketPort;
        }

        public bool IsShowPopup
        {
            get { return isShowPopup; }
            set
            {
                isShowPopup = value;
                NotifyOfPropertyChange(() => IsShowPopup);
            }
        }

        public ImageSource QCode
        {
            get { return qCode; }
            set
            {
                qCode = value;
                NotifyOfPropertyChange(() => QCode);
            }
        }

        public string IP
        {
            get { return ip; }
            set { ip = value; NotifyOfPropertyChange(() => IP); }
        }

        public int Port
        {
            get { return port; }
            set { port = value; NotifyOfPropertyChange(() => Port); }
        }

        public void WhiteBoard()
        {
            _event.Publish(new AdditionWhiteBoradEventModel());
        }

        public void FullScreen()
        {
            _event.Publish(new AdditionFullScreenEventModel());
        }

        public void Qcode()
        {
            // This only opens the popup. The image it shows was already produced by RefreshQcode
            // on load or by the handlers.
            IsShowPopup = true;
        }

        public void MinScreen()
        {
            _event.Publish(new AdditionMinEventModel());
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            RefreshQcode();
        }

        /// <summary>
        /// A network change alters the address shown and encoded in the QR code, so both are renewed.
        /// </summary>
        public void Handle(NetworkChangedEventModel message)
        {
            IP = CacheData.CurrentNetwork.InterNetwork;
            RefreshQcode();
        }

        public void Handle(GroupNumberEventModel message)
        {
            // The message's contents are not read. The code is regenerated from the cached
            // network, just as on load.
            RefreshQcode();
        }

        private void RefreshQcode()
        {
            // Generation and the bound QCode update run on the UI thread whichever thread raised
            // the triggering event.
            Execute.OnUIThread(() =>
            {
                // The whole cached network object goes to the generator. The result is then
                // converted to a BitmapSource so the view can bind to it.
                var img = QrCodeGenerater.Generate(CacheData.CurrentNetwork);
                QCode = BitmapConverter.ConvertToBitmapSource(img);
            });
        }
    }
}
