/*
 * Whiteboard ink palette: the base constructor runs first, then its items are cleared and replaced
 * by black, yellow, blue and red, with black both flagged and set as SelectedItem.
 */
using Caliburn.Micro;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class WhiteboardColorSelectViewModel : ColorSelectViewModel
    {
        public WhiteboardColorSelectViewModel()
            : base()
        {
            Items.Clear();
            Items.Add(new ColorItemViewModel(System.Windows.Media.Colors.Black, true));
            Items.Add(new ColorItemViewModel(System.Windows.Media.Colors.Yellow));
            Items.Add(new ColorItemViewModel(System.Windows.Media.Colors.Blue));
            Items.Add(new ColorItemViewModel(System.Windows.Media.Colors.Red));
            SelectedItem = Items[0];
        }
    }
}
