// Stand-in for Caliburn.Micro, written for this project: shows view models in windows (WPF).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the view model's view in a non-modal window.
        /// </summary>
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);

        /// <summary>
        /// Shows the view model's view in a modal window and returns its DialogResult.
        /// </summary>
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Finds the view by convention (X.ViewModels.A.BViewModel -> X.Views.A.BView, walking up the
    /// base types), wraps a non-Window view in a Window sized to its content, sets the DataContext,
    /// applies the settings to the window's properties by name (e.g. "Owner"), calls the ViewAware
    /// hooks and lets a Screen close the window with TryClose. The context argument is not used.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, settings).Show();
        }

        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, settings).ShowDialog();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, IDictionary<string, object> settings)
        {
            if (rootModel == null)
            {
                throw new ArgumentNullException(nameof(rootModel));
            }

            UIElement view = ViewLocator.LocateForModel(rootModel);
            Window window = view as Window;
            if (window == null)
            {
                window = new Window
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    DataContext = rootModel,
                };
            }

            ViewLocator.Bind(rootModel, view);

            if (isDialog && (settings == null || !settings.ContainsKey("Owner")))
            {
                Window owner = InferOwner(window);
                if (owner != null)
                {
                    window.Owner = owner;
                    if (!ReferenceEquals(window, view))
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                }
            }

            ApplySettings(window, view, settings);

            if (rootModel is Screen screen)
            {
                Action<bool?> closer = dialogResult => CloseWindow(window, isDialog, dialogResult);
                screen.SetCloser(closer);
                window.Closed += (sender, e) => screen.ClearCloser(closer);
            }

            return window;
        }

        private static Window InferOwner(Window window)
        {
            Application application = Application.Current;
            if (application == null || !application.Dispatcher.CheckAccess())
            {
                return null;
            }

            return application.Windows.OfType<Window>()
                .FirstOrDefault(w => w.IsActive && w.IsVisible && !ReferenceEquals(w, window));
        }

        private static void ApplySettings(Window window, UIElement view, IDictionary<string, object> settings)
        {
            if (settings == null)
            {
                return;
            }

            foreach (var setting in settings)
            {
                object target = window;
                PropertyInfo property = FindProperty(window.GetType(), setting.Key);
                if (property == null && !ReferenceEquals(window, view))
                {
                    target = view;
                    property = FindProperty(view.GetType(), setting.Key);
                }

                if (property == null)
                {
                    throw new ArgumentException("No settable property '" + setting.Key + "' on the window.", nameof(settings));
                }

                property.SetValue(target, setting.Value, null);
            }
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return property != null && property.CanWrite ? property : null;
        }

        private static void CloseWindow(Window window, bool isDialog, bool? dialogResult)
        {
            Action close = () =>
            {
                if (isDialog && dialogResult.HasValue)
                {
                    try
                    {
                        // Setting DialogResult closes a dialog.
                        window.DialogResult = dialogResult;
                        return;
                    }
                    catch (InvalidOperationException)
                    {
                        // Not (or no longer) showing as a dialog: close it plainly.
                    }
                }

                window.Close();
            };

            if (window.Dispatcher.CheckAccess())
            {
                close();
            }
            else
            {
                window.Dispatcher.Invoke(close);
            }
        }
    }
}
