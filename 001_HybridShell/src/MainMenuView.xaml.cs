/*
 * Wires up the main menu: category shortcut keys, link-type drag-and-drop of module entries, and
 * notices when the expand and collapse animations end. When IsShellLive becomes true, the tool box
 * and menu view models restore their saved state, so both DataContexts must already hold a
 * ToolBoxViewModel and a MainMenuViewModel. Pressing the left mouse button in MenuTree records a
 * start point and an element. The next qualifying mouse move uses them and then clears them, so
 * one press starts at most one drag. Where the menu expands on mouse-over, it opens when the mouse
 * enters the categories and closes, unless pinned, when the mouse leaves the menu.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace HybridShell
{
    public partial class MainMenuView
    {
        #region DependencyProperties

        public static readonly DependencyProperty IsShellLiveProperty = DependencyProperty.Register(
            nameof(IsShellLive),
            typeof(bool),
            typeof(MainMenuView),
            new PropertyMetadata(IsShellLiveChangedHandler));

        /// <summary>
        /// Restoration runs only when the new value is true; setting false changes nothing. A
        /// missing or differently typed DataContext on either view makes the casts or calls below
        /// throw.
        /// </summary>
        private static void IsShellLiveChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is not MainMenuView view)
            {
                return;
            }

            var toolBox = view.ToolBox;
            var toolBoxViewModel = (ToolBoxViewModel)toolBox.DataContext;

            var mainMenuViewModel = (MainMenuViewModel)view.DataContext;

            bool isShellLive = (bool)e.NewValue;
            if (isShellLive)
            {
                toolBoxViewModel.LoadAndRestoreCurrentToolBoxState();
                mainMenuViewModel.LoadAndRestoreCurrentMainMenuState();
            }
        }

        public bool IsShellLive
        {
            get => (bool)GetValue(IsShellLiveProperty);
            set => SetValue(IsShellLiveProperty, value);
        }

        /// <summary>
        /// Set true only while the blocking DoDragDrop call below is running.
        /// </summary>
        public static readonly DependencyProperty IsPerformingDragAndDropProperty = DependencyProperty.Register(
            nameof(IsPerformingDragAndDrop),
            typeof(bool),
            typeof(MainMenuView),
            null);

        public bool IsPerformingDragAndDrop
        {
            get => (bool)GetValue(IsPerformingDragAndDropProperty);
            set => SetValue(IsPerformingDragAndDropProperty, value);
        }

        /// <summary>
        /// Goes true and straight back to false at the end of each animation, so it works as a
        /// single-shot signal rather than a lasting state.
        /// </summary>
        public static readonly DependencyProperty AnimationFinishedProperty = DependencyProperty.Register(
            nameof(AnimationFinished),
            typeof(bool),
            typeof(MainMenuView),
            null);

        public bool AnimationFinished
        {
            get => (bool)GetValue(AnimationFinishedProperty);
            set => SetValue(AnimationFinishedProperty, value);
        }
        #endregion

        /// <summary>
        /// A value of default (0,0) counts as "no press recorded", so a press exactly at the
        /// control's origin cannot start a drag.
        /// </summary>
        private Point dragStartPoint;
        private FrameworkElement? draggedElement;

        public MainMenuView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var menuItemKeyGestureConverter = new KeyGestureConverter();
            // The menu items are read once, so only items present at load get a shortcut. Each
            // binding passes its own item as the command parameter for SelectCategoryCommand.
            var menu = (MainMenuViewModel)DataContext;

            // register all key bindings for selecting a main menu
            foreach (var menuItem in menu.MenuItems)
            {
                if (menuItem.OpenCategoryKeyGesture != null)
                {
                    var keyBinding =
                        new KeyBinding(menu.SelectCategoryCommand,
                                       menuItemKeyGestureConverter.ConvertFromInvariantString(
                                           menuItem.OpenCategoryKeyGesture) as KeyGesture) { CommandParameter = menuItem };
                    InputBindings.Add(keyBinding);
                }
            }

            menu.SubscribeToEventAggregator();
        }

        private void Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(this);
            draggedElement = e.OriginalSource as FrameworkElement;
        }

        private void Canvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (draggedElement == null)
            {
                return;
            }
            
            if (dragStartPoint == default(Point))
            {
                return;
            }

            var mousePositionNow = e.GetPosition(this);

            // For example, a start of (100,50) and a current point of (103,58) give a delta of
            // (-3,-8). With minimum drag distances of 4, the vertical move is enough to start a
            // drag.
            var dragDelta = dragStartPoint - mousePositionNow;
            // Any other button state clears draggedElement, which ends the gesture for this press.
            if (e is { LeftButton: MouseButtonState.Pressed, MiddleButton: MouseButtonState.Released, RightButton: MouseButtonState.Released })
            {
                // be sure to drag only by buttons
                // otherwise it might mess up with expanding
                // resizing and other stuff
                if (e.OriginalSource is not Button)
                {
                    // This return leaves draggedElement set, so a later move over a Button while
                    // the button is still held can still start the drag.
                    return;
                }

                if (Math.Abs(dragDelta.X) >= SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(dragDelta.Y) >= SystemParameters.MinimumVerticalDragDistance)
                {
                    var dragSource = draggedElement;
                    if (dragSource is null)
                    {
                        draggedElement = null;
                        return;
                    }

                    MainMenuModuleLaunchViewModel? mainMenuModuleLaunchViewModel;

                    // Search results wrap the launch view model in MenuSearchContainerItem.
                    // Unwrapping it here means tree entries and search results both drag the same
                    // payload.
                    if (dragSource.DataContext is MenuSearchContainerItem searchResult)
                    {
                        mainMenuModuleLaunchViewModel = searchResult.WrappedItem;
                    }
                    else
                    {
                        mainMenuModuleLaunchViewModel = dragSource.DataContext as MainMenuModuleLaunchViewModel;
                    }

                    if (mainMenuModuleLaunchViewModel != null)
                    {
                        // The view model is stored under its own type as a format for targets
                        // inside the application. The module's full name is stored as text for
                        // plain-text targets.
                        var dragData = new DataObject(typeof(MainMenuModuleLaunchViewModel),
                                                      mainMenuModuleLaunchViewModel);
                        dragData.SetText(mainMenuModuleLaunchViewModel.ModuleFullName);

                        // override text representation
                        dragData.SetData(DataFormats.StringFormat,
                                         mainMenuModuleLaunchViewModel.ModuleFullName);

                        // set link links kind data
                        var targetLink =
                            "simbaclient://" +
                            JsonConvert.SerializeObject(new ModuleStartupParameters
                            {
                                UniqueStartupId = mainMenuModuleLaunchViewModel.UniqueStartupId
                            },
                                          Formatting.None,
                                          new JsonSerializerSettings()
                                          {
                                              TypeNameHandling = TypeNameHandling.Objects
                                          })
                            .Base64Encode();

                        // The link target is the scheme prefix plus the JSON of a
                        // ModuleStartupParameters that carries only UniqueStartupId, with type
                        // names embedded through TypeNameHandling.Objects, passed through
                        // Base64Encode. The module name goes in as the link's title.
                        dragData.SetLinkData(mainMenuModuleLaunchViewModel.ModuleFullName,
                                             targetLink,
                                             "");

                        IsPerformingDragAndDrop = true;

                        // DoDragDrop does not return until the drop ends or is cancelled, so the
                        // flag covers the whole operation. Only the Link effect is offered.
                        DragDrop.DoDragDrop(dragSource, dragData, DragDropEffects.Link);

                        IsPerformingDragAndDrop = false;

                        draggedElement = null;

                        return;
                    }

                    // The element's DataContext is neither kind of launch entry, so the gesture is
                    // dropped without a drag.
                    draggedElement = null;
                    return;
                }
            }
            else
            {
                draggedElement = null;
            }
        }

        private void ToolBox_Loaded(object sender, RoutedEventArgs e)
        {
            // A default view model is created only when none is present, so a ToolBoxViewModel
            // that is inherited or assigned elsewhere is kept.
            if (ToolBox.DataContext is not ToolBoxViewModel)
            {
                ToolBox.DataContext = new ToolBoxViewModel();
            }
        }

        private void CollapseAnimation_Completed(object sender, EventArgs e)
        {
            // SetCurrentValue keeps any binding on the property, unlike SetValue. Observers see
            // true and then false within this one call.
            SetCurrentValue(AnimationFinishedProperty, true);  // send notification that the collapse animation is finished
            SetCurrentValue(AnimationFinishedProperty, false); // reset notification (simple singleshot notification)

            RaiseMenuCollapseFinished();
        }

        private void ExpandAnimation_Completed(object sender, EventArgs e)
        {
            SetCurrentValue(AnimationFinishedProperty, true);  // send notification that the expansion animation is finished
            SetCurrentValue(AnimationFinishedProperty, false); // reset notification (simple singleshot notification)

            RaiseMenuExpansionFinished();
        }

        #region MenuExpansionFinished

        public event EventHandler MenuExpansionFinished;

        private void RaiseMenuExpansionFinished()
        {
            // Raised after the AnimationFinished pulse, with empty EventArgs.
            MenuExpansionFinished?.Invoke(this, new EventArgs());
        }

        #endregion

        #region MenuCollapseFinished

        public event EventHandler MenuCollapseFinished;

        private void RaiseMenuCollapseFinished()
        {
            var handler = MenuCollapseFinished;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion

        private void MainCategories_MouseEnter(object sender, MouseEventArgs e)
        {
            var viewModel = (MainMenuViewModel)DataContext;
            if (viewModel.ExpandsOnMouseOver && viewModel.ExpandCommand.CanExecute(null))
            {
                viewModel.ExpandCommand.Execute(null);
            }
        }

        private void Menu_MouseLeave(object sender, MouseEventArgs e)
        {
            var viewModel = (MainMenuViewModel)DataContext;
            if (viewModel.ExpandsOnMouseOver && viewModel.CollapseCommand.CanExecute(null))
            {
                viewModel.CollapseCommand.Execute(null);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Focusing is deferred to Loaded priority so that it runs after the work already
            // queued by the category change. This way the tree holds the new category's children
            // when it takes focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MenuTree.Focus();
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }
    }
}
