/*
 * Provides whiteboard page controls. The four action methods raise matching events for the owner
 * to handle, while CurrentPage and PageCount are set from outside and combine into the PageText
 * label.
 */
using System;
using Caliburn.Micro;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Whiteboard
{
    public class WhiteboardControlViewModel:ViewAware
    {
        #region 事件
        public event Action OnAddPage;
        public event Action OnPreviousPage;
        public event Action OnNextPage;
        public event Action OnPage;
        #endregion

        private int currentPage;

        public int CurrentPage
        {
            set
            {
                currentPage = value;
                // Only PageText is notified, not CurrentPage itself, so a binding to CurrentPage
                // will not refresh.
                NotifyOfPropertyChange(()=>PageText);
            }
            get
            {
                return currentPage;
            }
        }

        private int pageCount;

        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                pageCount = value;
                NotifyOfPropertyChange(()=>PageText);
            }
        }

        public string PageText
        {
            get
            {
                // For example, CurrentPage 3 and PageCount 10 give 3/10. There is no range check,
                // so values such as 0/0 are shown as they are.
                return currentPage + "/" + pageCount;
            }
        }
        public void AddPage()
        {
            // Each action method does nothing when no handler is attached.
            OnAddPage?.Invoke();
        }

        public void PreviousPage()
        {
            OnPreviousPage?.Invoke();
        }

        public void NextPage()
        {
            OnNextPage?.Invoke();
        }

        public void Page()
        {
            OnPage?.Invoke();
        }
    }
}
