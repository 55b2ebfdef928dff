// Stand-in for Caliburn.Micro, written for this project: finds and binds a view model's view by the
// naming convention X.ViewModels.A.BViewModel -> X.Views.A.BView (WPF; used by WindowManager and View.Model).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    internal static class ViewLocator
    {
        /// <summary>
        /// Creates the view for the model: the type named by the convention in the model type's
        /// assembly, walking up the base types when a subclass has no view of its own. A TextBlock
        /// saying what is missing when none is found.
        /// </summary>
        public static UIElement LocateForModel(object model)
        {
            if (model is UIElement element)
            {
                return element;
            }

            Type modelType = model.GetType();
            for (Type type = modelType; type != null && type != typeof(object); type = type.BaseType)
            {
                if (type.Assembly == typeof(ViewLocator).Assembly)
                {
                    break;
                }

                string viewTypeName = GetViewTypeName(type.FullName);
                if (viewTypeName == null)
                {
                    continue;
                }

                Type viewType = type.Assembly.GetType(viewTypeName) ?? modelType.Assembly.GetType(viewTypeName);
                if (viewType != null && !viewType.IsAbstract && typeof(UIElement).IsAssignableFrom(viewType))
                {
                    return (UIElement)Activator.CreateInstance(viewType);
                }
            }

            return new TextBlock { Text = "Cannot find view for " + modelType.FullName + "." };
        }

        private static string GetViewTypeName(string modelTypeName)
        {
            // Generic and nested view model types have no view of their own.
            if (string.IsNullOrEmpty(modelTypeName) || modelTypeName.Contains("`") || modelTypeName.Contains("+"))
            {
                return null;
            }

            if (!modelTypeName.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                return null;
            }

            string name = modelTypeName.Substring(0, modelTypeName.Length - "Model".Length);
            if (name.StartsWith("ViewModels.", StringComparison.Ordinal))
            {
                name = "Views." + name.Substring("ViewModels.".Length);
            }

            return name.Replace(".ViewModels.", ".Views.");
        }

        /// <summary>
        /// Sets the view's DataContext and, for a ViewAware model, attaches the view and calls
        /// OnViewLoaded when the view has loaded and OnViewReady after it has rendered.
        /// </summary>
        public static void Bind(object model, UIElement view)
        {
            var element = view as FrameworkElement;
            if (element != null && !ReferenceEquals(element, model))
            {
                element.DataContext = model;
            }

            var viewAware = model as ViewAware;
            if (viewAware == null)
            {
                return;
            }

            viewAware.AttachView(view);
            if (element == null)
            {
                return;
            }

            Action loaded = () =>
            {
                viewAware.RaiseViewLoaded(view);
                element.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => viewAware.RaiseViewReady(view)));
            };

            if (element.IsLoaded)
            {
                loaded();
                return;
            }

            RoutedEventHandler handler = null;
            handler = (sender, e) =>
            {
                element.Loaded -= handler;
                loaded();
            };
            element.Loaded += handler;
        }
    }
}
