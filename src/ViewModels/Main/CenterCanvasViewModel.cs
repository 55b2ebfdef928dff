/*
 * Shows a full-screen drawing canvas over a background image and keeps it in step with toolbar,
 * clear and frame events from the shared event aggregator. Most toolbar events are filtered by
 * canvas type 0, the clear, undo and restore events by canvas reference, and kid-clear events by
 * kid. On load it copies pen, shape and stroke history from another canvas, so SetOrginialCanvas
 * must be called before the view loads. Exit stores the strokes in AnnotationManager under the
 * current kid and then raises OnClosed.
 */
using System;
using System.Windows.Media;
using Caliburn.Micro;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using System.Windows.Media.Imaging;
using K12SmartLessonForPad.ScreenDevice.Converters;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.DrawModel;
using K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars;
using K12SmartLessonForPad.ScreenDevice.Views.Main;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Main
{
    public class CenterCanvasViewModel : ViewScreen<CenterCanvasView>,
        IHandle<ExhibitionFrameReceiveEventModel>, 
        IHandle<ColorSelectionChangedEventModel>, IHandle<PenSelectionChangedEventModel>,
        IHandle<DrawClearEventModel>, IHandle<DrawRevokeEventModel>,
        IHandle<DrawRestoreEventModel>, IHandle<ShapeSelectionChangedEventModel>,
        IHandle<DrawClearKidEventModel>, IHandle<DrawCanDrawEventModel>,
        IHandle<DrawToolbarDisplayChangedEventModel>
    {
        DrawingCanvas _canvas;
        /// <summary>
        /// Source canvas whose pen, shape and records are copied in OnViewLoaded; it is read there
        /// without a null check.
        /// </summary>
        DrawingCanvas _orginialCanvas;

        readonly IEventAggregator _event;

        /// <summary>
        /// Type tag matched against CanvasType on toolbar messages, so events meant for other
        /// canvas types are ignored.
        /// </summary>
        const int _canvasType = 0;

        bool _canDraw;

        /// <summary>
        /// May be empty; CurrentKid falls back to AnnotationManager.SubjectKid in that case.
        /// </summary>
        string _currentKid = string.Empty;

        bool hasSubjectImage = true;

        ImageSource background;

        bool isLoading;

        bool isToolbarVisible = true;

        public event Action OnClosed;

        DrawFullScreenToolBarExtensionViewModel drawToolControlContent;

        /// <summary>
        /// Subscribing here means handlers can run before the view loads, while _canvas is still
        /// null.
        /// </summary>
        public CenterCanvasViewModel(string kid, bool canDraw)
        {
            _currentKid = kid;
            _canDraw = canDraw;
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            _canvas = View.canvas;

            // SetRecord takes both the records and the revoke stack, so undo and restore history
            // carries over to this canvas.
            _canvas.SetPenColor(_orginialCanvas.GetBrushColor());
            _canvas.SetThicness(_orginialCanvas.GetThickness());
            _canvas.SetShape(_orginialCanvas.ShapeType);
            _canvas.SetRecord(_orginialCanvas.Records, _orginialCanvas.RevokeStackRecord);

            // The toolbar gets this canvas and type 0, so the events it raises pass this class's
            // own filters.
            DrawToolControlContent = new ViewModels.ToolBars.DrawFullScreenToolBarExtensionViewModel(_canvas, _canvasType);

            DrawToolControlContent.CurrentColor = _canvas.GetBrushColor();
            DrawToolControlContent.ShapeType = _canvas.ShapeType;
            DrawToolControlContent.CanDraw = _canDraw;

            // The toolbar flag and the canvas flag are set from the same value so they start out
            // matching.
            _canvas.SetCanDraw(_canDraw);
        }

        #region 属性返回
        public string Kid => _currentKid;

        public DrawingCanvas Canvas => _canvas;

        public ImageSource Background
        {
            get { return background; }
            set
            {
                background = value;
                NotifyOfPropertyChange(() => Background);
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyOfPropertyChange(() => IsLoading);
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

        public bool IsToolbarVisible
        {
            get { return isToolbarVisible; }
            set
            {
                isToolbarVisible = value;
                NotifyOfPropertyChange(() => IsToolbarVisible);
            }
        }


        public DrawFullScreenToolBarExtensionViewModel DrawToolControlContent
        {
            get { return drawToolControlContent; }
            set
            {
                drawToolControlContent = value;
                NotifyOfPropertyChange(() => DrawToolControlContent);
            }
        }


        /// <summary>
        /// With a kid of "" or whitespace, the subject kid is used instead for saving, clearing and
        /// matching kid-clear messages.
        /// </summary>
        public string CurrentKid
        {
            get
            {
                string kid = _currentKid;
                if (string.IsNullOrWhiteSpace(_currentKid))
                {
                    kid = AnnotationManager.SubjectKid;
                }
                return kid;
            }
        }
        #endregion

        public void SetOrginialCanvas(DrawingCanvas orginialCanvas)
        {
            _orginialCanvas = orginialCanvas;
        }

        #region 关闭逻辑
        public void Exit()
        {
            // Saving happens before TryClose, so the strokes are stored before OnClosed listeners
            // run.
            SaveAnnotation();
            TryClose();
        }

        public override void TryClose(bool? dialogResult = null)
        {
            // Listeners are notified before the base close runs.
            OnClosed?.Invoke();
            base.TryClose(dialogResult);
        }
        #endregion

        #region 设置背景
        public void SetBackgroud(string fullName)
        {
            // GetBitmap returns null for a missing or unreadable file, which clears the
            // background.
            Execute.OnUIThreadAsync(() =>
            {
                Background = GetBitmap(fullName);
            });
        }
        #endregion

        #region 保存批注图
        public void SaveAnnotation()
        {
            //保存当前的批注
            string kid = CurrentKid;
            // Replaces any entry for this kid with the canvas's current record and revoke-stack
            // objects.
            AnnotationManager.Instance.AddOrUpdate(kid, new SessionCanvasRecord(kid)
            {
                Records = _canvas.Records,
                RevokeStack = _canvas.RevokeStackRecord
            });
        }
        #endregion

        #region 显示批注工具
        public void ShowToolbar()
        {
            // This instance also receives the message through its own handler, which sets
            // IsToolbarVisible to true.
            _event.Publish(new DrawToolbarDisplayChangedEventModel(_canvas, true, _canvasType));
        }
        #endregion 

        #region 切换发送屏幕视图
        public void SwitchSendCanvas()
        {
            System.Console.WriteLine("*切换画布为全屏画布*");
            // Published synchronously on the calling thread, unlike the UI-thread publish used for
            // kid clears.
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel()
            {
                Source = _canvas,
            });
        }
        #endregion

        public void Handle(ExhibitionFrameReceiveEventModel message)
        {
            Execute.OnUIThreadAsync(() =>
            {
                // The frame bytes are decoded inside the UI-thread callback, not on the publishing
                // thread.
                BitmapImage image = BitmapConverter.ByteArrayToBitmapImage(message.Image);
                Background = image;
            });
        }

        #region 画布工具栏事件
        public void Handle(DrawCanDrawEventModel message)
        {
            if (message.CanvasType != _canvasType)
                return;

            _canDraw = message.CanDraw;
            // The null-conditional call means a message that arrives before load only updates the
            // stored flag.
            _canvas?.SetCanDraw(_canDraw);
        }

        public void Handle(PenSelectionChangedEventModel message)
        {
            if (message.CanvasType != _canvasType)
                return;

            _canvas.SetThicness(message.Width);
        }

        public void Handle(ColorSelectionChangedEventModel message)
        {
            if (message.CanvasType != _canvasType)
                return;

            _canvas.SetPenColor(message.Color);
        }

        public void Handle(DrawClearEventModel message)
        {
            // Reference comparison: only a message carrying this exact canvas instance is handled.
            if (message.Canvas != _canvas)
                return;

            //发送清空消息
            AnnotationManager.Instance.Clear(CurrentKid);
            _event.PublishOnUI(new DrawClearKidEventModel()
            {
                Kid = CurrentKid
            });
        }

        public void Handle(DrawRevokeEventModel message)
        {
            if (message.Canvas != _canvas)
                return;

            // Undo removes the stroke with the largest id, which is the most recently added one.
            _canvas.Remove(_canvas.GetMaxId());
        }

        public void Handle(DrawRestoreEventModel message)
        {
            if (message.Canvas != _canvas)
                return;

            // A restore message is answered by calling the canvas's Revoke method.
            _canvas.Revoke();
        }


        public void Handle(DrawToolbarDisplayChangedEventModel message)
        {
            if (message.CanvasType != _canvasType)
                return;

            // OnUIThread is synchronous, so the visibility is set before Handle returns.
            Execute.OnUIThread(() =>
            {
                IsToolbarVisible = message.IsShow;
            });
        }

        public void Handle(DrawClearKidEventModel message)
        {
            // Any view model showing the same kid clears, not only the one that sent the clear
            // request.
            if (message.Kid == CurrentKid)
            {
                Execute.OnUIThread(() =>
                {
                    // Remove with no arguments is called here for a full clear, unlike the
                    // id-based call used for undo.
                    _canvas.Remove();
                });
            }
        }

        public void Handle(ShapeSelectionChangedEventModel message)
        {
            if (message.CanvasType != _canvasType)
                return; 

            _canvas.SetShape(message.Type);
        }
        #endregion

        #region 辅助
        /// <summary>
        /// Any exception is swallowed and null is returned, the same as when the file does not
        /// exist.
        /// </summary>
        private BitmapSource GetBitmap(string fileName)
        {
            try
            {
                if (System.IO.File.Exists(fileName))
                {
                    return BitmapConverter.ByteArrayToBitmapImage(System.IO.File.ReadAllBytes(fileName));
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
        #endregion


    }
}
