/*
 * Pen width picker with five fixed widths, where 6 starts selected. PenSelect applies the user's
 * SelectedItem and raises its width, while SetThickness only moves the highlight to match a width
 * chosen elsewhere.
 */
using Caliburn.Micro;
using System;
using System.Linq;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class PenSelectViewModel : ViewAware
    {
        private BindableCollection<PenItemViewModel> items = new BindableCollection<PenItemViewModel>();

        private PenItemViewModel selectedItem;

        public event Action<int> OnPenWidthSelectionChanged;

        public PenSelectViewModel()
        {
            Items.Add(new PenItemViewModel(12));
            Items.Add(new PenItemViewModel(10));
            Items.Add(new PenItemViewModel(8));
            Items.Add(new PenItemViewModel(6, true));
            Items.Add(new PenItemViewModel(4));
            // Items[3] is width 6, the item built with isSelected true, so SelectedItem and the
            // highlight agree at start.
            SelectedItem = Items[3];
        }

        public BindableCollection<PenItemViewModel> Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        public PenItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public void PenSelect()
        {
            // Every flag is cleared before the chosen one is set, so exactly one item is
            // highlighted.
            foreach (var item in items)
            {
                item.IsSelected = false;
            }

            this.SelectedItem.IsSelected = true;
            this.OnPenWidthSelectionChanged?.Invoke(this.SelectedItem.Width);
        }

        public void SetThickness(int thickness)
        {
            // Marshalled to the UI thread because the flags are bound to the view.
            Execute.OnUIThread(() =>
            {
                // Widths are unique, so there is at most one match, and an unlisted width such as
                // 7 leaves the highlight unchanged. For 10, the width-6 item is cleared and the
                // width-10 item is set. SelectedItem itself is not changed.
                var item = Items.FirstOrDefault(p => p.Width == thickness);
                if (item != null)
                {
                    var selected = Items.FirstOrDefault(p => p.IsSelected);
                    if (selected != null)
                    {
                        selected.IsSelected = false;
                    }
                    item.IsSelected = true;
                }
            });
        }

        public class PenItemViewModel : PropertyChangedBase
        {
            private bool isSelected;

            public PenItemViewModel(int width,bool isSelected = false)
            {
                this.Width = width;
                this.IsSelected = isSelected;
            }

            public int Width { get; set; }

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }
        }
    }
}
