/*
 * Starts a drag of the active client from this control. A left-button press records the start
 * point. A later mouse move, made while only the left button is held, starts a link drag once the
 * pointer passes the system drag threshold. The dragged data is built from the
 * GlobalMandatorViewModel in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Renbevia.Core;

namespace HybridShell;

public partial class GlobalMandatorView : UserControl
{
    private Point dragStartPoint;
    private bool isDragActive;

    public GlobalMandatorView() =>
        InitializeComponent();

    private void PreviewMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
    {
        this.dragStartPoint = e.GetPosition(this);
        this.isDragActive = true;
    }

    private void PreviewMouseMoveHandler(object sender, MouseEventArgs e)
    {
        // A start point of (0,0) counts as no press, so a press at exactly that point never starts
        // a drag.
        if (!this.isDragActive || this.dragStartPoint == new Point())
            return;
        Point position = e.GetPosition(this);
        Vector vector = this.dragStartPoint - position;
        // Any other button state ends the gesture, and a new press is needed before a drag can
        // start.
        if (e.LeftButton != MouseButtonState.Pressed || e.MiddleButton != MouseButtonState.Released || e.RightButton != MouseButtonState.Released)
        {
            this.isDragActive = false;
        }
        else
        {
            if (Math.Abs(vector.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(vector.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            GlobalMandatorViewModel dataContext = (GlobalMandatorViewModel) this.DataContext;
            if (string.IsNullOrEmpty(dataContext.GlobalMandatorDescription))
                return;
            // For number 12 and description "Demo" the encoded text is "12#Demo". The string
            // format carries it wrapped in a globalmandatorid tag, while the plain text format
            // carries only the description.
            string str = string.Format("{0}#{1}", (object) dataContext.GlobalMandatorNumber, (object) dataContext.GlobalMandatorDescription).Base64Encode();
            DataObject data = new DataObject(typeof (string), (object) ("<globalmandatorid=" + str + "/>"));
            data.SetText(dataContext.GlobalMandatorDescription);
            DragDrop.DoDragDrop(this, data, DragDropEffects.Link);
            this.isDragActive = false;
        }
    }
}
