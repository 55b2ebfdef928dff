/*
 * Offers a five-colour palette in which black starts as both SelectedItem and the flagged item.
 * When the view has set SelectedItem and calls ColorSelect, every flag is cleared, the chosen item
 * is flagged and OnColorSelectionChanged fires with its colour. SetColor brings the flags into
 * line with a colour chosen elsewhere. It raises no event and leaves SelectedItem untouched. Each
 * entry is a nested item view model holding a colour and a notifying selection flag.
 */
using System;
using System.Windows.Media;
using Caliburn.Micro;
using System.Linq;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class ColorSelectViewModel : ViewAware
    {
        /// <summary>
        /// Raised only from ColorSelect, so a colour applied through SetColor reaches no
        /// subscriber.
        /// </summary>
        public event Action<Color> OnColorSelectionChanged;
        private BindableCollection<ColorItemViewModel> items = new BindableCollection<ColorItemViewModel>();
        private ColorItemViewModel selectedItem;

        public ColorSelectViewModel()
        {
            // Black is created already flagged so that its flag agrees with SelectedItem, which is
            // set to Items[0] below.
            Items.Add(new ColorItemViewModel(Colors.Black, true));
            Items.Add(new ColorItemViewModel(Colors.White));
            Items.Add(new ColorItemViewModel(Colors.Yellow));
            Items.Add(new ColorItemViewModel(Colors.Blue));
            Items.Add(new ColorItemViewModel(Colors.Red));

            SelectedItem = Items[0];
        }

        public BindableCollection<ColorItemViewModel> Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        public ColorItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public void ColorSelect()
        {
            // ColorSelect depends on the binding having set SelectedItem before the call. With
            // null it returns before any flag changes or the event fires.
            if (SelectedItem == null) return;

            // Clearing every flag first leaves exactly one item flagged, even after SetColor has
            // moved the flag to another entry.
            foreach (var item in items)
            {
                item.IsSelected = false;
            }

            SelectedItem.IsSelected = true;

            OnColorSelectionChanged?.Invoke(selectedItem.Color);
        }

        /// <summary>
        /// 根据指定颜色值，设置颜色菜单选中指定颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            Execute.OnUIThread(() =>
            {
                // Color equality includes the alpha channel. A colour outside the palette, such as
                // Colors.Green, gives null and nothing changes.
                var item = Items.FirstOrDefault(p => p.Color == color);
                if (item != null)
                {
                    // Only the first flagged item is cleared. This local shadows the field, so the
                    // SelectedItem property keeps its old value.
                    var selectedItem = Items.FirstOrDefault(p => p.IsSelected);
                    if (selectedItem != null)
                    {
                        selectedItem.IsSelected = false;
                    }

                    item.IsSelected = true;
                }
            });
        }

        public class ColorItemViewModel : PropertyChangedBase
        {
            private bool isSelected;

            public ColorItemViewModel(Color color, bool isSelected = false)
            {
                Color = color;
                IsSelected = isSelected;
            }

            /// <summary>
            /// Color raises no change notification, so a later assignment is not pushed to bound
            /// views.
            /// </summary>
            public Color Color { get; set; }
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
