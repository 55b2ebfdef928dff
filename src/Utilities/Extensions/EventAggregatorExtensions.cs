using Caliburn.Micro;

namespace K12SmartLessonForPad.ScreenDevice.Utilities.Extensions
{
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// 发布消息，订阅者在UI线程处理；在UI线程调用时立即处理完再返回
        /// </summary>
        public static void Publish(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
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
