/*
 * Whiteboard background picker over six fixed colors. BgSelect takes the SelectedItem, makes it
 * the only highlighted item and raises OnColorSelectionChanged with its color for the owner to
 * apply.
 */
using Caliburn.Micro;
using System;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class WhiteboardBgSelectViewModel : ViewAware
    {
        public event Action<Color> OnColorSelectionChanged;

        private BindableCollection<BgItemViewModel> items = new BindableCollection<BgItemViewModel>();

        private BgItemViewModel selectedItem;

        /// <summary>
        /// The first color is only highlighted here; SelectedItem stays null until something
        /// assigns it.
        /// </summary>
        public WhiteboardBgSelectViewModel()
        {
            Items.Add(new BgItemViewModel(Color.FromRgb(244, 244, 245), true));
            Items.Add(new BgItemViewModel(Color.FromRgb(210, 210, 214)));
            Items.Add(new BgItemViewModel(Color.FromRgb(188, 184, 126)));
            Items.Add(new BgItemViewModel(Color.FromRgb(1, 118, 108)));
            Items.Add(new BgItemViewModel(Color.FromRgb(0, 121, 182)));
            Items.Add(new BgItemViewModel(Color.FromRgb(49, 49, 49)));
        }

        public BindableCollection<BgItemViewModel> Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        public BgItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public void BgSelect()
        {
            // Handles a call made before any selection, which would otherwise reach a null item;
            // nothing is raised then.
            if (selectedItem == null)
            {
                return;
            }

            // Clearing every flag first leaves a single highlight even if several were set.
            foreach (var item in items)
            {
                item.IsSelected = false;
            }

            this.SelectedItem.IsSelected = true;
            // The event fires after the flags change, so a handler already sees the new highlight.
            this.OnColorSelectionChanged?.Invoke(selectedItem.BgColor);
        }

        /// <summary>
        /// Entry for one background: its color and whether it is highlighted, both raising change
        /// notification so the swatch updates.
        /// </summary>
        public class BgItemViewModel : PropertyChangedBase
        {
            private Color color;

            private bool isSelected;

            public BgItemViewModel(Color color, bool isSelected = false)
            {
                this.BgColor = color;
                this.IsSelected = isSelected;
            }

            public Color BgColor
            {
                get { return color; }
                set
                {
                    color = value;
                    NotifyOfPropertyChange(() => BgColor);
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
        }
    }
}
