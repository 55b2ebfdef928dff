/*
 * Topmost confirmation window that shows a caller-given message and reports the user's choice.
 * Either button stores the choice in Result, raises OnClosed with it and then closes the window,
 * so subscribers get the answer before the window goes away.
 */
using K12SmartLessonForPad.ScreenDevice.Managers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Notifications
{
    /// <summary>
    /// ComfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class ComfirmView : Window
    {
        /// <summary>
        /// Raised only from the two button handlers, so closing the window any other way never
        /// raises it and leaves Result at false.
        /// </summary>
        public event Action<bool> OnClosed;

        /// <summary>
        /// 确认的结果
        /// </summary>
        public bool Result { get; private set; }

        private string _content = string.Empty;
        public ComfirmView(string content)
        {
            InitializeComponent();
            _content = content;
            tb.Text = _content;
            Loaded += ComfirmView_Loaded;
            Topmost = true;
        }

        private void ComfirmView_Loaded(object sender, RoutedEventArgs e)
        {
            LoggerManager.LogInstance.Info($"ComfirmView Load");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            OnClosed?.Invoke(Result);
            this.Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            OnClosed?.Invoke(Result);
            this.Close();
        }
    }
}
