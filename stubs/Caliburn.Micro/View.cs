// Stand-in for Caliburn.Micro, written for this project: the View.Model attached property that shows
// a child view model's view inside a ContentControl (WPF).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// XAML: &lt;ContentControl cal:View.Model="{Binding Child}"/&gt; locates the child's view by
    /// convention, sets its DataContext, shows it as Content and calls OnViewLoaded/OnViewReady.
    /// </summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View),
                new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ReferenceEquals(e.OldValue, e.NewValue) || DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            if (e.NewValue == null)
            {
                SetContent(d, null);
                return;
            }

            UIElement view = ViewLocator.LocateForModel(e.NewValue);
            ViewLocator.Bind(e.NewValue, view);
            SetContent(d, view);
        }

        private static void SetContent(DependencyObject host, object view)
        {
            switch (host)
            {
                case ContentControl contentControl:
                    contentControl.Content = view;
                    break;
                case ContentPresenter presenter:
                    presenter.Content = view;
                    break;
            }
        }
    }
}
