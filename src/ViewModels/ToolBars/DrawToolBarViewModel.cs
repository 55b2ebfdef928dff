/*
 * Toolbar model for one drawing canvas that turns button presses and picker choices into
 * event-aggregator messages carrying the canvas and its canvas type. It also handles shape, color
 * and pen messages, ignoring those whose canvas type differs, so its display follows changes made
 * elsewhere. The pickers report choices through events, and the toolbar republishes them; those
 * messages then come back to its own handlers. Undo and redo availability is reread from the
 * canvas after each undo, redo, finished stroke and view load. Saving disables itself until the
 * result tip closes.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications;
using K12SmartLessonForPad.ScreenDevice.Views.Notifications;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class DrawToolBarViewModel : ViewAware,
        IHandle<ShapeSelectionChangedEventModel>,
        IHandle<ColorSelectionChangedEventModel>,
        IHandle<PenSelectionChangedEventModel>
    {
        /// <summary>
        /// Tags every published message and filters incoming ones. In Save, 0 selects local file
        /// saving, and any other value hands saving off through a message.
        /// </summary>
        protected readonly int _canvasType;
        protected readonly IEventAggregator _event;
        protected readonly IWindowManager _window;
        protected DrawingCanvas _drawingCanvas;
        /// <summary>
        /// Latest save tip, kept so its OnClosed handler can be detached when a newer tip replaces
        /// it.
        /// </summary>
        private TipNotificationViewModel _tipNotificationViewModel;
        private ComfirmView comfirmView;
        private bool isPenPopupVisible;
        private bool isColorPopupVisible;
        private bool isShapePopupVisible;
        private bool canRevoke;
        private bool canRedo;
        private bool canDraw;
        private Color currentColor;
        private ShapeType shapeType;
        /// <summary>
        /// Starts true. Within this class, only a save tip closing sets it back to true after Save
        /// clears it.
        /// </summary>
        private bool isSaveEnabled = true;

        private ColorSelectViewModel colorSelectControl;
        private PenSelectViewModel penSelectControl;
        private DrawShapeSelectViewModel shapeSelectControl;

        public DrawToolBarViewModel(DrawingCanvas drawingCanvas, int canvasType)
        {
            _event = IoC.Get<IEventAggregator>();

            _window = IoC.Get<IWindowManager>();

            // Subscribing lets the Handle methods receive messages, including the ones this
            // toolbar publishes itself.
            _event.Subscribe(this);

            this._canvasType = canvasType;

            this._drawingCanvas = drawingCanvas;

            this._drawingCanvas.OnDrawCompleted += _drawingCanvas_OnDrawCompleted;

            ColorSelectControl = new ColorSelectViewModel();

            ColorSelectControl.OnColorSelectionChanged += ColorSelectControl_OnColorSelectionChanged;
            // The starting color comes from the palette's selected item, so the palette must have
            // an item selected once it is constructed.
            CurrentColor = ColorSelectControl.SelectedItem.Color;

            PenSelectControl = new PenSelectViewModel();
            PenSelectControl.OnPenWidthSelectionChanged += PenSelectControl_OnPenWidthSelectionChanged;

            // The shape picker is given the canvas and canvas type directly; no event from it is
            // hooked here, unlike the other two pickers.
            ShapeSelectControl = new DrawShapeSelectViewModel(this._drawingCanvas, _canvasType);
        }

        public bool IsPenPopupVisible
        {
            get { return isPenPopupVisible; }
            set
            {
                isPenPopupVisible = value;
                NotifyOfPropertyChange(() => IsPenPopupVisible);
            }
        }

        public bool IsColorPopupVisible
        {
            get { return isColorPopupVisible; }
            set
            {
                isColorPopupVisible = value;
                NotifyOfPropertyChange(() => IsColorPopupVisible);
            }
        }

        public bool IsShapePopupVisible
        {
            get { return isShapePopupVisible; }
            set
            {
                isShapePopupVisible = value;
                NotifyOfPropertyChange(() => IsShapePopupVisible);
            }
        }

        public bool CanRevoke
        {
            get { return canRevoke; }
            set
            {
                canRevoke = value;
                NotifyOfPropertyChange(() => CanRevoke);
            }
        }

        public bool CanRedo
        {
            get { return canRedo; }
            set
            {
                canRedo = value;
                NotifyOfPropertyChange(() => CanRedo);
            }
        }

        public bool CanDraw
        {
            get { return canDraw; }
            set
            {
                canDraw = value;
                NotifyOfPropertyChange(() => CanDraw);
                // CannotDraw is derived from canDraw, so its change notification must be raised
                // here too, or bindings to it would go stale.
                NotifyOfPropertyChange(() => CannotDraw);
            }
        }

        public bool CannotDraw
        {
            get { return !canDraw; }
        }

        public Color CurrentColor
        {
            get { return currentColor; }
            set
            {
                currentColor = value;
                NotifyOfPropertyChange(() => CurrentColor);
            }
        }

        public ShapeType ShapeType
        {
            get { return shapeType; }
            set
            {
                shapeType = value;
                NotifyOfPropertyChange(() => ShapeType);
            }
        }

        /// <summary>
        /// 保存是否可用：如果保存ui提示未显示或者保存未完成则不可用
        /// </summary>
        public bool IsSaveEnabled
        {
            get { return isSaveEnabled; }
            set
            {
                isSaveEnabled = value;
                NotifyOfPropertyChange(() => IsSaveEnabled);
            }
        }

        public ColorSelectViewModel ColorSelectControl
        {
            get { return colorSelectControl; }
            set
            {
                colorSelectControl = value;
                NotifyOfPropertyChange(() => ColorSelectControl);
            }
        }

        public PenSelectViewModel PenSelectControl
        {
            get { return penSelectControl; }
            set
            {
                penSelectControl = value;
                NotifyOfPropertyChange(() => PenSelectControl);
            }
        }

        public DrawShapeSelectViewModel ShapeSelectControl
        {
            get { return shapeSelectControl; }
            set
            {
                shapeSelectControl = value;
                NotifyOfPropertyChange(() => ShapeSelectControl);
            }
        }

        public void DrawChoose()
        {
            // Turns drawing off and tells the canvas of this type through the aggregator.
            CanDraw = false;
            _event.Publish(new DrawCanDrawEventModel(_drawingCanvas, CanDraw, _canvasType));
        }

        public void PenSelect()
        {
            // Besides opening the width popup, this turns drawing on and selects the pen shape.
            // The shape message also reaches this toolbar's own Handle, which sets ShapeType to
            // Pen and closes the shape popup.
            IsPenPopupVisible = true;
            CanDraw = true;
            _event.Publish(new DrawCanDrawEventModel(_drawingCanvas, CanDraw, _canvasType));
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Pen, _drawingCanvas, _canvasType));
        }

        public void ColorSelect()
        {
            IsColorPopupVisible = true;
        }

        public void FigureSelect()
        {
            IsShapePopupVisible = true;
        }

        public void Redo()
        {
            // Redo publishes the revoke message and Restore publishes the restore message; both
            // then reread CanRedo and CanRevoke from the canvas.
            _event.Publish(new DrawRevokeEventModel(_drawingCanvas, _canvasType));
            RefreshRedoRevoke();
        }

        public void Restore()
        {
            _event.Publish(new DrawRestoreEventModel(_drawingCanvas, _canvasType));
            RefreshRedoRevoke();
        }

        public void Clear()
        {
            try
            {
                var notifyView = new ComfirmView("确定要清除当前批注？");
                notifyView.ShowDialog();
                // The dialog blocks until the user answers, and only a false result stops the
                // clear.
                if (notifyView.Result == false) return;
                _event.Publish(new DrawClearEventModel(_drawingCanvas, _canvasType));
            }
            catch (Exception ex)
            {
                // Any failure in showing the dialog or publishing is logged and swallowed, so this
                // toolbar action does not throw to the view.
                LoggerManager.LogInstance.Error(ex);
            }
        }

        public void Save()
        {
            // Prevents a second save while the previous tip is still on screen.
            if (!isSaveEnabled) return;

            // 保存开始禁用保存按钮，直到提示ui消失为止
            IsSaveEnabled = false;
            // Canvas type 0 saves a JPEG itself. Other types publish a save message and show no
            // tip here, so this class leaves IsSaveEnabled false on that path.
            if (_canvasType == 0)
            {
                var folderpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    "分组教学截图");
                // Files go into a fixed desktop folder and are named by the current time to the
                // millisecond: a 17-digit name plus .jpg.
                var path = Path.Combine(folderpath,DateTime.Now.ToString("yyyyMMddHHmmssfff")+ ".jpg");
                var result = ImageHelper.CanvasToImage(_drawingCanvas, path);

                var message = string.Empty;
                if (result)
                {
                    message = "保存成功";
                }
                else
                {
                    message = "保存失败";
                }

                // Detaching the previous tip first means only the newest tip's closing re-enables
                // saving.
                if (_tipNotificationViewModel != null)
                {
                    _tipNotificationViewModel.OnClosed -= TipNotificationViewModel_OnClosed;
                    _tipNotificationViewModel = null;
                }
                // The success flag sets the tip's look and the message sets its text; the tip's
                // closing re-enables saving.
                var tipViewModel = new TipNotificationViewModel(result, message);
                tipViewModel.OnClosed += TipNotificationViewModel_OnClosed;
                _tipNotificationViewModel = tipViewModel;
                _window.ShowWindow(tipViewModel);
            }
            else
            {
                _event.PublishOnCurrentThread(new WhiteboradDrawSaveEventModel());
            }
        }

        protected void ColorSelectControl_OnColorSelectionChanged(Color color)
        {
            // Shows the chosen color, closes the popup, then publishes so the canvas picks it up.
            // The message also returns to this toolbar's color handler, which moves the palette
            // highlight.
            CurrentColor = color;
            IsColorPopupVisible = false;
            _event.Publish(new ColorSelectionChangedEventModel(color, _drawingCanvas, _canvasType));
        }

        protected void PenSelectControl_OnPenWidthSelectionChanged(int obj)
        {
            // Closes the width popup and publishes the chosen width. The toolbar keeps no width of
            // its own; only the message carries it.
            IsPenPopupVisible = false;
            _event.Publish(new PenSelectionChangedEventModel(obj, _drawingCanvas, _canvasType));
        }

        void TipNotificationViewModel_OnClosed()
        {
            // Marshalled to the UI thread because IsSaveEnabled is bound to the view.
            Execute.OnUIThread(() =>
            {
                IsSaveEnabled = true;
            });
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // On load, pushes the current color and the canvas's own thickness out so the canvas
            // and pickers start in agreement, then sets the undo and redo buttons.
            _event.Publish(new ColorSelectionChangedEventModel(CurrentColor, _drawingCanvas, _canvasType));
            _event.Publish(new PenSelectionChangedEventModel(this._drawingCanvas.GetThickness(), _drawingCanvas, _canvasType));
            RefreshRedoRevoke();
        }

        public void Handle(ShapeSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                ShapeType = message.Type;
                IsShapePopupVisible = false;
            }
        }

        public void Handle(ColorSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                CurrentColor = message.Color;
                // Moves the palette highlight so that a color set elsewhere shows as selected.
                ColorSelectControl.SetColor(CurrentColor);
            }
        }

        public void Handle(PenSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                // SetThickness only moves the highlight and raises no event, so this does not
                // republish the width.
                PenSelectControl.SetThickness(message.Width);
            }
        }

        public void RefreshRedoRevoke()
        {
            // The canvas owns the undo history; these flags are copies read on demand.
            CanRedo = this._drawingCanvas.CanRedo;
            CanRevoke = this._drawingCanvas.CanRevoke;
        }

        void _drawingCanvas_OnDrawCompleted()
        {
            RefreshRedoRevoke();
        }
    }
}
