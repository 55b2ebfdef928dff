// Stand-in for Caliburn.Micro, written for this project: the application bootstrapper (WPF).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Derive, call <see cref="Initialize"/> from the constructor, override <see cref="Configure"/>,
    /// <see cref="GetInstance"/> and <see cref="OnStartup"/> (typically calling DisplayRootViewFor).
    /// Initialize sets IoC.GetInstance to GetInstance, points Execute at the application's Dispatcher
    /// and hooks Application.Current's Startup and Exit.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private bool _initialized;

        private Application _application;

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            _application = Application.Current;

            Dispatcher dispatcher = _application != null ? _application.Dispatcher : Dispatcher.CurrentDispatcher;
            Execute.SetUIThreadMarshaller(
                action =>
                {
                    if (dispatcher.CheckAccess())
                    {
                        action();
                    }
                    else
                    {
                        dispatcher.Invoke(action);
                    }
                },
                action => dispatcher.InvokeAsync(action).Task);

            IoC.GetInstance = GetInstance;

            if (_application != null)
            {
                _application.Startup += OnStartup;
                _application.Exit += OnExit;
            }

            Configure();
        }

        /// <summary>
        /// Registers services; runs at the end of Initialize.
        /// </summary>
        protected virtual void Configure()
        {
        }

        /// <summary>
        /// Resolves a service for IoC. The default creates a concrete type with its parameterless constructor.
        /// </summary>
        protected virtual object GetInstance(Type service, string key)
        {
            if (service != null && !service.IsAbstract && !service.IsInterface)
            {
                return Activator.CreateInstance(service);
            }

            throw new InvalidOperationException("Could not locate any instance of " + service + ".");
        }

        /// <summary>
        /// Application.Startup.
        /// </summary>
        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        /// <summary>
        /// Application.Exit.
        /// </summary>
        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resolves the view model through IoC and shows it as the application's main window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            object rootModel = IoC.GetInstance(typeof(TViewModel), null);
            IoC.Get<IWindowManager>().ShowWindow(rootModel, null, settings);
        }
    }
}
