// Stand-in for Caliburn.Micro, written for this project: the Message.Attach attached property that
// calls a view model method from a control's event (WPF).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Caliburn.Micro
{
    /// <summary>
    /// XAML: cal:Message.Attach="[Event Click] = [Action Save]; [Event MouseDown] = [Action Pick($eventArgs, 'red', 3)]".
    /// A message without "[Event ...] =" (e.g. "Save" or "[Action Save]") uses the element's default
    /// event. The method is looked up by name and argument count on the element's DataContext, then
    /// on the DataContexts further up the element tree. A bool property Can&lt;Method&gt; on that
    /// target enables/disables the element and is checked before the call.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message),
                new PropertyMetadata(null, OnAttachChanged));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("Triggers", typeof(List<ActionTrigger>), typeof(Message),
                new PropertyMetadata(null));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            var old = (List<ActionTrigger>)d.GetValue(TriggersProperty);
            if (old != null)
            {
                foreach (var trigger in old)
                {
                    trigger.Detach();
                }

                d.ClearValue(TriggersProperty);
            }

            string text = e.NewValue as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            var triggers = new List<ActionTrigger>();
            foreach (string part in SplitTopLevel(text, ';'))
            {
                if (string.IsNullOrWhiteSpace(part))
                {
                    continue;
                }

                ActionTrigger trigger = ActionTrigger.Parse(d, part.Trim());
                trigger.Attach();
                triggers.Add(trigger);
            }

            d.SetValue(TriggersProperty, triggers);
        }

        /// <summary>
        /// Splits on the separator outside quotes and parentheses.
        /// </summary>
        internal static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            foreach (char c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '(' || c == '[')
                {
                    depth++;
                }
                else if (c == ')' || c == ']')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }

                current.Append(c);
            }

            parts.Add(current.ToString());
            return parts;
        }

        private static string GetDefaultEventName(DependencyObject element)
        {
            switch (element)
            {
                case ButtonBase _:
                case MenuItem _:
                case Hyperlink _:
                    return "Click";
                case Selector _:
                    return "SelectionChanged";
                case TextBoxBase _:
                    return "TextChanged";
                case PasswordBox _:
                    return "PasswordChanged";
                case RangeBase _:
                    return "ValueChanged";
                default:
                    return "MouseLeftButtonUp";
            }
        }

        /// <summary>
        /// One "[Event X] = [Action Y(args)]" on one element.
        /// </summary>
        private sealed class ActionTrigger
        {
            private static readonly Regex FullSyntax = new Regex(
                @"^\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+(?<action>.+)\]$",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);

            private static readonly Regex ActionOnly = new Regex(
                @"^\[\s*Action\s+(?<action>.+)\]$",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);

            private static readonly Regex MethodSyntax = new Regex(
                @"^(?<method>\w+)\s*(\((?<args>.*)\))?$",
                RegexOptions.Singleline);

            private readonly DependencyObject _element;
            private readonly string _eventName;
            private readonly string _methodName;
            private readonly string[] _arguments;
            private EventInfo _event;
            private Delegate _handler;
            private INotifyPropertyChanged _guardSource;
            private PropertyInfo _guard;

            private ActionTrigger(DependencyObject element, string eventName, string methodName, string[] arguments)
            {
                _element = element;
                _eventName = eventName;
                _methodName = methodName;
                _arguments = arguments;
            }

            public static ActionTrigger Parse(DependencyObject element, string text)
            {
                string eventName = null;
                string action = text;
                Match match = FullSyntax.Match(text);
                if (match.Success)
                {
                    eventName = match.Groups["event"].Value;
                    action = match.Groups["action"].Value;
                }
                else
                {
                    match = ActionOnly.Match(text);
                    if (match.Success)
                    {
                        action = match.Groups["action"].Value;
                    }
                }

                match = MethodSyntax.Match(action.Trim());
                if (!match.Success)
                {
                    throw new FormatException("Cannot parse Message.Attach text '" + text + "'.");
                }

                string[] arguments = new string[0];
                if (match.Groups["args"].Success && !string.IsNullOrWhiteSpace(match.Groups["args"].Value))
                {
                    arguments = SplitTopLevel(match.Groups["args"].Value, ',').Select(a => a.Trim()).ToArray();
                }

                return new ActionTrigger(element, eventName ?? GetDefaultEventName(element),
                    match.Groups["method"].Value, arguments);
            }

            public void Attach()
            {
                _event = _element.GetType().GetEvent(_eventName, BindingFlags.Public | BindingFlags.Instance);
                if (_event == null)
                {
                    throw new ArgumentException("Event '" + _eventName + "' not found on " + _element.GetType().FullName + ".");
                }

                MethodInfo onEvent = typeof(ActionTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
                _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, onEvent);
                _event.AddEventHandler(_element, _handler);

                if (_element is FrameworkElement fe)
                {
                    fe.Loaded += OnContextMayHaveChanged;
                    fe.Unloaded += OnUnloaded;
                    fe.DataContextChanged += OnContextMayHaveChanged;
                }
                else if (_element is FrameworkContentElement fce)
                {
                    fce.Loaded += OnContextMayHaveChanged;
                    fce.Unloaded += OnUnloaded;
                    fce.DataContextChanged += OnContextMayHaveChanged;
                }
            }

            public void Detach()
            {
                if (_event != null && _handler != null)
                {
                    _event.RemoveEventHandler(_element, _handler);
                }

                if (_element is FrameworkElement fe)
                {
                    fe.Loaded -= OnContextMayHaveChanged;
                    fe.Unloaded -= OnUnloaded;
                    fe.DataContextChanged -= OnContextMayHaveChanged;
                }
                else if (_element is FrameworkContentElement fce)
                {
                    fce.Loaded -= OnContextMayHaveChanged;
                    fce.Unloaded -= OnUnloaded;
                    fce.DataContextChanged -= OnContextMayHaveChanged;
                }

                ReleaseGuard();
            }

            private void OnContextMayHaveChanged(object sender, EventArgs e)
            {
                UpdateGuard();
            }

            private void OnContextMayHaveChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                UpdateGuard();
            }

            private void OnUnloaded(object sender, RoutedEventArgs e)
            {
                ReleaseGuard();
            }

            /// <summary>
            /// Follows the target's Can&lt;Method&gt; property, if it has one, into IsEnabled.
            /// </summary>
            private void UpdateGuard()
            {
                ReleaseGuard();
                MethodInfo method;
                object target = FindTarget(out method);
                if (target == null)
                {
                    return;
                }

                PropertyInfo guard = target.GetType().GetProperty("Can" + _methodName, BindingFlags.Public | BindingFlags.Instance);
                if (guard == null || guard.PropertyType != typeof(bool) || !guard.CanRead || guard.GetIndexParameters().Length != 0)
                {
                    return;
                }

                _guard = guard;
                _guardSource = target as INotifyPropertyChanged;
                if (_guardSource != null)
                {
                    _guardSource.PropertyChanged += OnGuardSourceChanged;
                }

                ApplyGuard(target);
            }

            private void ReleaseGuard()
            {
                if (_guardSource != null)
                {
                    _guardSource.PropertyChanged -= OnGuardSourceChanged;
                }

                _guardSource = null;
                _guard = null;
            }

            private void OnGuardSourceChanged(object sender, PropertyChangedEventArgs e)
            {
                if (_guard != null && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _guard.Name))
                {
                    if (_element.Dispatcher.CheckAccess())
                    {
                        ApplyGuard(sender);
                    }
                    else
                    {
                        _element.Dispatcher.BeginInvoke(new Action(() => ApplyGuard(sender)));
                    }
                }
            }

            private void ApplyGuard(object target)
            {
                PropertyInfo guard = _guard;
                if (guard == null)
                {
                    return;
                }

                bool enabled = (bool)guard.GetValue(target, null);
                if (_element is UIElement uiElement)
                {
                    uiElement.IsEnabled = enabled;
                }
                else if (_element is ContentElement contentElement)
                {
                    contentElement.IsEnabled = enabled;
                }
            }

            private void OnEvent(object sender, EventArgs e)
            {
                MethodInfo method;
                object target = FindTarget(out method);
                if (target == null)
                {
                    Trace.WriteLine("Message.Attach: no target found for method '" + _methodName + "' with "
                        + _arguments.Length + " argument(s).");
                    return;
                }

                PropertyInfo guard = target.GetType().GetProperty("Can" + _methodName, BindingFlags.Public | BindingFlags.Instance);
                if (guard != null && guard.PropertyType == typeof(bool) && guard.CanRead
                    && guard.GetIndexParameters().Length == 0 && !(bool)guard.GetValue(target, null))
                {
                    return;
                }

                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = Convert(EvaluateArgument(_arguments[i], sender, e), parameters[i].ParameterType);
                }

                object result;
                try
                {
                    result = method.Invoke(target, values);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }

                if (result is Task task)
                {
                    task.ContinueWith(t => Trace.WriteLine("Message.Attach: " + _methodName + " failed: " + t.Exception),
                        TaskContinuationOptions.OnlyOnFaulted);
                }
            }

            /// <summary>
            /// The first DataContext, from the element upwards, with a public method of that name
            /// and argument count.
            /// </summary>
            private object FindTarget(out MethodInfo method)
            {
                var seen = new HashSet<object>();
                for (DependencyObject current = _element; current != null; current = GetParent(current))
                {
                    object context = GetDataContext(current);
                    if (context == null || !seen.Add(context))
                    {
                        continue;
                    }

                    method = context.GetType()
                        .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                        .FirstOrDefault(m => m.Name == _methodName && m.GetParameters().Length == _arguments.Length);
                    if (method != null)
                    {
                        return context;
                    }
                }

                method = null;
                return null;
            }

            private object EvaluateArgument(string argument, object sender, EventArgs e)
            {
                switch (argument.ToLowerInvariant())
                {
                    case "$eventargs":
                        return e;
                    case "$datacontext":
                        return GetDataContext(_element);
                    case "$source":
                    case "$this":
                        return _element;
                    case "null":
                        return null;
                }

                if (argument.Length >= 2
                    && (argument[0] == '\'' || argument[0] == '"')
                    && argument[argument.Length - 1] == argument[0])
                {
                    return argument.Substring(1, argument.Length - 2);
                }

                return argument;
            }

            private static object Convert(object value, Type type)
            {
                if (value == null)
                {
                    return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                }

                if (type.IsInstanceOfType(value))
                {
                    return value;
                }

                Type target = Nullable.GetUnderlyingType(type) ?? type;
                if (value is string text)
                {
                    if (target.IsEnum)
                    {
                        return Enum.Parse(target, text, true);
                    }

                    TypeConverter converter = TypeDescriptor.GetConverter(target);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        return converter.ConvertFromInvariantString(text);
                    }
                }

                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }

            private static object GetDataContext(DependencyObject element)
            {
                switch (element)
                {
                    case FrameworkElement fe:
                        return fe.DataContext;
                    case FrameworkContentElement fce:
                        return fce.DataContext;
                    default:
                        return null;
                }
            }

            private static DependencyObject GetParent(DependencyObject element)
            {
                DependencyObject parent = null;
                if (element is FrameworkElement fe)
                {
                    parent = fe.Parent;
                }
                else if (element is FrameworkContentElement fce)
                {
                    parent = fce.Parent;
                }

                if (parent == null && (element is Visual || element is Visual3D))
                {
                    parent = VisualTreeHelper.GetParent(element);
                }

                return parent ?? LogicalTreeHelper.GetParent(element);
            }
        }
    }
}
