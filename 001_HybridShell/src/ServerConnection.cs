using System;
using System.ComponentModel;
using System.Windows;
using Renbevia.Connection;

namespace HybridShell
{
    /// <summary>
    /// Defines a server connection as it is displayed in the UI.
    /// </summary>
    public class ServerConnection : INotifyPropertyChanged, IDataErrorInfo
    {
        private string connectionNameValue;

        private ServerInfo endpointValue;

        private bool? isAccessibleValue;

        /// <summary>
        /// Initializes a new instance of the ServerConnection class.
        /// </summary>
        public ServerConnection(string connectionName, ServerInfo endpoint, bool isEditable)
        {
            this.ConnectionName = connectionName;
            this.Endpoint = endpoint;
            this.IsEditable = isEditable;
        }

        /// <summary>
        /// Gets or sets the name to display in the connection overview.
        /// </summary>
        public string ConnectionName
        {
            get => this.connectionNameValue;
            set
            {
                this.connectionNameValue = value;
                this.NotifyPropertyChanged(nameof(ConnectionName));
            }
        }

        /// <summary>
        /// Gets or sets the endpoint associated with this connection.
        /// </summary>
        public ServerInfo Endpoint
        {
            get => this.endpointValue;
            set
            {
                this.endpointValue = value;
                this.NotifyPropertyChanged(nameof(Endpoint));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this server was accessible at the last tested time.
        /// </summary>
        public bool? IsAccessible
        {
            get => this.isAccessibleValue;
            set
            {
                this.isAccessibleValue = value;
                this.NotifyPropertyChanged(nameof(IsAccessible));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this connection is editable.
        /// </summary>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// Notification that the value of a property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Error => this[string.Empty];

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "":
                        {
                            return (this.GetConnectionNameErrorText() + " " + this.GetEndpointErrorText()).Trim();
                        }

                    case nameof(this.ConnectionName):
                        {
                            return this.GetConnectionNameErrorText();
                        }

                    case nameof(this.Endpoint):
                        {
                            return this.GetEndpointErrorText();
                        }

                    default:
                        {
                            return string.Empty;
                        }
                }
            }
        }

        private string GetEndpointErrorText()
        {
            if (this.Endpoint == null)
            {
                return string.Empty;
            }

            return this.Endpoint.Error;
        }

        private string GetConnectionNameErrorText()
        {
            if (string.IsNullOrWhiteSpace(this.ConnectionName) || this.ConnectionName.Trim().Length < 3)
            {
                return "Ungültiger Name für eine Verbindung. Der Verbindungsname muss mindestens drei Zeichen beinhalten.";
            }

            return string.Empty;
        }
    }
}
