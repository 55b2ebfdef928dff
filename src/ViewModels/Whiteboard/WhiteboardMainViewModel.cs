/*
 * Hosts the whiteboard: one drawing canvas shared by all pages, the page list, page controls and a
 * drawing toolbar. It handles toolbar events from the event aggregator and acts only on those
 * tagged with this screen's canvas type, or, for undo/redo, on those naming this canvas. When the
 * page list reports a new selection, the current page's strokes and undo stack are copied into
 * AnnotationManager under the old page ID, and the new page's saved strokes are loaded. Finished
 * strokes refresh the selected page's thumbnail. A save event writes the container to a
 * timestamped JPEG and shows a tip.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.DrawModel;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications;
using K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars;
using K12SmartLessonForPad.ScreenDevice.Views.Whiteboard;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Whiteboard
{
    public class WhiteboardMainViewModel : ViewScreen<WhiteboardMainView>,
        IHandle<WhiteboradDrawSaveEventModel>,
        IHandle<ColorSelectionChangedEventModel>,
        IHandle<PenSelectionChangedEventModel>,
        IHandle<DrawClearEventModel>,
        IHandle<DrawRevokeEventModel>,
        IHandle<DrawRestoreEventModel>,
        IHandle<ShapeSelectionChangedEventModel>,
        IHandle<DrawCanDrawEventModel>,
        IHandle<DrawToolbarDisplayChangedEventModel>,
        IHandle<BgSelectionChangedEventModel>
    {
        /// <summary>
        /// Both taken from the view in OnViewLoaded. The canvas holds the current page's strokes;
        /// the container is what gets saved to disk and sent as the transfer frame.
        /// </summary>
        private DrawingCanvas _canvas;
        private Grid _container;

        private readonly IEventAggregator _event;
        private readonly IWindowManager _window;

        public event Action OnClosed;

        /// <summary>
        /// Aggregator events carrying any other CanvasType are ignored by this screen.
        /// </summary>
        private const int _canvasType = 1;
        private TipNotificationViewModel _tipNotificationViewModel;

        /// <summary>
        /// Subscribes at construction, so events can arrive before OnViewLoaded has set _canvas;
        /// DrawCanDrawEventModel only applies its value once a canvas exists.
        /// </summary>
        public WhiteboardMainViewModel()
        {
            _event = IoC.Get<IEventAggregator>();
            _window = IoC.Get<IWindowManager>();

            _event.Subscribe(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            this._container = this.View.container;
            this._canvas = this.View.canvas;
            // Removing before adding keeps one subscription even if the view loads more than once.
            _canvas.OnDrawCompleted -= _canvas_OnDrawCompleted;
            _canvas.OnDrawCompleted += _canvas_OnDrawCompleted;

            _canvas.OnDrawStart -= _canvas_OnDrawStart;
            _canvas.OnDrawStart += _canvas_OnDrawStart;

            // The toolbar starts from the canvas's current color and shape, and drawing is
            // enabled.
            DrawToolControlContent = new DrawToolBarExtensionViewModel(_canvas, _canvasType);
            drawToolControlContent.CurrentColor = _canvas.GetBrushColor();
            drawToolControlContent.ShapeType = _canvas.ShapeType;
            _canDraw = true;
            drawToolControlContent.CanDraw = _canDraw;
            _canvas.SetCanDraw(_canDraw);

            WhiteboardListContent = new WhiteboardListViewModel();
            WhiteboardListContent.OnItemChanged -= WhiteboardListContent_OnItemChanged;
            WhiteboardListContent.OnItemChanged += WhiteboardListContent_OnItemChanged;
            WhiteboardListContent.OnItemClosed -= WhiteboardListContent_OnItemClosed;
            WhiteboardListContent.OnItemClosed += WhiteboardListContent_OnItemClosed;
            WhiteboardListContent.IsListVisible = true;
            // Given this screen's background before the list view loads, so the page created on
            // load takes that color.
            WhiteboardListContent.Bg = bg;

            WhiteboardControlContent = new WhiteboardControlViewModel();
            WhiteboardControlContent.OnAddPage += WhiteboardControlContent_OnAddPage;
            WhiteboardControlContent.OnPreviousPage += WhiteboardControlContent_OnPreviousPage;
            WhiteboardControlContent.OnNextPage += WhiteboardControlContent_OnNextPage;
            WhiteboardControlContent.OnPage += WhiteboardControlContent_OnPage;

            // Publishing the pen shape also reaches this screen's own handler, which sets the
            // canvas shape.
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Pen, _canvas, _canvasType));
        }

        private DrawToolBarExtensionViewModel drawToolControlContent;
        public DrawToolBarExtensionViewModel DrawToolControlContent
        {
            get { return drawToolControlContent; }
            set
            {
                drawToolControlContent = value;
                NotifyOfPropertyChange(() => DrawToolControlContent);
            }
        }

        private bool _canDraw = true;

        private WhiteboardListViewModel whiteboardListContent;
        public WhiteboardListViewModel WhiteboardListContent
        {
            get { return whiteboardListContent; }
            set
            {
                whiteboardListContent = value;
                NotifyOfPropertyChange(() => WhiteboardListContent);
            }
        }

        private WhiteboardControlViewModel whiteboardControlContent;
        public WhiteboardControlViewModel WhiteboardControlContent
        {
            get { return whiteboardControlContent; }
            set
            {
                whiteboardControlContent = value;
                NotifyOfPropertyChange(() => WhiteboardControlContent);
            }
        }

        private bool isCanvasVisible;
        public bool IsCanvasVisible
        {
            get { return isCanvasVisible; }
            set
            {
                isCanvasVisible = value;
                NotifyOfPropertyChange(() => IsCanvasVisible);
            }
        }

        /// <summary>
        /// Hides the screen before raising OnClosed.
        /// </summary>
        public void Exit()
        {
            Hide();

            OnClosed?.Invoke();
        }

        public void ShowToolbar()
        {
            _event.Publish(new DrawToolbarDisplayChangedEventModel(_canvas, true, _canvasType));
        }

        /// <summary>
        /// Publishes synchronously on the calling thread, naming the container as the frame source.
        /// </summary>
        public void SwitchSendCanvas()
        {
            System.Console.WriteLine($"*切换画布为白板画布*");
            _event.PublishOnCurrentThread(new TranferFrameChangedEventModel() { Source = _container });
        }

        public void Handle(DrawCanDrawEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                _canDraw = message.CanDraw;

                if (_canvas != null)
                {
                    _canvas.SetCanDraw(_canDraw);
                }
            }
        }

        /// <summary>
        /// Clears every stroke, then redraws the thumbnail so it shows the empty page.
        /// </summary>
        public void Handle(DrawClearEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                _canvas.Remove();

                _canvas_OnDrawCompleted();
            }
        }

        public void Handle(ColorSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                _canvas.SetPenColor(message.Color);
            }
        }

        public void Handle(PenSelectionChangedEventModel message)
        {
            if (message.CanvasType == _canvasType)
            {
                _canvas.SetThicness(message.Width);
            }
        }

        /// <summary>
        /// Matched by canvas instance, not canvas type. Removes the stroke with the largest ID from
        /// the canvas and refreshes the thumbnail.
        /// </summary>
        public void Handle(DrawRevokeEventModel message)
        {
            if (message.Canvas == _canvas)
            {
                _canvas.Remove(_canvas.GetMaxId());

                _canvas_OnDrawCompleted();
            }
        }

        /// <summary>
        /// Calls the canvas's Revoke; unlike the handler above, it does not refresh the thumbnail.
        /// </summary>
        public void Handle(DrawRestoreEventModel message)
        {
            if (message.Canvas == _canvas)
            {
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

        /// <summary>
        /// Marshalled to the UI thread because the bound property may be set from the publisher's
        /// thread.
        /// </summary>
        public void Handle(DrawToolbarDisplayChangedEventModel message)
        {
            if (message.CanvasType != _canvasType)
            {
                return;
            }

            Execute.OnUIThread(() =>
            {
                IsToolbarVisible = message.IsShow;
            });
        }

        //处理背景色切换
        public void Handle(BgSelectionChangedEventModel message)
        {
            if (message.CanvasType != _canvasType)
            {
                return;
            }

            Execute.OnUIThread(() =>
            {
                Bg = message.Color;
                whiteboardListContent.Bg = message.Color;
                var item = whiteboardListContent.Items.FirstOrDefault(p => p.IsSelected);
                if (item != null)
                {
                    item.Bg = this.Bg;
                }
            });
        }


        /// <summary>
        /// The file name is the current time to the millisecond, placed in a fixed folder on the
        /// desktop. CanvasToImage's boolean result chooses the success or failure text of the tip.
        /// </summary>
        public void Handle(WhiteboradDrawSaveEventModel message)
        {
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "分组教学截图", DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg");
            var result = ImageHelper.CanvasToImage(_container, filePath);

            var notifyContent = string.Empty;
            if (result)
            {
                notifyContent = "保存成功";
            }
            else
            {
                notifyContent = "保存失败";
            }

            // Any earlier tip is detached first, so only the newest tip's closing is handled.
            if (_tipNotificationViewModel != null)
            {
                _tipNotificationViewModel.OnClosed -= TipNotificationViewModel_OnClosed;
                _tipNotificationViewModel = null;
            }

            var tipNotificationViewModel = new TipNotificationViewModel(result, notifyContent);
            tipNotificationViewModel.OnClosed += TipNotificationViewModel_OnClosed;
            _tipNotificationViewModel = tipNotificationViewModel;
            // Closing the tip re-enables the toolbar's save button through
            // TipNotificationViewModel_OnClosed.
            _window.ShowWindow(tipNotificationViewModel);
        }

        #region 白板页面控制

        /// <summary>
        /// Shows or hides the page list. When it is shown, the one-shot draw-start handler is
        /// attached again, so the next stroke hides the list. The unsubscribe-then-subscribe pair
        /// avoids a double attachment.
        /// </summary>
        private void WhiteboardControlContent_OnPage()
        {
            WhiteboardListContent.IsListVisible = !WhiteboardListContent.IsListVisible;
            if (WhiteboardListContent.IsListVisible)
            {
                _canvas.OnDrawStart -= _canvas_OnDrawStart;
                _canvas.OnDrawStart += _canvas_OnDrawStart;
            }
        }
        /// <summary>
        /// Stops at the last page: with three pages and index 2 selected, 2+1 &gt;= 3. With nothing
        /// selected, SelectedIndex is -1 and the first page is selected.
        /// </summary>
        private void WhiteboardControlContent_OnNextPage()
        {
            if (WhiteboardListContent.SelectedIndex + 1 >= WhiteboardListContent.Items.Count)
            {
                return;
            }

            var index = WhiteboardListContent.SelectedIndex + 1;
            WhiteboardListContent.SetSelected(index);
        }

        /// <summary>
        /// Does nothing at the first page or when no page is selected (index -1).
        /// </summary>
        private void WhiteboardControlContent_OnPreviousPage()
        {
            if (WhiteboardListContent.SelectedIndex <= 0)
            {
                return;
            }

            var index = WhiteboardListContent.SelectedIndex - 1;
            WhiteboardListContent.SetSelected(index);
        }

        private void WhiteboardControlContent_OnAddPage()
        {
            WhiteboardListContent.Add();
        }

        /// <summary>
        /// ID of the page whose strokes are currently on the canvas; empty until the first page is
        /// shown.
        /// </summary>
        private string _currentBoardId = string.Empty;
        /// <summary>
        /// The save must happen before the load, because both use the single canvas. Records are
        /// copied entry by entry. Undo entries are pushed in the reverse of their enumeration
        /// order, so the entry enumerated first is pushed last.
        /// </summary>
        private void WhiteboardListContent_OnItemChanged(string obj)
        {
            if (!string.IsNullOrWhiteSpace(_currentBoardId))
            {
                var record = new SessionCanvasRecord(_currentBoardId, 0);
                foreach (var item in _canvas.Records)
                {
                    record.Records.Add(item.Key, item.Value);
                }

                foreach (var item in _canvas.RevokeStackRecord.Reverse<CanvasRecord>())
                {
                    record.RevokeStack.Push(item);
                }

                AnnotationManager.Instance.AddOrUpdate(_currentBoardId, record);
            }


            if (!string.IsNullOrWhiteSpace(obj))
            {
                var record = AnnotationManager.Instance.GetRecord(obj);
                if (record != null)
                {
                    _canvas.SetRecord(record.Records, record.RevokeStack);
                }
                else
                {
                    // A page with no stored record, such as one just created, starts with a blank
                    // canvas.
                    _canvas.Remove();
                }

                IsCanvasVisible = whiteboardListContent.HasSelectedItem;
            }
            else
            {
                _canvas.Remove();
            }

            RefreshPage();

            drawToolControlContent.RefreshRedoRevoke();

            var selectModel = whiteboardListContent.Items.FirstOrDefault(p => p.IsSelected);
            // A page whose stored background is the default Color (ARGB 0,0,0,0) leaves the
            // current background unchanged. Any other background becomes both the screen's and the
            // list's.
            if (selectModel != null && selectModel.Bg != System.Windows.Media.Color.FromArgb(0, 0, 0, 0))
            {
                whiteboardListContent.Bg = selectModel.Bg;
                this.Bg = selectModel.Bg;
            }

            // Updated last, so the save above used the outgoing page's ID.
            _currentBoardId = obj;
        }

        /// <summary>
        /// When a selected page is closed, OnItemChanged has already stored its strokes under its
        /// ID, so clearing that ID here discards them. Closing an unselected page leaves the canvas
        /// as it is.
        /// </summary>
        private void WhiteboardListContent_OnItemClosed(string obj)
        {
            AnnotationManager.Instance.Clear(obj);

            if (!whiteboardListContent.HasSelectedItem)
            {
                _canvas.Remove();
            }

            IsCanvasVisible = whiteboardListContent.HasSelectedItem;

            RefreshPage();
        }

        /// <summary>
        /// Skipped when no page is selected. The canvas is rendered to a PNG on the UI thread and
        /// becomes the selected page's thumbnail; a null render keeps the old thumbnail.
        /// </summary>
        private void _canvas_OnDrawCompleted()
        {
            if (!WhiteboardListContent.HasSelectedItem)
            {
                return;
            }
            var item = WhiteboardListContent.Items.FirstOrDefault(p => p.IsSelected);
            if (item == null)
            {
                return;
            }

            Execute.OnUIThread(() =>
            {
                var image = ImageHelper.CanvasToPngImage(_canvas);
                if (image == null)
                {
                    return;
                }

                item.Image = image;
            });
        }

        bool isToolbarVisible = true;
        public bool IsToolbarVisible
        {
            get { return isToolbarVisible; }
            set
            {
                isToolbarVisible = value;
                NotifyOfPropertyChange(() => IsToolbarVisible);
            }
        }

        /// <summary>
        /// Starting background, a light grey, until a background event or a page's own background
        /// replaces it.
        /// </summary>
        Color bg = Color.FromRgb(244, 244, 244);
        public Color Bg
        {
            get { return bg; }
            set
            {
                bg = value;
                NotifyOfPropertyChange(() => Bg);
            }
        }

        /// <summary>
        /// Unsubscribes itself, so only the first stroke after the list is shown collapses the
        /// list.
        /// </summary>
        private void _canvas_OnDrawStart()
        {
            _canvas.OnDrawStart -= _canvas_OnDrawStart;

            Execute.OnUIThread(() =>
            {
                whiteboardListContent.IsListVisible = false;
            });
        }

        /// <summary>
        /// CurrentPage is 1-based. With three pages and index 1 selected it shows page 2 of 3; with
        /// none selected it shows 0.
        /// </summary>
        private void RefreshPage()
        {
            whiteboardControlContent.PageCount = whiteboardListContent.Items.Count;
            whiteboardControlContent.CurrentPage = whiteboardListContent.SelectedIndex + 1;
        }
        #endregion

        /// <summary>
        /// Marshalled to the UI thread because the tip may raise its closing from another thread.
        /// </summary>
        private void TipNotificationViewModel_OnClosed()
        {
            Execute.OnUIThread(() =>
            {
                drawToolControlContent.IsSaveEnabled = true;
            });
        }
    }
}
