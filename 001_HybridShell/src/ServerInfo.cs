using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Renbevia.Connection;

namespace HybridShell
{
    /// <summary>
    /// Data only class for ServerInfo.
    /// </summary>
    public class ServerInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        private string hostErrorMessage = string.Empty;

        private string hostValue;

        private ushort portValue;

        private Protocol protocolValue;

        private Uri uriValue;

        /// <summary>
        /// Initializes a new instance of the ServerInfo class.
        /// </summary>
        public ServerInfo(string host, ushort port)
        {
            this.Protocol = default(Protocol);
            this.Host = host;
            this.Port = port;
        }

        /// <summary>
        /// Initializes a new instance of the ServerInfo class.
        /// </summary>
        public ServerInfo(Protocol protocol, string host, ushort port)
            : this(host, port)
        {
            this.Protocol = protocol;
        }

        /// <summary>
        /// Gets or sets the host of the server.
        /// </summary>
        public string Host
        {
            get => this.hostValue;
            set
            {
                try
                {
                    this.hostErrorMessage = string.Empty;
                    this.hostValue = value;
                    this.UpdateUri(this.Protocol, value, this.Port);
                }
                catch (UriFormatException)
                {
                    this.hostErrorMessage = "Ungültiger Servername oder IP-Adresse.";
                }

                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the port of the server as UInt16. E.g. 80, 443, 8080.
        /// </summary>
        public ushort Port
        {
            get => this.portValue;
            set
            {
                try
                {
                    this.UpdateUri(this.Protocol, this.Host, value);
                    this.portValue = value;
                }
                catch (UriFormatException)
                {
                }

                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the server protocol.
        /// </summary>
        public Protocol Protocol
        {
            get => this.protocolValue;
            set
            {
                try
                {
                    this.UpdateUri(value, this.Host, this.Port);
                    this.protocolValue = value;
                }
                catch (UriFormatException)
                {
                }

                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets an Uri object computed from the protocol, host and port.
        /// </summary>
        public Uri Uri
        {
            get => this.uriValue;
            private set
            {
                this.uriValue = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Updates the URI based on the supplied protocol, host and port.
        /// </summary>
        /// <param name="protocol">Server protocol</param>
        /// <param name="host">Server host</param>
        /// <param name="port">Server port</param>
        protected void UpdateUri(Protocol protocol, string host, ushort port)
        {
            try
            {
                if (host != null)
                {
                    this.Uri = new Uri(protocol.ToString().ToLowerInvariant() + "://" + host + ":" + port);
                }
            }
            catch (UriFormatException)
            {
                this.Uri = null;
                this.hostErrorMessage = "Ungültiger Servername oder IP-Adresse.";
            }
        }

        public string Error => this[string.Empty];

/// <summary>
/// Notification that the value of a property has been changed.
/// </summary>
#pragma warning disable SA1607 // Element should be documented with properly content
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "":
                        {
                            return this.hostErrorMessage;
                        }

                    case nameof(this.Host):
                        {
                            return this.hostErrorMessage;
                        }
                }

                return string.Empty;
            }
        }
    }
}
