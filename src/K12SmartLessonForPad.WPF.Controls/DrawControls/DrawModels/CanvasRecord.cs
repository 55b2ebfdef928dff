using System.Windows.Media;

namespace K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels
{
    /// <summary>
    /// 一笔批注：DrawingCanvas 在笔画完成时生成，以 Id 存入 Records，撤销时移入 RevokeStackRecord。
    /// Geometry and pen are frozen, so a record can be kept in AnnotationManager and shown again by
    /// any canvas (main screen, full screen, whiteboard page) on the UI thread.
    /// </summary>
    public class CanvasRecord
    {
        internal CanvasRecord(int id, Geometry geometry, Pen pen)
        {
            Id = id;
            Geometry = geometry;
            Pen = pen;
        }

        /// <summary>
        /// 笔画编号，即它在 Records 中的键；越大越新
        /// </summary>
        internal int Id { get; }

        /// <summary>
        /// 笔画的形状（已冻结）
        /// </summary>
        internal Geometry Geometry { get; }

        /// <summary>
        /// 画笔颜色、粗细和线型（已冻结）
        /// </summary>
        internal Pen Pen { get; }
    }
}
