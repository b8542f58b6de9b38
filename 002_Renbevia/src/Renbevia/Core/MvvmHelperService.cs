using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Renbevia.Core
{
    /// <summary>
    /// Links view models to their views. A view whose RegisterDataContextAsViewModel property is
    /// true is a tagged view: its data context is registered as the view model it shows, so
    /// dialogs of a view model find their owner window.
    /// </summary>
    public static class MvvmHelperService
    {
        public static readonly DependencyProperty RegisterDataContextAsViewModelProperty =
            DependencyProperty.RegisterAttached("RegisterDataContextAsViewModel", typeof(bool), typeof(MvvmHelperService),
                new PropertyMetadata(false, OnRegisterDataContextAsViewModelChanged));

        private static readonly ConditionalWeakTable<object, FrameworkElement> ViewsOfViewModels = new ConditionalWeakTable<object, FrameworkElement>();

        public static bool GetRegisterDataContextAsViewModel(DependencyObject element)
        {
            return (bool)element.GetValue(RegisterDataContextAsViewModelProperty);
        }

        public static void SetRegisterDataContextAsViewModel(DependencyObject element, bool value)
        {
            element.SetValue(RegisterDataContextAsViewModelProperty, value);
        }

        /// <summary>
        /// The owner window of the view that shows the view model or one of its generating view
        /// models; else, when asked for, the active window of the application, or its main window.
        /// </summary>
        public static Window DetermineViewModelOwnerWindow(object viewModel, bool fallBackToActiveWindow = false)
        {
            var view = FindView(viewModel);
            var window = view == null ? null : view as Window ?? Window.GetWindow(view);
            if (window == null && fallBackToActiveWindow && Application.Current != null)
            {
                window = Application.Current.Windows.OfType<Window>().FirstOrDefault(candidate => candidate.IsActive) ?? Application.Current.MainWindow;
            }

            return window;
        }

        /// <summary>
        /// Registers the view model of <paramref name="viewModelWindow"/> for <paramref name="window"/>,
        /// which shows it from now on.
        /// </summary>
        public static void RegisterViewModelForOtherWindow(FrameworkElement window, FrameworkElement viewModelWindow)
        {
            if (window != null && viewModelWindow?.DataContext != null)
            {
                Register(viewModelWindow.DataContext, window);
            }
        }

        /// <summary>
        /// The nearest tagged view that holds the element (the element itself included).
        /// </summary>
        public static FrameworkElement GetTaggedParentView(DependencyObject element)
        {
            for (var current = element; current != null; current = GetParent(current))
            {
                if (current is FrameworkElement view && GetRegisterDataContextAsViewModel(view))
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>
        /// The outermost tagged view that holds the element.
        /// </summary>
        public static FrameworkElement GetTopMostTaggedView(DependencyObject element)
        {
            FrameworkElement topMost = null;
            for (var view = GetTaggedParentView(element); view != null; view = GetTaggedParentView(GetParent(view)))
            {
                topMost = view;
            }

            return topMost;
        }

        public static FrameworkElement DetermineTopMostTaggedViewByViewModel(object viewModel)
        {
            var view = FindView(viewModel);
            return view == null ? null : GetTopMostTaggedView(view);
        }

        /// <summary>
        /// The view that hosts the views around the element: its outermost tagged view.
        /// </summary>
        public static FrameworkElement GetParentMultiView(DependencyObject element)
        {
            return GetTopMostTaggedView(element);
        }

        private static void OnRegisterDataContextAsViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement view))
            {
                return;
            }

            view.DataContextChanged -= OnTaggedViewDataContextChanged;
            if ((bool)e.NewValue)
            {
                view.DataContextChanged += OnTaggedViewDataContextChanged;
                Register(view.DataContext, view);
            }
        }

        private static void OnTaggedViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Register(e.NewValue, (FrameworkElement)sender);
        }

        private static void Register(object viewModel, FrameworkElement view)
        {
            if (viewModel == null)
            {
                return;
            }

            lock (ViewsOfViewModels)
            {
                ViewsOfViewModels.Remove(viewModel);
                ViewsOfViewModels.Add(viewModel, view);
            }
        }

        private static FrameworkElement FindView(object viewModel)
        {
            for (var current = viewModel; current != null; current = (current as ViewModelBase)?.GeneratingViewModel)
            {
                if (ViewsOfViewModels.TryGetValue(current, out var view))
                {
                    return view;
                }
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                {
                    return parent;
                }
            }

            return LogicalTreeHelper.GetParent(element);
        }
    }
}
