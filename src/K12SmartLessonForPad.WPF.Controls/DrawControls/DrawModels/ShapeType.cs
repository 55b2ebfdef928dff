namespace K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels
{
    /// <summary>
    /// 画布的绘制类型。Pen follows the pointer; every other type is drawn from the press point to the
    /// release point, the closed shapes inside the rectangle those two points span.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// 画笔：自由书写
        /// </summary>
        Pen,
        /// <summary>
        /// 直线：从按下点到抬起点
        /// </summary>
        Straight,
        /// <summary>
        /// 线段：从按下点到抬起点
        /// </summary>
        Line,
        /// <summary>
        /// 虚线
        /// </summary>
        DottedLine,
        /// <summary>
        /// 箭头：箭头在抬起点
        /// </summary>
        Arrow,
        /// <summary>
        /// 曲线：从按下点到抬起点的一段波浪线
        /// </summary>
        CurveLine,
        /// <summary>
        /// 圆（椭圆）：内切于拖出的矩形
        /// </summary>
        Circle,
        /// <summary>
        /// 三角形：顶点在上边中点
        /// </summary>
        Triangle,
        /// <summary>
        /// 直角三角形：直角在左下
        /// </summary>
        RightTriangle,
        /// <summary>
        /// 矩形：拖出的矩形
        /// </summary>
        Square,
        /// <summary>
        /// 梯形：上底为下底的一半
        /// </summary>
        Trapezoid,
        /// <summary>
        /// 平行四边形
        /// </summary>
        Parallelogram
    }
}
