/*
 * A GroupBox that can be collapsed and expanded. Each change raises a bubbling Collapsed or
 * Expanded routed event and saves the state through the IUserSettingsService obtained from
 * ClientServiceManager. The settings key is the Header text with spaces removed, stored against
 * the DataContext and, optionally, a StorageKey context name. Saved state is restored once: on
 * Loaded when StorageKey is set, or on the first non-null DataContext when it is not, and the
 * triggering handler then unsubscribes. Later changes to IsCollapsed write the new value back,
 * unless CanCollapse is false.
 */
namespace Renbevia.ModuleBase.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Renbevia.Core;

    public class GroupBox : System.Windows.Controls.GroupBox
    {
        /// <summary>
        /// Identifies the <see cref="CollapsedEvent"/> routed event.
        /// </summary>
        public static readonly RoutedEvent CollapsedEvent;

        /// <summary>
        /// Identifies the <see cref="Expanded"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ExpandedEvent;

        /// <summary>
        /// Passed to the settings service as the context name. Whether it is empty also decides
        /// which handler, OnLoaded or OnDataContextChanged, restores the saved state.
        /// </summary>
        public static readonly DependencyProperty StorageKeyProperty =
            DependencyProperty.Register(
                "StorageKey",
                typeof(string),
                typeof(GroupBox),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsHeaderVisibleProperty = DependencyProperty.Register(
            "IsHeaderVisible",
            typeof(bool),
            typeof(GroupBox),
            new PropertyMetadata(true));

        public static readonly DependencyProperty CanCollapseProperty = DependencyProperty.Register(
            "CanCollapse",
            typeof(bool),
            typeof(GroupBox),
            new PropertyMetadata(true));

        /// <summary>
        /// Defaults to expanded. Every change goes through IsCollapsedChangedHandler, which raises
        /// the events and saves the state.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register(
            "IsCollapsed",
            typeof(bool),
            typeof(GroupBox),
            new PropertyMetadata(false, IsCollapsedChangedHandler));

        static GroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(GroupBox),
                new FrameworkPropertyMetadata(typeof(GroupBox)));
            // Both events bubble, so an ancestor can handle them for any group box below it.
            CollapsedEvent = EventManager.RegisterRoutedEvent(
                "Collapsed",
                RoutingStrategy.Bubble,
                typeof(RoutedEventArgs),
                typeof(GroupBox));
            ExpandedEvent = EventManager.RegisterRoutedEvent(
                "Expanded",
                RoutingStrategy.Bubble,
                typeof(RoutedEventArgs),
                typeof(GroupBox));
        }

        public GroupBox()
        {
            this.Loaded += this.OnLoaded;
            this.DataContextChanged += OnDataContextChanged;
        }

        #region Events

        /// <summary>
        /// Occurs when collapse is triggered.
        /// </summary>
        public event RoutedEventHandler Collapsed
        {
            add => this.AddHandler(CollapsedEvent, value);
            remove => this.RemoveHandler(CollapsedEvent, value);
        }

        /// <summary>
        /// Called only from IsCollapsedChangedHandler. It raises the event on the group box itself,
        /// so routing starts there and bubbles up.
        /// </summary>
        static void OnCollapsed(DependencyObject d,  DependencyPropertyChangedEventArgs e)
        {
            var control = d as GroupBox;
            if (e.NewValue != e.OldValue)
            {
                var args = new RoutedEventArgs(CollapsedEvent);
                control?.RaiseEvent(args);
            }
        }

        /// <summary>
        /// Occurs when expansion is triggered.
        /// </summary>
        public event RoutedEventHandler Expanded
        {
            add => this.AddHandler(ExpandedEvent, value);
            remove => this.RemoveHandler(ExpandedEvent, value);
        }

        static void OnExpanded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GroupBox;
            if (e.NewValue != e.OldValue)
            {
                var args = new RoutedEventArgs(ExpandedEvent);
                control?.RaiseEvent(args);
            }
        }

        #endregion

        #region Dependency Properties

        public string StorageKey
        {
            get => (string)this.GetValue(StorageKeyProperty);
            set => this.SetValue(StorageKeyProperty, value);
        }

        public bool IsHeaderVisible
        {
            get => (bool)this.GetValue(IsHeaderVisibleProperty);
            set => this.SetValue(IsHeaderVisibleProperty, value);
        }

        public bool CanCollapse
        {
            get => (bool)this.GetValue(CanCollapseProperty);
            set => this.SetValue(CanCollapseProperty, value);
        }

        public bool IsCollapsed
        {
            get => (bool)this.GetValue(IsCollapsedProperty);
            set => this.SetValue(IsCollapsedProperty, value);
        }

        static void IsCollapsedChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (source is GroupBox group)
                {
                    // When CanCollapse is false, a change raises no event and is not saved, but
                    // the new IsCollapsed value still stands.
                    if (!group.CanCollapse)
                    {
                        return;
                    }

                    if ((bool)e.NewValue)
                    {
                        OnCollapsed(source, e);
                    }
                    else
                    {
                        OnExpanded(source, e);
                    }

                    // Remember settings for next application session
                    var key = group.Header?.ToString();
                    if (!string.IsNullOrEmpty(key))
                    {
                        // An example of the key: the header "Order Details" is stored under
                        // "OrderDetails". An empty or null header skips saving.
                        key = key.Replace(" ", "");
                        // Uses the same header-derived key and DataContext that
                        // RestoreSavedSettings reads with, so a value saved here is found again
                        // for the same header and data context.
                        ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings<bool?>(group.DataContext, key, (bool)e.NewValue, group.StorageKey);
                    }
                }
            }
        }
        #endregion

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Returns before any settings call, so the designer never reaches the settings
            // service; in that case the handler stays subscribed.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Restore settings from previous application session
            if (!string.IsNullOrEmpty(this.StorageKey))
            {
                this.RestoreSavedSettings(this.StorageKey);
            }

            // Unsubscribing makes the restore run once. Loaded is raised again whenever the
            // control re-enters the visual tree, and without this the current state would be
            // overwritten each time.
            this.Loaded -= this.OnLoaded;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Restore settings from previous application session
            if (this.DataContext != null)
            {
                // When StorageKey is set, restoring is left to OnLoaded. Without it, the first
                // non-null DataContext triggers a restore with a null context name.
                if (string.IsNullOrEmpty(this.StorageKey))
                {
                    this.RestoreSavedSettings(null);
                }

                // Unsubscribes on the first non-null DataContext whether or not a restore ran, so
                // later DataContext changes never reload the state.
                this.DataContextChanged -= this.OnDataContextChanged;
            }
        }

        void RestoreSavedSettings(string contextName)
        {
            var key = this.Header?.ToString();
            // A box that cannot collapse is forced open, whatever was saved.
            if (!this.CanCollapse)
            {
                this.IsCollapsed = false;
                return;
            }

            if (!string.IsNullOrEmpty(key))
            {
                key = key.Replace(" ", "");
                bool? result = ClientServiceManager.Current.GetService<IUserSettingsService>()
                        .GetUserSettings<bool?>(this.DataContext, key, contextName);

                // A missing setting (null) becomes false, meaning expanded. Setting IsCollapsed
                // runs IsCollapsedChangedHandler, which raises Collapsed or Expanded and writes
                // the value back to settings, but only when it differs from the current value.
                this.IsCollapsed = result.GetValueOrDefault();

            }
        }
    }
}
