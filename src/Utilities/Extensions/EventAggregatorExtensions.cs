using Caliburn.Micro;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.Utilities.Extensions
{
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// 在后台线程发布消息
        /// </summary>
        public static void Publish(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => Task.Factory.StartNew(action));
        }

        /// <summary>
        /// 在UI线程发布消息
        /// </summary>
        public static void PublishOnUI(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.PublishOnUIThread(message);
        }
    }
}
