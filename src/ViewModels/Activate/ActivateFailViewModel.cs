/*
 * Failure page whose only action, ReActivate, raises OnReActivate so the container can decide
 * which page to show next.
 */
using Caliburn.Micro;
using System;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Activate
{
    /// <summary>
    /// ActivateFailView.xaml 的交互逻辑
    /// </summary>
    public class ActivateFailViewModel : ViewAware
    {
        /// <summary>
        /// 重新激活事件
        /// </summary>
        public event Action OnReActivate;

        public void ReActivate()
        {
            OnReActivate?.Invoke();
        }
    }
}
