/*
 * Code entry page for a device without activation: Activate sends the typed code and raises the
 * success or failure event for the container to switch pages.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using System;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Activate
{
    /// <summary>
    /// ActivatingView.xaml 的交互逻辑
    /// </summary>
    public class ActivatingViewModel : ViewAware
    {

        /// <summary>
        /// 激活成功后事件
        /// </summary>
        public event Action OnActivteSuccess;

        /// <summary>
        /// 激活失败事件
        /// </summary>
        public event Action OnActivateFailed;

        private string activateCode;
        /// <summary>
        /// 激活码
        /// </summary>
        public string ActivateCode
        {
            get
            {
                return activateCode;
            }

            set
            {
                activateCode = value;
                NotifyOfPropertyChange(() => ActivateCode);
            }
        }

        /// <summary>
        /// 激活
        /// </summary>
        /// <returns></returns>
        public async void Activate()
        {
            // A blank or whitespace code does nothing, so neither event fires.
            if(string.IsNullOrWhiteSpace(activateCode))
            {
                return;
            }
            // Only a SUCCESS result that is also valid counts as activated; any other result,
            // including a valid flag with another type, raises the failure event.
            var result = await ActivateManager.Instance.Activate(activateCode,string.Empty);

            if (result.Type == ServerResult.SUCCESS && result.IsVaild)
            {
                OnActivteSuccess?.Invoke();
            }
            else
            {
                OnActivateFailed?.Invoke();
            }
        }
    }
}
