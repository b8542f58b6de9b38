/*
 * Content control whose template provides two presenters, a host and a snapshot. It fetches both
 * on each template application and registers them with the INativeControlFreezerService of the
 * current ClientServiceManager when such a service is available, and otherwise does nothing more.
 */
using Renbevia.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = partHost, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = partSnapshot, Type = typeof(ContentPresenter))]
    [ContentProperty("Content")]
    public class NativeControlFreezer : ContentControl
    {
        private const string partHost = "PART_Host";
        private const string partSnapshot = "PART_Snapshot";

        private ContentPresenter host;
        private ContentPresenter snapshot;

        static NativeControlFreezer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NativeControlFreezer), new FrameworkPropertyMetadata(typeof(NativeControlFreezer)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-casts give null for missing or differently typed parts, and those nulls are
            // passed on to the service unchanged.
            host = GetTemplateChild(partHost) as ContentPresenter;
            snapshot = GetTemplateChild(partSnapshot) as ContentPresenter;

            if (ClientServiceManager.Current.HasService<INativeControlFreezerService>())
            {
                ClientServiceManager.Current.GetService<INativeControlFreezerService>().RegisterComponents(host, snapshot);
            }
        }


    }
}
