/*
 * Shows the stored activation code with its status and lets the user replace the code. RefreshCode
 * fills the code, status text and warning flag from the activation and server records, and runs on
 * every view load and when the container asks; Edit and Modify drive the replace flow, whose
 * result is reported through the success and failure events for the container to act on.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using System;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Activate
{
    /// <summary>
    /// ActivatedView.xaml 的交互逻辑
    /// </summary>
    public class ActivatedViewModel : ViewAware
    {
        /// <summary>
        /// 激活码修改成功后事件
        /// </summary>
        public event Action OnActivteSuccess;

        /// <summary>
        /// 激活码修改失败事件
        /// </summary>
        public event Action OnActivateFailed;

        private string notifyText;
        /// <summary>
        /// 获取激活后的文本
        /// </summary>
        public string NotifyText
        {
            get
            {
                return notifyText;
            }

            set
            {
                notifyText = value;
                NotifyOfPropertyChange(() => NotifyText);
            }
        }

        private bool isErrorMsg;
        /// <summary>
        /// 获取是否以错误样式显示提示
        /// </summary>
        public bool IsErrorMsg
        {
            get
            {
                return isErrorMsg;
            }

            set
            {
                isErrorMsg = value;
                NotifyOfPropertyChange(() => IsErrorMsg);
            }
        }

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

        private bool isEdit;
        /// <summary>
        /// 是否处于编辑状态
        /// </summary>
        public bool IsEdit
        {
            get
            {
                return isEdit;
            }

            set
            {
                isEdit = value;
                NotifyOfPropertyChange(() => IsEdit);
            }
        }

        /// <summary>
        /// 当视图加载激活码
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            RefreshCode();
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public async void Modify()
        {
            // A blank or whitespace code is ignored without raising either event.
            if (string.IsNullOrWhiteSpace(activateCode))
            {
                return;
            }
            // Runs as async void, so the events are raised after the await and an exception from
            // Activate is not returned to the caller.
            var result = await ActivateManager.Instance.Activate(activateCode, string.Empty);

            if (result.Type == ServerResult.SUCCESS && result.IsVaild)
            {
                // Edit mode ends only on success; after a failure IsEdit stays set.
                IsEdit = false;
                OnActivteSuccess?.Invoke();
            }
            else
            {
                OnActivateFailed?.Invoke();
            }
        }

        /// <summary>
        /// 进入编辑状态
        /// </summary>
        public void Edit()
        {
            IsEdit = true;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshCode()
        {
            ActivateModel activateModel = ActivateManager.Instance.GetActivateInfo();
            ServerVaildRecordModel serverModel = ActivateManager.Instance.GetServerVaild();
            // Without an expiry date the minimum date is used, which shows as that date and, being
            // far in the past, sets the warning flag.
            DateTime expirationTime = DateTime.MinValue;
            if(activateModel != null)
            {
                ActivateCode = activateModel.ActiveCode;
                expirationTime = activateModel.ExpirationDate.HasValue ? activateModel.ExpirationDate.Value : DateTime.MinValue;
            }
            // With no server record, NotifyText and IsErrorMsg keep whatever they held before;
            // likewise ActivateCode keeps its old value when there is no activation record.
            if(serverModel != null)
            {
                if(serverModel.IsVaild && activateModel != null)
                {
                    NotifyText = $"已激活！{expirationTime.ToString("yyyy/MM/dd")}到期";
                    // Warns when 30 days or fewer remain, counting fractions of a day: an expiry
                    // 20 days away gives true, one 45 days away false, and an already passed date
                    // a negative count and so true.
                    this.IsErrorMsg = (expirationTime - DateTime.Now).TotalDays <= 30;
                }
                else
                {
                    // A server record that is not valid, or a missing activation record, shows the
                    // server's error text in the warning style.
                    NotifyText = serverModel.ErrorMsg;
                    this.IsErrorMsg = true;
                }
            }
        }
    }
}
