/*
 * Lets the user pick a group number from ten preset entries or one custom input entry, then saves
 * it. OnViewLoaded rebuilds the list and preselects whatever CustomerSettingManager already holds.
 * GroupSelect and TextGotFocus keep exactly one entry selected. Ok reads the selected entry,
 * stores its number and shows a tip window. It then raises OnGroupSetting and publishes a
 * GroupNumberEventModel on the shared event aggregator.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.DataTemplateSelectors;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications;
using System;
using System.Linq;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Login
{
    public class GroupSettingViewModel : ViewAware
    {
        private readonly IEventAggregator _event;
        private readonly IWindowManager _window;

        public event Action<int> OnGroupSetting;
        public GroupSettingViewModel(int mode)
        {
            // Only mode 1 shows a step label; in mode 0 Step stays null.
            Mode = mode;
            if (mode == 1)
            {
                Step = "2/2";
            }

            _event = IoC.Get<IEventAggregator>();
            _window = IoC.Get<IWindowManager>();
        }

        #region 成员属性
        public int Mode { get; private set; }

        private BindableCollection<GroupViewModel> items = new BindableCollection<GroupViewModel>();
        public BindableCollection<GroupViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        private GroupViewModel selectedItem;
        public GroupViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        private string step;

        public string Step
        {
            get { return step; }
            set
            {
                step = value;
                NotifyOfPropertyChange(() => Step);
            }
        }
        #endregion

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // The list is rebuilt on every load, so clearing it first keeps a second load from
            // duplicating the entries.
            Items.Clear();

            int? number = CustomerSettingManager.GetGroupNumber();
            //默认10个
            for (int i = 1; i <= 10; i++)
            {
                // Type 0 marks a fixed preset; these hold the numbers 1 to 10 in order.
                Items.Add(new GroupViewModel(0)
                {
                    Number = i
                });
            }

            //初始化一个自定义
            var inputGroupViewModel = new GroupViewModel(1);
            // A saved number selects its matching preset, or otherwise fills the custom entry. For
            // example, a saved 7 selects preset 7, while a saved 12 puts 12 into the custom entry
            // and selects it. With nothing saved, no entry starts selected.
            if (number != null)
            {
                var item = Items.FirstOrDefault(p => p.Number == number.Value);
                if (item != null)
                {
                    item.IsSelected = true;
                }
                else
                {
                    inputGroupViewModel.Number = number.Value;
                    inputGroupViewModel.IsSelected = true;
                }
            }

            // Typing in the custom entry routes through TextGotFocus, so editing the number also
            // selects that entry.
            inputGroupViewModel.OnTextChanged += InputGroupViewModel_OnTextChanged;
            // The custom entry is added last, and TextGotFocus relies on that position.
            Items.Add(inputGroupViewModel);
        }

        private void InputGroupViewModel_OnTextChanged()
        {
            TextGotFocus();
        }

        public void GroupSelect()
        {
            // All entries are cleared first, so at most the bound SelectedItem ends up selected.
            foreach (var item in items)
            {
                item.IsSelected = false;
            }

            if (SelectedItem != null)
            {
                SelectedItem.IsSelected = true;
            }
        }

        public void TextGotFocus()
        {
            foreach (var item in items)
            {
                item.IsSelected = false;
            }

            // The last item is the custom entry that OnViewLoaded appends.
            items.LastOrDefault().IsSelected = true;
        }

        public void Ok()
        {
            // The first selected entry is used; if none is selected, nothing is saved.
            var selectedItem = Items.FirstOrDefault(p => p.IsSelected == true);
            if (selectedItem == null) { return; }

            int number = 0;
            // A custom entry left without a number cancels the save. Presets always carry a number
            // from OnViewLoaded.
            if (selectedItem.Type == 1)
            {
                if (selectedItem.Number == null)
                {
                    return;
                }
            }

            number = selectedItem.Number.Value;
            CustomerSettingManager.SetGroupNumber(number);

            //提示保存成功
            _window.ShowWindow(new TipNotificationViewModel(true, "组号设置成功,请重启程序"));
            OnGroupSetting?.Invoke(number);

            _event.Publish(new GroupNumberEventModel(number));
        }

        #region 数据实体
        /// <summary>
        /// One row of the picker. Type is 0 for a preset and 1 for the custom entry, as
        /// OnViewLoaded creates them. Number and IsSelected raise change notifications so the view
        /// can track edits and selection.
        /// </summary>
        public class GroupViewModel : PropertyChangedBase, ITypeSelector
        {
            public event Action OnTextChanged;

            public GroupViewModel(int type)
            {
                Type = type;
            }

            public int Type
            {
                get; set;
            }

            private int? number;
            public int? Number
            {
                get { return number; }
                set
                {
                    number = value;
                    NotifyOfPropertyChange(() => Number);
                }
            }
            private bool isSelected;

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }

            /// <summary>
            /// Raised from the view when the custom entry's text changes. It forwards to the owner
            /// through OnTextChanged.
            /// </summary>
            public void TextChanged()
            {
                OnTextChanged?.Invoke();
            }
        }
        #endregion
    }
}
