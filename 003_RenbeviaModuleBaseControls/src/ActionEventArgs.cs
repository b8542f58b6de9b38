/*
 * Carries the text of an action and an optional context object along with a routed event, so a
 * handler can tell which action fired and with what data. The two-argument constructor leaves
 * ActionContext null, and the three-argument one calls it before setting the context.
 */
using System;
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class ActionEventArgs : RoutedEventArgs
    {
        String actionContentValue;

        public string ActionContent 
        {
            get => actionContentValue;
            set => actionContentValue = value;
        }

        object actionContextValue;

        public object ActionContext
        {
            get => actionContextValue;
            set => actionContextValue = value;
        }

        #region Konstruktoren

        public ActionEventArgs(RoutedEvent routedEvent, string actionContent) : base()
        {
            this.ActionContent = actionContent;
            this.RoutedEvent = routedEvent;
        }

        public ActionEventArgs(RoutedEvent routedEvent, string actionContent, object actionContext) : this(routedEvent, actionContent)
        {
            this.ActionContext = actionContext;
        }
        #endregion
    }
}
