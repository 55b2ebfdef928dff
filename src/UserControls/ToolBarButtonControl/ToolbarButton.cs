/*
 * A WPF custom control for a toolbar button that keeps its checked state, label, two images and
 * corner radius in dependency properties. The properties are registered once in the static
 * constructor. The class has no rendering code of its own, so its look comes entirely from the
 * default style resolved for its type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.UserControls.ToolBarButtonControl
{
    /// <summary>
    /// 下面是一个左侧工具条上的按钮的定义           
    /// </summary>
    public class ToolbarButton : Control
    {
        /// <summary>
        /// Runs once, before first use of the type, so every readonly property field below is
        /// assigned before any instance reads it.
        /// </summary>
        static ToolbarButton()
        {
            // 注册依赖属性
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToolbarButton), new PropertyMetadata(false));
            // Empty metadata leaves Text defaulting to null rather than an empty string.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ToolbarButton), new PropertyMetadata());
            // With no metadata, both image properties default to null.
            SelectedSourceProperty = DependencyProperty.Register("SelectedSource", typeof(ImageSource), typeof(ToolbarButton));
            SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ToolbarButton));
            // A radius of 0 gives square corners unless a style or caller sets another value.
            BorderRaduisProperty = DependencyProperty.Register("BorderRaduis", typeof(CornerRadius), typeof(ToolbarButton), new PropertyMetadata(new CornerRadius(0)));

            //必须加上下面的代码 将控件的默认的style样式为你在Generic.xaml文件里面定义的样式
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolbarButton), new FrameworkPropertyMetadata(typeof(ToolbarButton)));
        }

        /// <summary>
        /// Defaults to false. The class never sets it itself, so it changes only through a caller,
        /// binding or style.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty;
        public bool IsChecked
        {
            // Bindings and styles read and write the dependency property directly and bypass this
            // wrapper, so any logic added to these accessors would be skipped.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly DependencyProperty TextProperty;
        public string Text
        {
            get { return (string)base.GetValue(TextProperty); }
            set { base.SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty SelectedSourceProperty;
        public ImageSource SelectedSource
        {
            get { return (ImageSource)base.GetValue(SelectedSourceProperty); }
            set { base.SetValue(SelectedSourceProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty;
        public ImageSource Source
        {
            get { return (ImageSource)base.GetValue(SourceProperty); }
            set { base.SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty BorderRaduisProperty;
        /// <summary>
        /// The registered name string must match this property name exactly for XAML bindings to
        /// resolve.
        /// </summary>
        public CornerRadius BorderRaduis
        {
            get { return (CornerRadius)base.GetValue(BorderRaduisProperty); }
            set { base.SetValue(BorderRaduisProperty, value); }
        }
    }
}
