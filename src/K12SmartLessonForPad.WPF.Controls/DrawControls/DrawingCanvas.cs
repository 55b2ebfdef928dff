using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace K12SmartLessonForPad.WPF.Controls.DrawControls
{
    /// <summary>
    /// 批注画布。While drawing is allowed, mouse, stylus or touch draws the current ShapeType in the
    /// pen's colour and thickness: a Pen stroke follows the pointer, every other type goes from the
    /// press point to the release point. A finished stroke is stored in Records under the next id.
    /// Remove(id) moves a stroke onto RevokeStackRecord and Revoke() puts the top one back; a new
    /// stroke empties that stack. Finished strokes are drawn into one DrawingVisual and the stroke in
    /// progress into another, both redrawn at once, so a snapshot taken straight after a change (the
    /// whiteboard thumbnail in OnDrawCompleted) already shows it. The toolbar events reach the canvas
    /// on background threads, so the methods that change the strokes run on the UI thread. Lay it out
    /// stretched: ImageHelper renders it through RenderSize. Its content (Child, e.g. the shown
    /// picture on a white ground) is laid out over the whole canvas and drawn under the strokes, so
    /// a rendering of the canvas holds both.
    /// </summary>
    public class DrawingCanvas : Decorator
    {
        #region 字段
        private readonly DrawingVisual _recordsVisual = new DrawingVisual();
        private readonly DrawingVisual _liveVisual = new DrawingVisual();
        private Dictionary<int, CanvasRecord> _records = new Dictionary<int, CanvasRecord>();
        private Stack<CanvasRecord> _revokeStack = new Stack<CanvasRecord>();
        private bool _canDraw;
        private Color _penColor = Colors.Black;
        private int _thickness = 6;
        private ShapeType _shapeType = ShapeType.Pen;

        //当前笔画：按下的设备（null 为鼠标）、类型、起点、画笔和形状
        private bool _isDrawing;
        private int? _stylusId;
        private ShapeType _drawShape;
        private Point _startPoint;
        private Pen _livePen;
        private Geometry _liveGeometry;
        private PolyLineSegment _penSegment;
        #endregion

        /// <summary>
        /// 开始书写（按下）时触发
        /// </summary>
        public event Action OnDrawStart;

        /// <summary>
        /// 一笔完成并存入 Records 后触发；撤销、恢复、清空和 SetRecord 不触发
        /// </summary>
        public event Action OnDrawCompleted;

        public DrawingCanvas()
        {
            AddVisualChild(_recordsVisual);
            AddVisualChild(_liveVisual);
            ClipToBounds = true;
            // 关闭长按右键和笔势，手写笔和触摸按下即开始书写
            Stylus.SetIsPressAndHoldEnabled(this, false);
            Stylus.SetIsFlicksEnabled(this, false);
        }

        #region 属性
        /// <summary>
        /// 画布上的笔画，键为笔画编号。The canvas keeps using the dictionary it was given by
        /// SetRecord, so a caller that stores this reference stores the live strokes.
        /// </summary>
        public Dictionary<int, CanvasRecord> Records => _records;

        /// <summary>
        /// 撤销下来的笔画，栈顶为最近撤销的一笔
        /// </summary>
        public Stack<CanvasRecord> RevokeStackRecord => _revokeStack;

        /// <summary>
        /// 当前绘制类型
        /// </summary>
        public ShapeType ShapeType => _shapeType;

        /// <summary>
        /// 有笔画可撤销（toolbar Redo -> Remove(GetMaxId())）
        /// </summary>
        public bool CanRedo => _records.Count > 0;

        /// <summary>
        /// 有撤销的笔画可恢复（toolbar Restore -> Revoke()）
        /// </summary>
        public bool CanRevoke => _revokeStack.Count > 0;
        #endregion

        #region 设置
        /// <summary>
        /// 是否允许书写。When false only the strokes themselves take input, so clicks on empty parts
        /// reach what lies under the canvas; a stroke already in progress is still finished.
        /// </summary>
        public void SetCanDraw(bool canDraw)
        {
            _canDraw = canDraw;
        }

        /// <summary>
        /// 画笔颜色，用于之后的笔画
        /// </summary>
        public void SetPenColor(Color color)
        {
            _penColor = color;
        }

        public Color GetBrushColor()
        {
            return _penColor;
        }

        /// <summary>
        /// 画笔粗细，用于之后的笔画
        /// </summary>
        public void SetThicness(int thickness)
        {
            _thickness = thickness;
        }

        public int GetThickness()
        {
            return _thickness;
        }

        /// <summary>
        /// 绘制类型，用于之后的笔画
        /// </summary>
        public void SetShape(ShapeType shapeType)
        {
            _shapeType = shapeType;
        }

        /// <summary>
        /// 显示另一组笔画：the canvas takes these two collections as its own (no copy); null gives an
        /// empty one.
        /// </summary>
        public void SetRecord(Dictionary<int, CanvasRecord> records, Stack<CanvasRecord> revokeStack)
        {
            OnUIThread(() =>
            {
                _records = records ?? new Dictionary<int, CanvasRecord>();
                _revokeStack = revokeStack ?? new Stack<CanvasRecord>();
                RenderRecords();
            });
        }
        #endregion

        #region 撤销/恢复/清空
        /// <summary>
        /// 最大笔画编号，即最新的一笔；没有笔画时为 0
        /// </summary>
        public int GetMaxId()
        {
            return OnUIThread(() => _records.Count == 0 ? 0 : _records.Keys.Max());
        }

        /// <summary>
        /// 撤销一笔：移出 Records 并压入 RevokeStackRecord。An id not on the canvas does nothing.
        /// </summary>
        public void Remove(int id)
        {
            OnUIThread(() =>
            {
                CanvasRecord record;
                if (!_records.TryGetValue(id, out record))
                {
                    return;
                }
                _records.Remove(id);
                _revokeStack.Push(record);
                RenderRecords();
            });
        }

        /// <summary>
        /// 清空画布：笔画和撤销栈都清空（in place, in the collections the canvas holds）
        /// </summary>
        public void Remove()
        {
            OnUIThread(() =>
            {
                _records.Clear();
                _revokeStack.Clear();
                RenderRecords();
            });
        }

        /// <summary>
        /// 恢复一笔：把撤销栈顶的笔画以原编号放回
        /// </summary>
        public void Revoke()
        {
            OnUIThread(() =>
            {
                if (_revokeStack.Count == 0)
                {
                    return;
                }
                var record = _revokeStack.Pop();
                _records[record.Id] = record;
                RenderRecords();
            });
        }
        #endregion

        #region 绘制
        //内容（Child）在最下层，其上是已完成的笔画和当前笔画
        protected override int VisualChildrenCount => Child == null ? 2 : 3;

        protected override Visual GetVisualChild(int index)
        {
            if (Child != null)
            {
                if (index == 0)
                {
                    return Child;
                }
                index--;
            }
            switch (index)
            {
                case 0:
                    return _recordsVisual;
                case 1:
                    return _liveVisual;
                default:
                    throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// 允许书写时整个画布都接收输入；否则空白处不接收（输入落到下层）
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (_canDraw && new Rect(RenderSize).Contains(hitTestParameters.HitPoint))
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            return null;
        }

        /// <summary>
        /// 按编号顺序重画已完成的笔画，新的在上
        /// </summary>
        private void RenderRecords()
        {
            using (var dc = _recordsVisual.RenderOpen())
            {
                foreach (var item in _records.OrderBy(p => p.Key))
                {
                    dc.DrawGeometry(null, item.Value.Pen, item.Value.Geometry);
                }
            }
        }

        private void OnUIThread(Action action)
        {
            if (CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        private T OnUIThread<T>(Func<T> func)
        {
            return CheckAccess() ? func() : Dispatcher.Invoke(func);
        }
        #endregion

        #region 鼠标
        //触摸和手写笔提升出的鼠标事件（StylusDevice 不为空）由下面的 Stylus 事件处理
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.StylusDevice != null || !BeginDraw(e.GetPosition(this), null))
            {
                return;
            }
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.StylusDevice != null || !IsDrawingWith(null))
            {
                return;
            }
            ContinueDraw(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.StylusDevice != null || !IsDrawingWith(null))
            {
                return;
            }
            ContinueDraw(e.GetPosition(this));
            EndDraw();
            ReleaseMouseCapture();
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (IsDrawingWith(null))
            {
                EndDraw();
            }
        }
        #endregion

        #region 手写笔和触摸
        //触摸在 WPF 中也以 Stylus 事件到达；多指时只跟随第一个按下的手指
        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            base.OnStylusDown(e);
            if (!BeginDraw(e.GetPosition(this), e.StylusDevice.Id))
            {
                return;
            }
            e.StylusDevice.Capture(this);
            e.Handled = true;
        }

        protected override void OnStylusMove(StylusEventArgs e)
        {
            base.OnStylusMove(e);
            if (!IsDrawingWith(e.StylusDevice.Id))
            {
                return;
            }
            foreach (var point in e.GetStylusPoints(this))
            {
                ContinueDraw(point.ToPoint());
            }
            e.Handled = true;
        }

        protected override void OnStylusUp(StylusEventArgs e)
        {
            base.OnStylusUp(e);
            if (!IsDrawingWith(e.StylusDevice.Id))
            {
                return;
            }
            ContinueDraw(e.GetPosition(this));
            EndDraw();
            e.StylusDevice.Capture(null);
            e.Handled = true;
        }

        protected override void OnLostStylusCapture(StylusEventArgs e)
        {
            base.OnLostStylusCapture(e);
            if (IsDrawingWith(e.StylusDevice.Id))
            {
                EndDraw();
            }
        }
        #endregion

        #region 笔画
        private bool IsDrawingWith(int? stylusId)
        {
            return _isDrawing && _stylusId == stylusId;
        }

        /// <summary>
        /// 按下：记下设备、类型和起点，触发 OnDrawStart。A Pen stroke is shown at once and grows
        /// point by point; the other types appear once the pointer moves.
        /// </summary>
        private bool BeginDraw(Point point, int? stylusId)
        {
            if (!_canDraw || _isDrawing)
            {
                return false;
            }
            _isDrawing = true;
            _stylusId = stylusId;
            _drawShape = _shapeType;
            _startPoint = point;
            _livePen = CreatePen(_penColor, _thickness, _drawShape == ShapeType.DottedLine);
            _liveGeometry = null;
            if (_drawShape == ShapeType.Pen)
            {
                _penSegment = new PolyLineSegment(new Point[0], true) { IsSmoothJoin = true };
                _liveGeometry = new PathGeometry(new[] { new PathFigure(point, new[] { _penSegment }, false) });
            }
            RenderLive();
            OnDrawStart?.Invoke();
            return true;
        }

        /// <summary>
        /// 移动：画笔追加一点；图形按新终点重建
        /// </summary>
        private void ContinueDraw(Point point)
        {
            if (_drawShape == ShapeType.Pen)
            {
                var points = _penSegment.Points;
                var last = points.Count > 0 ? points[points.Count - 1] : _startPoint;
                if ((point - last).LengthSquared < 1)
                {
                    return;
                }
                points.Add(point);
            }
            else
            {
                // 太短的拖动不成图形
                _liveGeometry = (point - _startPoint).Length < 2 ? null : CreateShape(_drawShape, _startPoint, point, _thickness);
            }
            RenderLive();
        }

        /// <summary>
        /// 抬起：笔画以下一个编号存入 Records，清空撤销栈，触发 OnDrawCompleted。A click with the pen
        /// leaves a dot; a shape that was never dragged is dropped.
        /// </summary>
        private void EndDraw()
        {
            _isDrawing = false;
            if (_drawShape == ShapeType.Pen && _penSegment.Points.Count == 0)
            {
                _penSegment.Points.Add(_startPoint + new Vector(0.1, 0));
            }
            var geometry = _liveGeometry;
            _liveGeometry = null;
            _penSegment = null;
            RenderLive();
            if (geometry == null)
            {
                return;
            }

            _revokeStack.Clear();
            var record = new CanvasRecord(GetMaxId() + 1, (Geometry)geometry.GetAsFrozen(), _livePen);
            _records[record.Id] = record;
            RenderRecords();
            OnDrawCompleted?.Invoke();
        }

        private void RenderLive()
        {
            using (var dc = _liveVisual.RenderOpen())
            {
                if (_liveGeometry != null)
                {
                    dc.DrawGeometry(null, _livePen, _liveGeometry);
                }
            }
        }

        private static Pen CreatePen(Color color, int thickness, bool dotted)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            var pen = new Pen(brush, thickness)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round,
                LineJoin = PenLineJoin.Round
            };
            if (dotted)
            {
                //虚线：线段与间隔都为两倍线宽
                pen.DashStyle = new DashStyle(new double[] { 2, 2 }, 0);
                pen.DashCap = PenLineCap.Flat;
            }
            pen.Freeze();
            return pen;
        }

        /// <summary>
        /// 从起点到终点的图形；封闭图形画在两点所成的矩形内
        /// </summary>
        private static Geometry CreateShape(ShapeType shape, Point start, Point end, int thickness)
        {
            var rect = new Rect(start, end);
            double l = rect.Left, t = rect.Top, r = rect.Right, b = rect.Bottom, q = rect.Width / 4;
            switch (shape)
            {
                case ShapeType.Circle:
                    return new EllipseGeometry(rect);
                case ShapeType.Square:
                    return new RectangleGeometry(rect);
                case ShapeType.Triangle:
                    return Figures(Figure(true, new Point(l + rect.Width / 2, t), new Point(r, b), new Point(l, b)));
                case ShapeType.RightTriangle:
                    return Figures(Figure(true, new Point(l, t), new Point(r, b), new Point(l, b)));
                case ShapeType.Trapezoid:
                    return Figures(Figure(true, new Point(l + q, t), new Point(r - q, t), new Point(r, b), new Point(l, b)));
                case ShapeType.Parallelogram:
                    return Figures(Figure(true, new Point(l + q, t), new Point(r, t), new Point(r - q, b), new Point(l, b)));
                case ShapeType.Arrow:
                    {
                        //箭头两翼：从终点沿反方向偏 30 度
                        var back = start - end;
                        back.Normalize();
                        back *= Math.Max(12, thickness * 3);
                        var left = Matrix.Identity;
                        left.Rotate(30);
                        var right = Matrix.Identity;
                        right.Rotate(-30);
                        return Figures(Figure(false, start, end),
                            Figure(false, end + left.Transform(back), end, end + right.Transform(back)));
                    }
                case ShapeType.CurveLine:
                    {
                        //两段二次贝塞尔组成的波浪线
                        var d = end - start;
                        var n = new Vector(-d.Y, d.X) / 4;
                        var curve = new PolyQuadraticBezierSegment(new[] { start + d / 4 + n, start + d / 2, start + d * 3 / 4 - n, end }, true);
                        return Figures(new PathFigure(start, new[] { curve }, false));
                    }
                default:
                    //Straight、Line、DottedLine
                    return new LineGeometry(start, end);
            }
        }

        private static PathFigure Figure(bool closed, params Point[] points)
        {
            return new PathFigure(points[0], new[] { new PolyLineSegment(points.Skip(1), true) }, closed);
        }

        private static PathGeometry Figures(params PathFigure[] figures)
        {
            return new PathGeometry(figures);
        }
        #endregion
    }
}
