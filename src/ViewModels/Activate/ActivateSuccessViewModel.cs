/*
 * Success page whose Next action raises OnNext, leaving it to the container to refresh the status
 * page and move on.
 */
using Caliburn.Micro;
using System;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Activate
{
    /// <summary>
    /// ActivateSuccessView.xaml 的交互逻辑
    /// </summary>
    public class ActivateSuccessViewModel : ViewAware
    {
        /// <summary>
        /// 信息确认是否正确事件
        /// </summary>
        public event Action OnNext;

        public void Next()
        {
            OnNext?.Invoke();
        }
    }
}
