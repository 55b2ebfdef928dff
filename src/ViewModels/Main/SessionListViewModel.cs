/*
 * Shows the student roster beside a subject image and turns selections into
 * SessionSelectedEventModel messages. Items always keeps at least six slots. Logins fill free
 * slots or add new ones; logouts remove slots and top the list back up. It subscribes to the event
 * aggregator for thumbnail refreshes, UDP exhibition start and stop, and login status. Each
 * handler marshals its list changes onto the UI thread. Selection follows one rule everywhere:
 * either the subject is selected and no student is, or exactly one student is.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Converters;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Main
{
    public class SessionListViewModel : ViewAware,
        IHandle<PadScreenShotRefreshEventModel>,
        IHandle<UdpExhibitionEventModel>,
        IHandle<StudentLoginStatusEventModel>
    {

        private readonly IEventAggregator _event;
        public SessionListViewModel()
        {
            _event = IoC.Get<IEventAggregator>();
            // Subscribing here means handlers can run before the view loads, but they only touch
            // rows that already exist.
            _event.Subscribe(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // Six empty placeholder slots are created before any student is known.
            Items.Clear();
            for (int i = 0; i < 6; i++)
            {
                Items.Add(new StudentViewModel());
            }

            SubjectClick();

            // Sessions that already exist are replayed as login events, so students connected
            // before the view loaded still show up.
            K12SessionFactory.Sessions.ForEach(p =>
            {
                Handle(new StudentLoginStatusEventModel(true, p.Kid, p.Name));
            });
        }

        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                NotifyOfPropertyChange(() => TotalCount);
            }
        }

        private SubjectViewModel subject = new SubjectViewModel();
        public SubjectViewModel Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
                NotifyOfPropertyChange(() => Subject);
            }
        }

        private BindableCollection<StudentViewModel> items = new BindableCollection<StudentViewModel>();
        public BindableCollection<StudentViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        private StudentViewModel selectedItem;
        public StudentViewModel SelectedItem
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

        private bool hasSubject;
        public bool HasSubject
        {
            get
            {
                return hasSubject;
            }
            set
            {
                hasSubject = value;
                NotifyOfPropertyChange(() => HasSubject);
            }
        }

        private ImageSource subjectSource;
        public ImageSource SubjectSource
        {
            get
            {
                return subjectSource;
            }
            set
            {
                subjectSource = value;
                NotifyOfPropertyChange(() => SubjectSource);
            }
        }

        private bool isSubjectSelected;
        public bool IsSubjectSelected
        {
            get
            {
                return isSubjectSelected;
            }
            set
            {
                isSubjectSelected = value;
                NotifyOfPropertyChange(() => IsSubjectSelected);
            }
        }

        /// <summary>
        /// A one-second cooldown flag set by ItemSelectionChanged.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// 含有学生列表
        /// </summary>
        public bool HasStudent
        {
            get
            {
                return items.FirstOrDefault(p => p.IsAttend) != null;
            }
        }

        public void ItemSelectionChanged()
        {
            // A click during the cooldown is ignored. For example, two clicks 0.5 s apart publish
            // only once.
            if (IsLoading) { return; }

            // The cooldown starts before the null and Kid checks, so a click on an empty
            // placeholder also blocks clicks for a second.
            IsLoading = true;

            _ = Task.Run(async () =>
            {
                await Task.Delay(1000);
                IsLoading = false;
            });

            if (SelectedItem == null) { return; }

            var kid = SelectedItem.Kid;
            var name = SelectedItem.Name;
            // Placeholders have no Kid, so selecting one publishes nothing.
            if (string.IsNullOrWhiteSpace(kid)) { return; }

            _event.Publish(new SessionSelectedEventModel(kid, name));
        }

        public void SubjectClick()
        {
            // The selection flags change on the UI thread. The publish below runs on the calling
            // thread without waiting for that.
            Execute.OnUIThread(() =>
            {
                IsSubjectSelected = true;

                foreach (var item in items)
                {
                    item.IsSelected = false;
                }
            });


            _event.Publish(new SessionSelectedEventModel());
        }

        #region 处理事件
        public void Handle(PadScreenShotRefreshEventModel message)
        {
            // The row is found by Kid, and a refresh for an unknown Kid is dropped.
            lock (this)
            {
                Execute.OnUIThread(() =>
                {
                    var item = items.FirstOrDefault(p => p.Kid == message.Kid);
                    if (item == null) { return; }

                    item.Image = BitmapConverter.ByteArrayToBitmapImage(message.Image);

                    // A failed decode is logged with the received byte count, or "false" when no
                    // bytes arrived.
                    if (item.Image == null)
                    {
                        LoggerManager.LogInstance.Debug("缩虑图刷新异常:");
                        LoggerManager.LogInstance.Debug("Kid:" + message.Kid + ",Byte:" + (message.Image == null ? "false" : message.Image.Length.ToString()));
                    }
                });
            }
        }
        #endregion

        #region 处理UDP事件
        /// <summary>
        /// Acts only for a known Kid. Start selects that student and deselects the subject; stop
        /// returns selection to the subject.
        /// </summary>
        public void Handle(UdpExhibitionEventModel message)
        {
            Execute.OnUIThread(() =>
            {
                var studentVm = items.FirstOrDefault(p => p.Kid == message.Kid);

                if (studentVm != null)
                {

                    foreach (var item in items)
                    {
                        item.IsSelected = false;
                    }

                    //说明是开始推送
                    if (message.IsStart)
                    {
                        IsSubjectSelected = false;

                        studentVm.IsSelected = true;
                    }
                    else
                    {
                        //说明老师停止推送
                        IsSubjectSelected = true;
                    }
                }
            });
        }
        #endregion

        #region 处理登录事件
        public void Handle(StudentLoginStatusEventModel message)
        {
            // Runs asynchronously on the UI thread, and any exception is logged instead of being
            // thrown.
            Execute.OnUIThreadAsync(() =>
            {
                try
                {
                    if (message.IsLogin)
                    {
                        Console.WriteLine("有人参与");
                        //说明这个人已经存在
                        var item = items.FirstOrDefault(p => p.Kid == message.Kid);
                        if (item != null)
                        {
                            return;
                        }

                        // The first non-attending slot is reused. If every slot is taken, a new
                        // one is appended; for example, a seventh login when six slots are filled
                        // adds a seventh slot.
                        item = items.FirstOrDefault(p => p.IsAttend == false);
                        if (item == null)
                        {
                            item = new StudentViewModel();
                            Items.Add(item);
                        }
                        item.Kid = message.Kid;
                        item.Name = message.Name;
                        item.IsAttend = true;
                    }
                    else
                    {
                        // A logout is ignored while the session factory still holds a session for
                        // that Kid.
                        if (K12SessionFactory.ContainsSession(message.Kid))
                        {
                            return;
                        }

                        Console.WriteLine("有人离开");
                        var item = items.FirstOrDefault(p => p.Kid == message.Kid);
                        if (item != null)
                        {
                            Items.Remove(item);

                            // If the departing student was selected, the selection falls back to
                            // the subject.
                            if (item.IsSelected)
                            {
                                SubjectClick();
                            }
                        }
                        //如果当前数量不够的时候，需要补足
                        if (Items.Count < 6)
                        {
                            Items.Add(new StudentViewModel());
                        }
                    }
                    // The total is recounted from the slots, not adjusted by one.
                    TotalCount = items.Where(p => p.IsAttend == true).Count();
                    Console.WriteLine("结束处理");
                }
                catch (Exception e)
                {
                    LoggerManager.LogInstance.Error(e);
                }
            });
        }
        #endregion

        /// <summary>
        /// A blank name clears the subject. If no image can be loaded, HasSubject becomes false but
        /// the previous SubjectSource is kept.
        /// </summary>
        public void SetSubject(string fileName)
        {
            Execute.OnUIThread(() =>
            {
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    HasSubject = false;
                    SubjectSource = null;
                }
                else
                {
                    //本地路径
                    var bitmap = ImageHelper.GetBitmap(fileName);
                    HasSubject = bitmap != null;

                    //图片有时候会找不到
                    if (bitmap != null)
                    {
                        SubjectSource = bitmap;

                        // The publish is repeated while the subject is selected, so subscribers
                        // can pick up the new image.
                        if (IsSubjectSelected)
                        {
                            _event.Publish(new SessionSelectedEventModel());
                        }
                    }
                }
            });
        }

        #region 档案实体
        /// <summary>
        /// A notifying holder for an image.
        /// </summary>
        public class SubjectViewModel : PropertyChangedBase
        {
            private ImageSource image;
            public ImageSource Image
            {
                get
                {
                    return image;
                }
                set
                {
                    image = value;
                    NotifyOfPropertyChange(() => Image);
                }
            }
        }

        /// <summary>
        /// One roster slot. Kid is empty on placeholders and is set on login. Unlike the other
        /// properties, Kid raises no change notification.
        /// </summary>
        public class StudentViewModel : PropertyChangedBase
        {
            private string name;
            public string Name
            {
                get { return name; }
                set
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }

            public string Kid
            {
                get;
                set;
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

            private bool isAttend;
            public bool IsAttend
            {
                get { return isAttend; }
                set
                {
                    isAttend = value;
                    NotifyOfPropertyChange(() => IsAttend);
                }
            }

            private ImageSource image;
            public ImageSource Image
            {
                get
                {
                    return image;
                }
                set
                {
                    image = value;
                    NotifyOfPropertyChange(() => Image);
                }
            }
        }
        #endregion
    }
}
