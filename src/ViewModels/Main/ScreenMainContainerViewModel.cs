/*
 * Main screen view model of the pad device. It subscribes to the event aggregator and reacts to
 * drawing-toolbar, session, exhibition, subject, countdown and window events. Strokes on the main
 * canvas are stored per kid in AnnotationManager: when the current kid changes, SwitchAnnotation
 * saves the canvas records under the old kid and loads the records of the new one, and an empty
 * kid stands for AnnotationManager.SubjectKid. Background shows either the downloaded subject
 * image or incoming exhibition frames. While the center canvas window or the whiteboard is open,
 * window activation no longer republishes the main canvas as the frame source; their close
 * callbacks restore it.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Converters;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.DrawModel;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Whiteboard;
using K12SmartLessonForPad.ScreenDevice.Views.Main;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Main
{
    /// <summary>
    /// Handles every event type listed below. Toolbar handlers ignore messages meant for other
    /// canvases, either by comparing CanvasType with _canvasType or by reference-comparing
    /// message.Canvas with _canvas.
    /// </summary>
    public class ScreenMainContainerViewModel : ViewScreen<ScreenMainContainerView>,
        IHandle<ExhibitionFrameReceiveEventModel>,
        IHandle<UdpExhibitionEventModel>,
        IHandle<SessionSelectedEventModel>,
        IHandle<ColorSelectionChangedEventModel>,
        IHandle<PenSelectionChangedEventModel>,
        IHandle<DrawClearEventModel>,
        IHandle<DrawRevokeEventModel>,
        IHandle<DrawRestoreEventModel>,
        IHandle<ShapeSelectionChangedEventModel>,
        IHandle<ToolBarExitEventModel>,
        IHandle<GroupNumberChangedEventModel>,
        IHandle<AdditionWhiteBoradEventModel>,
        IHandle<AdditionFullScreenEventModel>,
        IHandle<DrawClearKidEventModel>,
        IHandle<DistributeSubjectEventModel>,
        IHandle<ScreenSyncTimeModel>,
        IHandle<DrawCanDrawEventModel>,
        IHandle<AdditionMinEventModel>,
        IHandle<SessionDisconnectedEventModel>
    {
        #region Private Filed
        /// <summary>
        /// Assigned in OnViewLoaded from the view; it is null before then, which is why the
        /// DrawCanDraw handler checks it before use.
        /// </summary>
        private DrawingCanvas _canvas;
        private CenterCanvasViewModel _centerCanvasViewModel;
        private WhiteboardMainViewModel _whiteboardMainViewModel;
        private IEventAggregator _event;
        private IWindowManager _window;
        private SessionListViewModel rightToolControlContent = new SessionListViewModel();
        /// <summary>
        /// Starts false and is updated by DrawCanDraw even before the view loads, so OnViewLoaded
        /// can apply it later; it is also handed to each new center canvas.
        /// </summary>
        private bool _canDraw = false;
        /// <summary>
        /// Value 0 identifies this main canvas in toolbar events that carry a CanvasType.
        /// </summary>
        private const int _canvasType = 0;
        private ComputerNameSettingViewModel computerNameSettingControl = new ComputerNameSettingViewModel();
        private AdditionToolViewModel additionToolControl = new AdditionToolViewModel();
        /// <summary>
        /// Empty or whitespace while the subject is shown; holds the exhibition kid while a UDP
        /// exhibition runs.
        /// </summary>
        private string _currentExhibitionKid = string.Empty;

        /// <summary>
        /// Drives the countdown; created on a "S" time message and discarded on "P".
        /// </summary>
        private UltraHighAccurateTimer _ultraHighAccurateTimer;
        /// <summary>
        /// Seconds left in the countdown; decremented once per timer tick and read by RefreshTime
        /// on the UI thread.
        /// </summary>
        private int _remainingSeconds = 0;
        /// <summary>
        /// 是否处于中间画布显示状态
        /// 包括远程教学，实时展台和学生端投屏
        /// </summary>
        private bool isFullScreenShow = false;
        /// <summary>
        /// True from the moment the whiteboard opens until its OnClosed fires; like
        /// isFullScreenShow, it stops WindowActivated and WindowDeactivated from publishing
        /// frame-source events.
        /// </summary>
        private bool isWhiteboardShow = false;

        /// <summary>
        /// Default title, restored when an exhibition stops or the subject session is selected.
        /// </summary>
        private string subject = "主题";
        private DrawToolBarViewModel drawToolControlContent;
        private string deviceName;
        private ImageSource background;
        private bool hasSubjectImage = false;
        private string subjectFileName;
        private bool isLoading = false;
        private bool isShowTimeCount;
        private string timeStamp;
        #endregion

        #region 构造方法
        public ScreenMainContainerViewModel()
        {
            _event = IoC.Get<IEventAggregator>();
            _window = IoC.Get<IWindowManager>();
            // Subscribing registers this instance for every IHandle interface it implements.
            _event.Subscribe(this);
        }
        #endregion

        #region 属性

        public SessionListViewModel RightToolControlContent
        {
            get { return rightToolControlContent; }
            set
            {
                rightToolControlContent = value;
                NotifyOfPropertyChange(() => RightToolControlContent);
            }
        }

        /// <summary>
        /// 书写板菜单控件内容
        /// </summary>
        public DrawToolBarViewModel DrawToolControlContent
        {
            get { return drawToolControlContent; }
            set
            {
                drawToolControlContent = value;
                NotifyOfPropertyChange(() => DrawToolControlContent);
            }
        }
        /// <summary>
        /// 修改分组名称菜单
        /// </summary>
        public ComputerNameSettingViewModel ComputerNameSettingControl
        {
            get { return computerNameSettingControl; }
            set
            {
                computerNameSettingControl = value;
                NotifyOfPropertyChange(() => ComputerNameSettingControl);
            }
        }
        /// <summary>
        /// 拓展工具菜单
        /// </summary>
        public AdditionToolViewModel AdditionToolControl
        {
            get { return additionToolControl; }
            set
            {
                additionToolControl = value;
                NotifyOfPropertyChange(() => AdditionToolControl);
            }
        }

        /// <summary>
        /// 设备名
        /// </summary>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                NotifyOfPropertyChange(() => DeviceName);
            }

        }

        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;
                NotifyOfPropertyChange(() => Subject);
            }
        }

        /// <summary>
        /// 当前显示图片内容,需要缩略显示
        /// </summary>
        public ImageSource Background
        {
            get { return background; }
            set
            {
                background = value;
                NotifyOfPropertyChange(() => Background);
            }
        }

        public bool HasSubjectImage
        {
            get { return hasSubjectImage; }
            set
            {
                hasSubjectImage = value;
                NotifyOfPropertyChange(() => HasSubjectImage);
            }
        }

        public string SubjectFileName
        {
            get { return subjectFileName; }
            set
            {
                subjectFileName = value;
                NotifyOfPropertyChange(() => SubjectFileName);
            }
        }

        /// <summary>
        /// 加载中，用于展台初始化动画显示
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyOfPropertyChange(() => IsLoading);
            }
        }

        public bool IsShowTimeCount
        {
            get { return isShowTimeCount; }
            set
            {
                isShowTimeCount = value;
                NotifyOfPropertyChange(() => IsShowTimeCount);
            }
        }

        public string TimeStamp
        {
            get { return timeStamp; }
            set
            {
                timeStamp = value;
                NotifyOfPropertyChange(() => TimeStamp);
            }
        }

        /// <summary>
        /// 当前的KID,唯一码
        /// eg：333-pad 实物展台；333 远程教学；subject 主题
        /// </summary>
        public string CurrentExhibitionKid
        {
            // Falls back to AnnotationManager.SubjectKid when no exhibition runs, so annotations
            // always have a key; e.g. "" gives SubjectKid and "333" gives "333".
            get
            {
                string result = _currentExhibitionKid;
                if (string.IsNullOrWhiteSpace(_currentExhibitionKid))
                {
                    result = AnnotationManager.SubjectKid;
                }
                return result;
            }
        }
        #endregion

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // The canvas must be taken from the view first, because the toolbar is built around
            // it.
            _canvas = View.canvas;
            DrawToolControlContent = new DrawToolBarViewModel(_canvas, _canvasType);
            // Queues loading of the subject image as the first background.
            this.ExhibitSubject();
            // Published rather than applied directly so this class's own shape handler and any
            // other subscribers all pick up the default straight-line shape.
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Straight, _canvas, _canvasType));

            //自动设置GroupNumber
            var number = CustomerSettingManager.GetGroupNumber();
            if (number != null)
            {
                // Reuses the group-number handler so the saved number sets DeviceName the same way
                // a live change does, e.g. 3 gives "第3组".
                Handle(new GroupNumberChangedEventModel(number.Value));
            }
            // Applies any draw permission that arrived before the view loaded.
            _canvas.SetCanDraw(_canDraw);
            //修改主题路径
            RightToolControlContent.SetSubject(SubjectFileName);

            //编剧发送带有画笔内容的
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel()
            {
                Source = _canvas
            });
        }

        #region 事件
        public void Handle(PenSelectionChangedEventModel message)
        {
            // Only pen changes for canvas type 0 affect this canvas.
            if (message.CanvasType == _canvasType)
            {
                _canvas.SetThicness(message.Width);
            }
        }

        public void Handle(ColorSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                _canvas.SetPenColor(message.Color);
            }
        }

        public void Handle(DrawClearEventModel message)
        {
            // Clears the stored annotations for the current kid, then broadcasts the kid so every
            // view showing it (this one too, through its DrawClearKid handler) removes its
            // strokes.
            if (ReferenceEquals(message.Canvas, _canvas))
            {
                AnnotationManager.Instance.Clear(this.CurrentExhibitionKid);
                _event.PublishOnUI(new DrawClearKidEventModel() { Kid = this.CurrentExhibitionKid });
            }
        }

        public void Handle(DrawRevokeEventModel message)
        {
            if (ReferenceEquals(message.Canvas, _canvas))
            {
                // Undo removes the stroke with the highest id on the canvas.
                _canvas.Remove(_canvas.GetMaxId());
            }
        }

        public void Handle(DrawRestoreEventModel message)
        {
            if (ReferenceEquals(message.Canvas, _canvas))
            {
                // The restore action is served by the canvas's Revoke method.
                _canvas.Revoke();
            }
        }

        public void Handle(ShapeSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                _canvas.SetShape(message.Type);
            }
        }

        public void Handle(DrawClearKidEventModel message)
        {
            // Compared against CurrentExhibitionKid, so a message carrying SubjectKid matches
            // while no exhibition is running.
            if (message.Kid == this.CurrentExhibitionKid)
            {
                Execute.OnUIThread(() => { _canvas.Remove(); });
            }
        }

        public void Handle(UdpExhibitionEventModel message)
        {
            // The previous kid is captured before it is overwritten, because SwitchAnnotation
            // needs it as the key for saving the current strokes.
            string newKid = string.Empty,
                   lastkid = _currentExhibitionKid;
            if (message.IsStart)
            {
                // Marks the image area as showing content so incoming frames are visible.
                this.ExhibitUdpFrame();
                newKid = message.Kid;
                _currentExhibitionKid = message.Kid;
                Execute.OnUIThread(() =>
                {
                    this.Subject = message.Name;
                });
            }
            else
            {
                // Clearing the kid makes the frame handler drop any late frames and makes
                // CurrentExhibitionKid fall back to SubjectKid.
                _currentExhibitionKid = string.Empty;
                //恢复主题
                this.ExhibitSubject();
                Execute.OnUIThread(() =>
                {
                    this.Subject = "主题";
                });
            }
            // On start from the subject, e.g. "" to "333", strokes are saved under SubjectKid and
            // those of "333" are loaded. On stop, newKid stays empty and the strokes are reloaded
            // from SubjectKid. Restarting the same kid is a no-op.
            SwitchAnnotation(lastkid, newKid);

            // Any open center canvas is closed, because it was showing the previous content.
            CenterCanvasClose();
            Execute.OnUIThread(() => { this.IsLoading = false; });
        }

        public void Handle(SessionSelectedEventModel message)
        {
            // Only type 0, the subject, is handled here; other session types are ignored.
            if (message.Type == 0)//主题
            {
                Execute.OnUIThread(() =>
                {
                    this.IsLoading = false;
                    this.Subject = "主题";
                });

                // Must run before _currentExhibitionKid is cleared, because it reads the old value
                // as the save key.
                SwitchAnnotation(_currentExhibitionKid, string.Empty);
                _currentExhibitionKid = string.Empty;
                //恢复主题
                this.ExhibitSubject();

            }
        }

        public void Handle(ExhibitionFrameReceiveEventModel message)
        {
            // Decoding and assignment happen asynchronously on the UI thread. The kid is checked
            // there, so a frame queued just before an exhibition stops is discarded.
            Execute.OnUIThreadAsync(() =>
            {
                //前台显示
                if (string.IsNullOrWhiteSpace(_currentExhibitionKid))
                {
                    return;
                }
                var bitmap = BitmapConverter.ByteArrayToBitmapImage(message.Image);
                Background = bitmap;
            });
        }


        public void Handle(ToolBarExitEventModel message)
        {
            // Closes this screen and then ends the whole application.
            this.TryClose();
            Application.Current.Shutdown();
        }

        public void Handle(GroupNumberChangedEventModel message)
        {
            Execute.OnUIThread(() => { this.DeviceName = $"第{message.Number}组"; });
        }

        public void Handle(AdditionFullScreenEventModel message)
        {
            // Full screen needs either a running exhibition or a loaded subject image; otherwise
            // nothing opens.
            if (string.IsNullOrWhiteSpace(_currentExhibitionKid) && !HasSubjectImage)
            {
                return;
            }

            isFullScreenShow = true;
            //打开中间画布的窗口
            if (_centerCanvasViewModel != null)
            {
                // Detaches the callback from the previous center canvas so a late close of that
                // window cannot run ViewModel_OnClosed against the new one.
                _centerCanvasViewModel.OnClosed -= ViewModel_OnClosed;
            }
            _centerCanvasViewModel = new CenterCanvasViewModel(_currentExhibitionKid, _canDraw);
            _centerCanvasViewModel.OnClosed += ViewModel_OnClosed;
            // In subject mode the center canvas loads the image from the subject file; in
            // exhibition mode it reuses the latest frame, if one has arrived.
            if (string.IsNullOrWhiteSpace(_currentExhibitionKid))
            {
                _centerCanvasViewModel.SetBackgroud(this.subjectFileName);
            }
            else if (Background != null)
            {
                _centerCanvasViewModel.Background = Background;
            }
            _centerCanvasViewModel.SetOrginialCanvas(_canvas);
            _window.ShowWindow(_centerCanvasViewModel);
            // Called after the window is shown, so that window becomes the frame source.
            _centerCanvasViewModel.SwitchSendCanvas();
        }

        public void Handle(AdditionWhiteBoradEventModel message)
        {
            isWhiteboardShow = true;
            // A live whiteboard is reused and only brought to the front; OnClosed is attached only
            // when a new instance is created, so the reused instance keeps a single subscription.
            if (_whiteboardMainViewModel == null || _whiteboardMainViewModel.IsDisposed)
            {
                _whiteboardMainViewModel = new WhiteboardMainViewModel();
                _whiteboardMainViewModel.OnClosed += _whiteboardMainViewModel_OnClosed;
                _window.ShowWindow(_whiteboardMainViewModel);
            }
            else
            {
                _whiteboardMainViewModel.Show();
                _whiteboardMainViewModel.Activate();
            }
            // Runs in both branches so the whiteboard becomes the frame source every time it is
            // requested.
            _whiteboardMainViewModel.SwitchSendCanvas();
        }

        public void Handle(DistributeSubjectEventModel message)
        {
            try
            {
                // A non-empty FileName is passed to WebClient.DownloadFile as the source address.
                // The file is saved synchronously to Data/subject.jpg under the current directory,
                // replacing any previous subject.
                if (!string.IsNullOrWhiteSpace(message.FileName))
                {
                    //下载
                    string path = Path.Combine(Environment.CurrentDirectory, "Data");
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    string fileName = Path.Combine(path, "subject.jpg");
                    using (WebClient w = new WebClient())
                        w.DownloadFile(message.FileName, fileName);
                    // Set only after the download returns; if it throws, the catch logs the error
                    // and the previous SubjectFileName remains.
                    this.SubjectFileName = fileName;
                    //没有投屏时主画布显示新主题
                    if (string.IsNullOrWhiteSpace(_currentExhibitionKid))
                    {
                        this.ExhibitSubject();
                    }
                    this.RightToolControlContent.SetSubject(fileName);
                }
                else
                {
                    //清除,没得话就显示当前主题
                    this.SubjectFileName = string.Empty;
                    // An empty FileName clears the subject. The background is blanked only when no
                    // exhibition is drawing over it.
                    if (string.IsNullOrWhiteSpace(_currentExhibitionKid))
                    {
                        Execute.OnUIThreadAsync(() =>
                        {
                            this.HasSubjectImage = false;
                            this.Background = null;

                        });
                    }
                    this.RightToolControlContent.SetSubject(SubjectFileName);
                }

            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("下载主题失败:" + message.FileName, ex);
            }
        }

        public void Handle(DrawCanDrawEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                // Stored even if the view has not loaded; the toolbar and canvas are updated only
                // once they exist, since both are created in OnViewLoaded.
                _canDraw = message.CanDraw;
                if (this._canvas != null)
                {
                    drawToolControlContent.CanDraw = _canDraw;
                    _canvas.SetCanDraw(_canDraw);
                }
            }
        }

        public void Handle(AdditionMinEventModel message)
        {
            Execute.OnUIThread(() =>
            {
                View.WindowState = WindowState.Minimized;
                // After minimizing, publishes a frame-change event with no Source, the same
                // message WindowDeactivated sends.
                _event.PublishOnCurrentThread(new TranferFrameChangedEventModel());
            });
        }

        public void Handle(ScreenSyncTimeModel message)
        {
            try
            {
                if (message.status == "S")
                {
                    // Remaining time is minutes times 60 plus seconds; e.g. minute 2 and second 30
                    // give 150.
                    _remainingSeconds = (int)(TimeSpan.FromMinutes(message.minute).TotalSeconds + message.second);
                    Execute.OnUIThreadAsync(() => { this.IsShowTimeCount = true; });
                    // If a timer is already running, only the count is reset and the running timer
                    // continues from the new value.
                    if (_ultraHighAccurateTimer != null && _ultraHighAccurateTimer.Enable)
                    {
                        return;
                    }
                    // A stopped timer is detached and dropped before a fresh one with a 1000 ms
                    // interval replaces it.
                    if (_ultraHighAccurateTimer != null)
                    {
                        _ultraHighAccurateTimer.tick -= _ultraHighAccurateTimer_tick;
                        _ultraHighAccurateTimer.Enable = false;
                        _ultraHighAccurateTimer.Stop();
                        _ultraHighAccurateTimer = null;
                    }
                    _ultraHighAccurateTimer = new UltraHighAccurateTimer();
                    _ultraHighAccurateTimer.Interval = 1000;
                    _ultraHighAccurateTimer.tick += _ultraHighAccurateTimer_tick;
                    _ultraHighAccurateTimer.Start();

                }
                else if (message.status == "P")
                {
                    Execute.OnUIThreadAsync(() => { this.IsShowTimeCount = true; });
                    //暂停逻辑
                    if (_ultraHighAccurateTimer != null && IsShowTimeCount)
                    {
                        _ultraHighAccurateTimer.tick -= _ultraHighAccurateTimer_tick;
                        _ultraHighAccurateTimer.Enable = false;
                        _ultraHighAccurateTimer.Stop();
                        _ultraHighAccurateTimer = null;
                    }
                }
                else if (message.status == "C")
                {
                    // "C" only hides the countdown; it leaves the timer as it is.
                    Execute.OnUIThreadAsync(() => { this.IsShowTimeCount = false; });
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error(ex);
            }

        }

        public void Handle(SessionDisconnectedEventModel message)
        {

            // A disconnect first pauses the countdown, then hides it, then announces that group
            // broadcasting has stopped.
            Handle(new ScreenSyncTimeModel() { status = "P" });
            Handle(new ScreenSyncTimeModel() { status = "C" });
            _event.PublishOnCurrentThread(new GroupBroadcastEventModel() { IsStart = false });
        }
        #endregion

        #region 方法

        public void WindowActivated()
        {
            // While the whiteboard or center canvas is open, that window has claimed the frame
            // source through SwitchSendCanvas, so activation must not take it back.
            if (isWhiteboardShow || isFullScreenShow)
            {
                //如果处于某个展示下，移除
                return;
            }
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel()
            {
                Source = _canvas
            });
        }

        public void WindowDeactivated()
        {
            if (isWhiteboardShow || isFullScreenShow)
            {
                return;
            }
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel());
        }

        private void ExhibitSubject()
        {
            // Runs asynchronously on the UI thread. If the image cannot be loaded, the old
            // Background stays assigned but HasSubjectImage becomes false.
            Execute.OnUIThreadAsync(() =>
            {
                var img = ImageHelper.GetBitmap(SubjectFileName);
                if (img != null)
                {
                    Background = img;
                }
                IsLoading = false;
                HasSubjectImage = img != null;
            });
        }
        /// <summary>
        /// udp 是数据也有可能 是 新的发送
        /// </summary>
        private void ExhibitUdpFrame()
        {
            // Set directly on the calling thread rather than through Execute.
            HasSubjectImage = true;
        }

        private void SwitchAnnotation(string oldKid, string newKid)
        {
            // The lock keeps two kid switches from interleaving the save of one with the load of
            // another.
            lock (this)
            {
                // Switching to the same kid, including empty to empty, must not resave or reload
                // the strokes.
                if (oldKid == newKid)
                {
                    return;
                }
                Console.WriteLine("上一个画布所属Kid:" + oldKid + ",新画布Kid:" + newKid);

                //保存老的数据
                string lastKid = string.Empty;
                if (string.IsNullOrWhiteSpace(oldKid))
                {
                    lastKid = AnnotationManager.SubjectKid;
                }
                else
                {
                    lastKid = oldKid;
                }
                string currentKid = string.Empty;
                if (string.IsNullOrWhiteSpace(newKid))
                {
                    currentKid = AnnotationManager.SubjectKid;
                }
                else
                {
                    currentKid = newKid;
                }

                // Current strokes and the undo stack are stored as a PadScreen record under the
                // outgoing key, replacing any earlier record for it.
                AnnotationManager.Instance.AddOrUpdate(lastKid, new SessionCanvasRecord(lastKid, (int)SessionCanvasRecordType.PadScreen)
                {
                    Records = _canvas.Records,
                    RevokeStack = _canvas.RevokeStackRecord
                });
                // A kid with no saved record gets an empty dictionary and stack, so the canvas
                // starts blank for new content.
                var canvasRecord = AnnotationManager.Instance.GetRecord(currentKid);
                if (canvasRecord != null)
                {
                    _canvas.SetRecord(canvasRecord.Records, canvasRecord.RevokeStack);
                }
                else
                {
                    _canvas.SetRecord(new System.Collections.Generic.Dictionary<int, CanvasRecord>(), new System.Collections.Generic.Stack<CanvasRecord>());
                }
            }
        }

        #region 中间画布方法

        /// <summary>
        /// 中间画布关闭后回调
        /// </summary>
        private void ViewModel_OnClosed()
        {
            // Reloads the strokes stored for the current kid (SubjectKid when empty), so the main
            // canvas reflects what is now kept in AnnotationManager. If nothing is stored, the
            // canvas is left as it is.
            string currentKid = string.Empty;
            if (string.IsNullOrWhiteSpace(_currentExhibitionKid))
            {
                currentKid = AnnotationManager.SubjectKid;
            }
            else
            {
                currentKid = _currentExhibitionKid;
            }
            var canvasRecord = AnnotationManager.Instance.GetRecord(currentKid);
            if (canvasRecord != null)
            {
                _canvas.SetRecord(canvasRecord.Records, canvasRecord.RevokeStack);
            }
            if (_centerCanvasViewModel != null)
            {
                _centerCanvasViewModel.OnClosed -= ViewModel_OnClosed;
                _centerCanvasViewModel = null;
            }
            // Clearing the flag lets window activation publish the main canvas again; it is
            // published right away as well.
            isFullScreenShow = false;
            //如果有画笔，就显示出來
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel()
            {
                Source = _canvas
            });
            Execute.OnUIThread(() =>
            {
                // Redo and undo availability may have changed with the reloaded records, so the
                // toolbar buttons are refreshed.
                drawToolControlContent.RefreshRedoRevoke();
            });
        }

        /// <summary>
        /// 执行关闭中间界面操作
        /// </summary>
        private void CenterCanvasClose()
        {
            if (_centerCanvasViewModel == null)
            {
                return;
            }
            // The reference is not cleared here; ViewModel_OnClosed does that when the window
            // reports its close.
            _centerCanvasViewModel.Exit();
        }

        #endregion

        private void _ultraHighAccurateTimer_tick()
        {
            // At zero the count is clamped, refreshed once more to show "00:00", and the timer is
            // disabled instead of stopped, so a later "S" sees it as not enabled and replaces it.
            if (_remainingSeconds <= 0)
            {
                _remainingSeconds = 0;
                RefreshTime();
                _ultraHighAccurateTimer.Enable = false;
                return;
            }
            // Decremented atomically because ticks run on the timer's thread while the UI thread
            // reads the value.
            System.Threading.Interlocked.Decrement(ref _remainingSeconds);
            this.RefreshTime();
        }
        /// <summary>
        /// 刷新时间
        /// </summary>
        private void RefreshTime()
        {
            try
            {
                Execute.OnUIThreadAsync(() =>
                {
                    // Reads _remainingSeconds when the UI thread runs the action, not when the
                    // tick happened.
                    TimeSpan mTimeSpan = TimeSpan.FromSeconds(_remainingSeconds);
                    var hour = mTimeSpan.Hours;
                    var minute = mTimeSpan.Minutes;
                    var second = mTimeSpan.Seconds;
                    // With hours the format is unpadded hour:mm:ss, e.g. 3725 s gives "1:02:05";
                    // otherwise it is mm:ss, e.g. 125 s gives "02:05".
                    if (hour > 0)
                    {
                        TimeStamp = hour.ToString() + ":" + minute.ToString().PadLeft(2, '0') + ":" + mTimeSpan.Seconds.ToString().PadLeft(2, '0');
                    }
                    else
                    {
                        TimeStamp = minute.ToString().PadLeft(2, '0') + ":" + mTimeSpan.Seconds.ToString().PadLeft(2, '0');
                    }

                });
            }
            catch (Exception)
            {
            }
        }

        private void _whiteboardMainViewModel_OnClosed()
        {
            // With the whiteboard gone, the main canvas becomes the frame source again.
            isWhiteboardShow = false;
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel()
            {
                Source = _canvas
            });
        }

        protected override void Closed()
        {
            // The timer is stopped before closing so no tick runs against a closed screen.
            if (_ultraHighAccurateTimer != null)
            {
                _ultraHighAccurateTimer.Enable = false;
                _ultraHighAccurateTimer.Stop();
            }
            base.Closed();
            // Closing the main screen ends the application.
            Application.Current.Shutdown();
        }
        #endregion
    }
}
