/*
 * Templated content control that holds an AsyncTask object and wires the cancel button found in
 * its template. Clicking that button cancels the task only when IsCancelable is true and AsyncTask
 * is a NotifyTaskCompletion; any other object is left alone. OnProgressVisibility, Hidden by
 * default, and IsCancelable are exposed as bindable properties.
 */
using Renbevia.Core;
using Renbevia.ModuleBase.Resources;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = partAsyncProgressCancelButton, Type = typeof(Button))]
    public class AsyncProgress : ContentControl
    {
        #region Fields

        private const string partAsyncProgressCancelButton = "PART_AsyncProgressCancelButton";
        /// <summary>
        /// Typed as object, so any value binds, but only a NotifyTaskCompletion reacts to the
        /// cancel button.
        /// </summary>
        public static readonly DependencyProperty AsyncTaskProperty =
            DependencyProperty.Register(nameof(AsyncTask), typeof(Object),
            typeof(AsyncProgress));

        public static readonly DependencyProperty OnProgressVisibilityProperty =
            DependencyProperty.Register(nameof(OnProgressVisibility), typeof(OnAsyncProgressVisibility),
                typeof(AsyncProgress), new PropertyMetadata(OnAsyncProgressVisibility.Hidden));

        public static readonly DependencyProperty IsCancelableProperty =
            DependencyProperty.Register(nameof(IsCancelable), typeof(bool),
                typeof(AsyncProgress), new PropertyMetadata(true));

        #endregion Fields

        static AsyncProgress()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AsyncProgress), new FrameworkPropertyMetadata(typeof(AsyncProgress)));
        }

        #region Properties

        public OnAsyncProgressVisibility OnProgressVisibility
        {
            get { return (OnAsyncProgressVisibility)GetValue(OnProgressVisibilityProperty); }
            set { SetValue(OnProgressVisibilityProperty, value); }
        }

        public object AsyncTask
        {
            get { return GetValue(AsyncTaskProperty); }
            set { SetValue(AsyncTaskProperty, value); }
        }

        public bool IsCancelable
        {
            get { return (bool)GetValue(IsCancelableProperty); }
            set { SetValue(IsCancelableProperty, value); }
        }

        #endregion Properties


        #region Handlers

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Button here resolves to this namespace's Button class, so the template must contain
            // one named PART_AsyncProgressCancelButton. A missing part makes the Click
            // subscription throw, and a part of another type makes the cast throw.
            Button button = (Button)GetTemplateChild(partAsyncProgressCancelButton);
            button.Click += CancelButton_Click;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsCancelable)
                (AsyncTask as NotifyTaskCompletion)?.Cancel();
        }

        #endregion Handlers
    }
}
