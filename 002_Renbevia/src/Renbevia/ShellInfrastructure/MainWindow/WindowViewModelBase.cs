using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Base of the view models that a window shows. The window asks <see cref="RequestExit"/> before it closes and
    /// closes once <see cref="HasExited"/> is true (<see cref="HubWindowManager"/>).
    /// </summary>
    public abstract class WindowViewModelBase : ViewModelBase
    {
        private bool hasExitedValue;
        private bool isExitingValue;
        private bool isModalWindowValue;

        protected WindowViewModelBase()
        {
        }

        protected WindowViewModelBase(object generatingViewModel)
            : base(generatingViewModel)
        {
        }

        public bool HasExited
        {
            get { return this.hasExitedValue; }
            set { this.SetProperty(ref this.hasExitedValue, value); }
        }

        /// <summary>True while the view model ends; it stays true after the end.</summary>
        public bool IsExiting
        {
            get { return this.isExitingValue; }
            set { this.SetProperty(ref this.isExitingValue, value); }
        }

        /// <summary>The window is shown as the only (modal) window of the program instead of the main window.</summary>
        public bool IsModalWindow
        {
            get { return this.isModalWindowValue; }
            set { this.SetProperty(ref this.isModalWindowValue, value); }
        }

        public virtual bool CanRequestExit(object parameter)
        {
            return !this.HasExited && !this.IsExiting;
        }

        /// <summary>
        /// Asks the view model to end; it sets <see cref="HasExited"/> when it did.
        /// </summary>
        public virtual void RequestExit()
        {
            this.HasExited = true;
        }
    }
}
