/*
 * Handles drag and drop for a toolbox panel. It takes main-menu module entries and its own toolbox
 * items as drops, and starts outward drags of its own items. DragEnter stores the incoming item's
 * category display index in a dependency property and allows a Link effect. Drop then either adds
 * a new item built from a menu entry or moves an existing one, before or after the item under a
 * Canvas tagged as a drop area, or by the fallback call otherwise. An outward drag is armed by the
 * left-button press and started by mouse movement past the system drag threshold; an open context
 * menu stops the press from arming it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HybridShell
{
    /// <summary>
    /// Interaction logic for ToolBoxView.xaml
    /// </summary>
    public partial class ToolBoxView : UserControl
    {
        /// <summary>
        /// Defaults to -1, the same value DragEnter sets when the dragged data is of neither
        /// accepted type.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CategoryDisplayIndexOfItemBeingDraggedProperty =
            System.Windows.DependencyProperty.Register("CategoryDisplayIndexOfItemBeingDragged", typeof(int), typeof(ToolBoxView), new PropertyMetadata(-1));

        public int CategoryDisplayIndexOfItemBeingDragged
        {
            get
            {
                return (int)this.GetValue(CategoryDisplayIndexOfItemBeingDraggedProperty);
            }
            set
            {
                this.SetValue(CategoryDisplayIndexOfItemBeingDraggedProperty, value);
            }
        }

        /// <summary>
        /// Set to true around the blocking DoDragDrop call in Canvas_PreviewMouseMove, and checked
        /// there so no second drag starts while one is running.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsPerformingDragAndDropProperty =
            System.Windows.DependencyProperty.Register("IsPerformingDragAndDrop", typeof(bool), typeof(ToolBoxView));

        public bool IsPerformingDragAndDrop
        {
            get
            {
                return (bool)this.GetValue(IsPerformingDragAndDropProperty);
            }
            set
            {
                this.SetValue(IsPerformingDragAndDropProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty IsExpandedViewProperty =
            System.Windows.DependencyProperty.Register("IsExpandedView", typeof(bool), typeof(ToolBoxView));

        public bool IsExpandedView
        {
            get
            {
                return (bool)this.GetValue(IsExpandedViewProperty);
            }
            set
            {
                this.SetValue(IsExpandedViewProperty, value);
            }
        }

        /// <inheritdoc />
        public ToolBoxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Two cases are checked in order: a MainMenuModuleLaunchViewModel becomes a new toolbox
        /// item, and a ToolBoxItemViewModel already present in the list is moved. Data of any other
        /// type is ignored.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(typeof(MainMenuModuleLaunchViewModel)))
            {
                var droppedMenuItem = e.Data.GetData(typeof(MainMenuModuleLaunchViewModel)) as MainMenuModuleLaunchViewModel;
                if (droppedMenuItem != null)
                {
                    // preventing dragging of the same item twice
                    if (((ToolBoxViewModel)DataContext).Items.Any(item => item.UniqueStartupId == droppedMenuItem.UniqueStartupId))
                    {
                        // BeginInvoke lets this handler return before the blocking message is
                        // shown; the duplicate is not added either way.
                        var messageService = Renbevia.Core.ClientServiceManager.Current.GetService<Renbevia.Core.IMessageService>();
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            messageService.ShowBlockingMessage(DataContext, HybridShell.Resources.ExceptionTexts.CouldNotAddToToolboxSinceAlreadyAdded, Renbevia.Core.MessageIntention.Info);
                        }), System.Windows.Threading.DispatcherPriority.Normal);
                        return;
                    }

                    // item, on top of which we dragged are being dropped
                    if (e.OriginalSource is FrameworkElement && e.OriginalSource is Canvas && ((Canvas)e.OriginalSource).Tag != null)
                    {
                        // A drop counts as positional only on a Canvas tagged DropBeforeArea or
                        // DropAfterArea whose DataContext is a toolbox item; every other drop
                        // point falls through to the plain AddItem call below.
                        if (((Canvas)e.OriginalSource).Tag.Equals("DropBeforeArea") || ((Canvas)e.OriginalSource).Tag.Equals("DropAfterArea"))
                        {
                            if (((FrameworkElement)e.OriginalSource).DataContext is ToolBoxItemViewModel target)
                            {
                                if (((Canvas)e.OriginalSource).Tag.Equals("DropBeforeArea"))
                                    ((ToolBoxViewModel)DataContext).AddItemBefore(GetNewToolBoxItemFromModuleMenuItem(droppedMenuItem, ((ToolBoxViewModel)DataContext).ItemSorting), target);
                                else
                                    ((ToolBoxViewModel)DataContext).AddItemAfter(GetNewToolBoxItemFromModuleMenuItem(droppedMenuItem, ((ToolBoxViewModel)DataContext).ItemSorting), target);
                                // Returning here keeps the fallback AddItem from adding the same
                                // entry a second time.
                                return;
                            }
                        }
                    }

                    ((ToolBoxViewModel)DataContext).AddItem(GetNewToolBoxItemFromModuleMenuItem(droppedMenuItem, ((ToolBoxViewModel)DataContext).ItemSorting));
                }
            }
            else if (e.Data != null && e.Data.GetDataPresent(typeof(ToolBoxItemViewModel)))
            {
                var droppedToolBoxItem = e.Data.GetData(typeof(ToolBoxItemViewModel)) as ToolBoxItemViewModel;
                // The dragged item is only moved if an item with the same UniqueStartupId is
                // already in this toolbox; otherwise the drop does nothing.
                if (droppedToolBoxItem != null && ((ToolBoxViewModel)DataContext).Items.Any(item => item.UniqueStartupId == droppedToolBoxItem.UniqueStartupId))
                {
                    // item, on top of which we dragged are being dropped
                    if (e.OriginalSource is FrameworkElement && e.OriginalSource is Canvas && ((Canvas)e.OriginalSource).Tag != null)
                    {
                        if (((Canvas)e.OriginalSource).Tag.Equals("DropBeforeArea") || ((Canvas)e.OriginalSource).Tag.Equals("DropAfterArea"))
                        {
                            if (((FrameworkElement)e.OriginalSource).DataContext is ToolBoxItemViewModel target)
                            {
                                if (((Canvas)e.OriginalSource).Tag.Equals("DropBeforeArea"))
                                    ((ToolBoxViewModel)DataContext).MoveItemBefore(droppedToolBoxItem, target);
                                else
                                    ((ToolBoxViewModel)DataContext).MoveItemAfter(droppedToolBoxItem, target);
                                // Returning here skips the fallback MoveItemToEnd.
                                return;
                            }
                        }
                    }

                    ((ToolBoxViewModel)DataContext).MoveItemToEnd(droppedToolBoxItem);
                }
            }

        }

        /// <summary>
        /// Builds a toolbox item from a menu entry, passing 0 as the fourth argument and the
        /// toolbox's current sorting mode. A null, empty or whitespace-only StartupKeyGesture gives
        /// null; any other text is turned back into a gesture by
        /// KeyGestureToStringConverter.ConvertBack.
        /// </summary>
        private static ToolBoxItemViewModel GetNewToolBoxItemFromModuleMenuItem(MainMenuModuleLaunchViewModel menuItem, ToolBoxItemSorting itemSorting)
        {
            return new ToolBoxItemViewModel(
                menuItem.UniqueStartupId,
                menuItem.ModuleFullName,
                menuItem.IconKey,
                0,
                menuItem.CategoryIndex,
                itemSorting,
                string.IsNullOrWhiteSpace(menuItem.StartupKeyGesture) ? null : KeyGestureToStringConverter.ConvertBack(menuItem.StartupKeyGesture));
        }

        private void UserControl_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(typeof(MainMenuModuleLaunchViewModel)))
            {
                var categoryIndex = ((MainMenuModuleLaunchViewModel)e.Data.GetData(typeof(MainMenuModuleLaunchViewModel))).CategoryIndex;
                // In FreeOrder sorting every menu entry shows as category 0; otherwise the index
                // is capped at 5, so category 3 stays 3 and category 8 becomes 5. Values below 5,
                // negatives included, pass through unchanged.
                if (((ToolBoxViewModel)DataContext).ItemSorting == ToolBoxItemSorting.FreeOrder)
                    CategoryDisplayIndexOfItemBeingDragged = 0;
                else
                    CategoryDisplayIndexOfItemBeingDragged = categoryIndex < 5 ? categoryIndex : 5;
                e.Effects = System.Windows.DragDropEffects.Link;
            }
            else if (e.Data != null && e.Data.GetDataPresent(typeof(ToolBoxItemViewModel)))
            {
                // Toolbox items already carry their display index, so it is used as is.
                CategoryDisplayIndexOfItemBeingDragged = ((ToolBoxItemViewModel)e.Data.GetData(typeof(ToolBoxItemViewModel))).CategoryDisplayIndex;
                e.Effects = System.Windows.DragDropEffects.Link;
            }
            else
            {
                // Unsupported data clears the index back to -1 and reports that no drop effect is
                // allowed.
                CategoryDisplayIndexOfItemBeingDragged = -1;
                e.Effects = System.Windows.DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Written by the mouse-down handler and read by the mouse-move handler; a null element or
        /// a default start point means no drag is armed.
        /// </summary>
        Point dragStartPoint;
        FrameworkElement draggedElement;

        /// <summary>
        /// While the context menu is open the press is ignored, so it cannot arm a drag. The start
        /// point is taken with GetPosition(null), the same reference the move handler uses, so the
        /// two points compare directly.
        /// </summary>
        private void Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isContextMenuOpen)
                return;

            dragStartPoint = e.GetPosition(null);
            draggedElement = e.OriginalSource as FrameworkElement;
        }

        /// <summary>
        /// A drag starts only when the left button alone is held and the pointer has moved at least
        /// the system minimum drag distance on either axis. With thresholds of 4, a move of 3 right
        /// and 5 down qualifies through Y. Any other button state disarms by clearing
        /// draggedElement, and so does a hit element whose DataContext is not a toolbox item.
        /// </summary>
        private void Canvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (draggedElement != null && dragStartPoint != default)
            {
                var dragCurrentPoint = e.GetPosition(null);
                var distance = dragStartPoint - dragCurrentPoint;
                if (e.LeftButton == MouseButtonState.Pressed && e.MiddleButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
                {
                    if ((Math.Abs(distance.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(distance.Y) >= SystemParameters.MinimumVerticalDragDistance) &&
                        draggedElement != null && !IsPerformingDragAndDrop)
                    {
                        if (draggedElement.DataContext is ToolBoxItemViewModel toolBoxItemViewModel)
                        {
                            // The data object carries the view model for drops back into the
                            // toolbox, the module name as text, and link data. The link URL is the
                            // base64 of the ModuleStartupParameters JSON, which holds only
                            // UniqueStartupId and embeds type names for objects.
                            var dataObject = new DataObject(typeof(ToolBoxItemViewModel), toolBoxItemViewModel);
                            dataObject.SetText(toolBoxItemViewModel.ModuleFullName);

                            var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects };
                            var moduleStartupParameters = new Renbevia.ModuleCore.ModuleStartupParameters { UniqueStartupId = toolBoxItemViewModel.UniqueStartupId };

                            var base64EncodedJson = Renbevia.Core.StringExtensions.Base64Encode(Newtonsoft.Json.JsonConvert.SerializeObject(moduleStartupParameters, Newtonsoft.Json.Formatting.None, jsonSettings));
                            var url = "simbaclient://" + base64EncodedJson;

                            Renbevia.Core.DataObjectExtensions.SetLinkData(dataObject, toolBoxItemViewModel.ModuleFullName, url, "");


                            // DoDragDrop blocks until the drag ends, so the flag stays true for
                            // the whole drag; draggedElement is then cleared so the next move does
                            // not start another drag.
                            IsPerformingDragAndDrop = true;

                            DragDrop.DoDragDrop(draggedElement, dataObject, DragDropEffects.Link);

                            IsPerformingDragAndDrop = false;
                            draggedElement = null;
                        }
                        else
                            draggedElement = null;
                    }
                }
                else
                    draggedElement = null;
            }
        }


        /// <summary>
        /// Set by the context-menu opening and closing events; while true, a left-button press does
        /// not record a drag start.
        /// </summary>
        bool isContextMenuOpen;

        private void ToolBoxViewControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            isContextMenuOpen = true;
        }

        private void ToolBoxViewControl_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            isContextMenuOpen = false;
        }
    }
}
