/*
 * Keeps the ordered list of whiteboard pages and which of them is selected. Other members read
 * selection from each page's IsSelected flag, not from the bound SelectedItem property. Adding,
 * selecting or closing a page renumbers pages and toggles their close buttons as needed, then
 * tells the owner through OnItemChanged and OnItemClosed, which carry page IDs. The owner uses
 * these events to swap canvas contents. When the view first loads with no pages, one page is
 * created, so the list is never empty after load.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Whiteboard
{
    public class WhiteboardListViewModel:ViewAware
    {
        private bool isListVisible = true;
        private BindableCollection<WhiteboardViewModel> items = new BindableCollection<WhiteboardViewModel>();
        /// <summary>
        /// Captured in OnViewReady and used to scroll the list box; ScollToView checks it for null
        /// before use.
        /// </summary>
        private Views.Whiteboard.WhiteboardListView _whiteboardListView;

        public event Action<string> OnItemChanged;

        public event Action<string> OnItemClosed;

        /// <summary>
        /// Creates the first page only when the list is empty, so reloading a view that already has
        /// pages adds none.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            if (items.Count <= 0)
            {
                CreateNewWhiteboard();
            }
        }

        /// <summary>
        /// Background copied into each page at creation; the owner keeps it in step with its own
        /// background.
        /// </summary>
        public System.Windows.Media.Color Bg { get; set; }
        public bool IsListVisible
        {
            get { return isListVisible; }
            set
            {
                isListVisible = value;
                NotifyOfPropertyChange(() => IsListVisible);
            }
        }
        public BindableCollection<WhiteboardViewModel> Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        /// <summary>
        /// Bound selection target; ItemSelectionChanged turns it into the IsSelected flags, while
        /// CreateNewWhiteboard and WhiteBoard_OnClosed change the flags without touching this
        /// property.
        /// </summary>
        private WhiteboardViewModel selectedItem;
        public WhiteboardViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        /// <summary>
        /// Position of the first page flagged IsSelected, or -1 when none is. For example, with
        /// three pages and the second flagged, it returns 1.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                var item = items.FirstOrDefault(p => p.IsSelected);
                if (item == null)
                {
                    return -1;
                }

                return Items.IndexOf(item);
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                if (Items.Count <= 0)
                {
                    return false;
                }

                return Items.FirstOrDefault(p => p.IsSelected) != null;
            }
        }

        public void Expand()
        {
            IsListVisible = !IsListVisible;
        }


        /// <summary>
        /// Makes SelectedItem the only flagged page, reports its ID, then scrolls it into view; a
        /// null SelectedItem is ignored.
        /// </summary>
        public void ItemSelectionChanged()
        {
            if (SelectedItem == null)
            {
                return;
            }

            foreach (var item in Items)
            {
                item.IsSelected = false;
            }

            SelectedItem.IsSelected = true;
            OnItemChanged?.Invoke(SelectedItem.ID);

            _whiteboardListView.lb.ScrollIntoView(SelectedItem);
        }

        public void Add()
        {
            CreateNewWhiteboard();
        }

        /// <summary>
        /// An index outside 0..Count-1 is ignored, so with three pages SetSelected(3) changes
        /// nothing.
        /// </summary>
        public void SetSelected(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                return;
            }

            SelectedItem = items[index];
            
            ItemSelectionChanged();
        }

        /// <summary>
        /// Each page gets a fresh GUID string as its ID, which the owner uses as a storage key. The
        /// new page becomes the only selected one.
        /// </summary>
        private void CreateNewWhiteboard()
        {
            WhiteboardViewModel whiteboard;

            var id = Guid.NewGuid();
            whiteboard = new WhiteboardViewModel(id.ToString());
            whiteboard.OnClosed += WhiteBoard_OnClosed;
            whiteboard.Bg = Bg;
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }
            whiteboard.IsSelected = true;
            // Numbered before it is added, so with two existing pages the new one gets 3.
            whiteboard.Number = this.Items.Count + 1;
            this.Items.Add(whiteboard);

            // Close buttons appear only once there are at least two pages.
            if (items.Count > 1)
            {
                foreach (var item in items)
                {
                    item.IsShowClose = true;
                }
            }

            OnItemChanged?.Invoke(whiteboard.ID);

            ScollToView(whiteboard);
        }

        /// <summary>
        /// The last remaining page cannot be closed. Its index is read before removal so a
        /// neighbour can be chosen afterwards.
        /// </summary>
        private void WhiteBoard_OnClosed(WhiteboardViewModel obj)
        {
            if (items.Count <= 1)
            {
                return;
            }

            var index = items.IndexOf(obj);

            Items.Remove(obj);
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Number = i + 1;
            }

            // A selected page that is closed passes selection on. If it was first, or only one
            // page remains, the new first page is selected; otherwise the page before it is. For
            // example, closing selected index 2 of four selects index 1.
            if (obj.IsSelected)
            {
                if (items.Count == 1 || index <= 0)
                {
                    var newSelectItem = Items.FirstOrDefault();
                    if (newSelectItem != null)
                    {
                        newSelectItem.IsSelected = true;
                        OnItemChanged?.Invoke(newSelectItem.ID);
                    }
                }
                else
                {
                    index = Math.Max(index - 1, 0);
                    var newSelectItem = Items[index];
                    newSelectItem.IsSelected = true;
                    OnItemChanged?.Invoke(newSelectItem.ID);
                }
            }

            // With one page left, its close button is hidden, which matches the guard above.
            if (items.Count <= 1)
            {
                foreach (var item in items)
                {
                    item.IsShowClose = false;
                }
            }

            // Raised after any OnItemChanged above, so the owner can save the closed page's state
            // first and discard it here.
            OnItemClosed?.Invoke(obj.ID);
        }

        /// <summary>
        /// One page: a fixed ID, its display number, thumbnail image, background and
        /// selection/close-button flags, each raising change notification.
        /// </summary>
        public class WhiteboardViewModel : PropertyChangedBase
        {
            private System.Windows.Media.Color bg;
            private int number;
            private ImageSource image;
            private bool isSelected;
            private bool isShowClose;

            public event Action<WhiteboardViewModel> OnClosed;

            public WhiteboardViewModel(string id)
            {
                this.ID = id;
            }

            public string ID { get; private set; }

            public System.Windows.Media.Color Bg
            {
                get { return bg; }
                set
                {
                    bg = value;
                    NotifyOfPropertyChange(() => Bg);
                }
            }

            public int Number
            {
                get { return number; }
                set
                {
                    number = value;
                    NotifyOfPropertyChange(() => Number);
                }
            }

            public ImageSource Image
            {
                get { return image; }
                set
                {
                    image = value;
                    NotifyOfPropertyChange(() => Image);
                }
            }

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }

            public bool IsShowClose
            {
                get { return isShowClose; }
                set
                {
                    isShowClose = value;
                    NotifyOfPropertyChange(() => IsShowClose);
                }
            }

            /// <summary>
            /// Does not remove the page itself; it raises OnClosed, and the list's handler decides
            /// whether removal happens.
            /// </summary>
            public void Close()
            {
                OnClosed?.Invoke(this);
            }
        }

        /// <summary>
        /// Does nothing until the view is ready; any exception from ScrollIntoView is caught and
        /// ignored.
        /// </summary>
        private void ScollToView(WhiteboardViewModel model)
        {
            try
            {
                if (_whiteboardListView == null || model == null)
                {
                    return;
                }

                _whiteboardListView.lb.ScrollIntoView(model);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);

            _whiteboardListView = view as Views.Whiteboard.WhiteboardListView;
        }
    }
}
