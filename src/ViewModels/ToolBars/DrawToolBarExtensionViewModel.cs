/*
 * Extends the draw toolbar with whiteboard variants of the colour, pen-width, shape and background
 * selectors, plus hide and background-popup actions. The constructor builds each selector and
 * hooks its change event. The background flow opens a popup through BgChange. Picking a colour
 * closes the popup and publishes BgSelectionChangedEventModel with this toolbar's canvas and
 * canvas type.
 */
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using Caliburn.Micro;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class DrawToolBarExtensionViewModel : DrawToolBarViewModel
    {
        /// <summary>
        /// The base constructor runs first with the same canvas and type. The shape selector below
        /// is built from the inherited _drawingCanvas and _canvasType fields.
        /// </summary>
        public DrawToolBarExtensionViewModel(DrawingCanvas drawingCanvas, int canvasType) : base(drawingCanvas, canvasType)
        {
            //初始化各个工具
            ColorSelectControl = new WhiteboardColorSelectViewModel();
            ColorSelectControl.OnColorSelectionChanged += ColorSelectControl_OnColorSelectionChanged;
            //当前颜色
            CurrentColor = ColorSelectControl.SelectedItem.Color;

            PenSelectControl = new WhiteboardPenSelectViewModel();
            PenSelectControl.OnPenWidthSelectionChanged += PenSelectControl_OnPenWidthSelectionChanged;

            // This shape selector gets the same canvas and type, so its shape events target this
            // toolbar's canvas.
            ShapeSelectControl = new WhiteboardDrawShapeSelectViewModel(_drawingCanvas, _canvasType);

            BgSelectControl = new WhiteboardBgSelectViewModel();
            BgSelectControl.OnColorSelectionChanged += BgSelectControl_OnColorSelectionChanged;
        }

        private bool isBgChangePopupVisible;
        /// <summary>
        /// Bound to the background popup. BgChange opens it and
        /// BgSelectControl_OnColorSelectionChanged closes it.
        /// </summary>
        public bool IsBgChangePopupVisible
        {
            get { return isBgChangePopupVisible; }
            set
            {
                isBgChangePopupVisible = value;
                NotifyOfPropertyChange(() => IsBgChangePopupVisible);
            }
        }

        private WhiteboardBgSelectViewModel bgSelectControl;

        public WhiteboardBgSelectViewModel BgSelectControl
        {
            get { return bgSelectControl; }
            set
            {
                bgSelectControl = value;
                NotifyOfPropertyChange(() => BgSelectControl);
            }
        }

        #region Actions

        /// <summary>
        /// 隐藏工具栏
        /// </summary>
        public void HiddenToolBar()
        {
            // The false flag asks subscribers to hide the toolbar. The canvas and type identify
            // which toolbar that is.
            _event.Publish(new DrawToolbarDisplayChangedEventModel(_drawingCanvas, false, _canvasType));
        }

        /// <summary>
        /// 弹出背景颜色菜单
        /// </summary>
        public void BgChange()
        {
            IsBgChangePopupVisible = true;
        }

        private void BgSelectControl_OnColorSelectionChanged(Color obj)
        {
            // The popup closes before publishing, so it is dismissed whatever the subscribers do.
            IsBgChangePopupVisible = false;
            _event.Publish(new BgSelectionChangedEventModel(obj, _drawingCanvas, _canvasType));
        }
        #endregion
    }
}
