/*
 * Stand-in for the database server's web side on 127.0.0.1:<web port> (HttpListener):
 *  - SOAP 1.1 (POST, text/xml) at /csp/renbevia/<Class>.cls, the form of ShellConstants.CacheSoapEndpointString
 *    "http://{0}:{1}/csp/renbevia/{2}.cls":
 *      SYS.START.RenbeviaStart     ChkWebServiceCall(JID) -> ContainerBase {ERC, ERX}
 *      SYS.HYBRIDSHELL.ManagerMenu GetMenu(SESSIONDATA, MENUID), PutMenu(SESSIONDATA, MENU),
 *                                  GetToolbox(SESSIONDATA, TOOLBOXID), PutToolbox(SESSIONDATA, TOOLBOX)
 *    The operation is the first element in the Body. The answer echoes the namespaces the client
 *    sent: "<Op>Response" in the operation element's namespace, "<Op>Result" in the namespace of the
 *    request's SESSIONDATA element, SESSIONDATA echoed as sent, and a stored state's elements as the
 *    Put sent them. Menu operations need a JID with a logged-in user; errors are SOAP faults (HTTP 500).
 *    A Put whose PersistentID is empty creates a record, stamps the new id into it and makes it the
 *    user's MENUID/TOOLBOXID; "-1" (archive) is never saved; another unknown id is a fault.
 *  - GET/HEAD of any other path: the file under <data>/files/ with that relative path, 404 when missing.
 */
namespace LegacyServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Xml;

    internal class WebServer
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private const string InstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        private const string SoapPathPrefix = "/csp/renbevia/";

        private readonly Store store;

        private readonly RoutineServer routines;

        private readonly HttpListener listener = new HttpListener();

        public WebServer(Store store, RoutineServer routines, int port)
        {
            this.store = store;
            this.routines = routines;
            this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = this.listener.GetContext();
                    ThreadPool.QueueUserWorkItem(x => this.Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                if (context.Request.HttpMethod == "POST" && path.StartsWith(SoapPathPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    this.ServeSoap(context, path.Substring(SoapPathPrefix.Length));
                }
                else if (context.Request.HttpMethod == "GET" || context.Request.HttpMethod == "HEAD")
                {
                    this.ServeFile(context, path.TrimStart('/'));
                }
                else
                {
                    context.Response.StatusCode = 405;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is HttpListenerException)
            {
            }
            finally
            {
                context.Response.Close();
            }
        }

        private void ServeFile(HttpListenerContext context, string relativePath)
        {
            string root = Path.GetFullPath(this.store.FilesDirectory) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }

            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = new FileInfo(file).Length;
            if (context.Request.HttpMethod == "GET")
            {
                using (var stream = File.OpenRead(file))
                {
                    stream.CopyTo(context.Response.OutputStream);
                }
            }
        }

        private void ServeSoap(HttpListenerContext context, string classFile)
        {
            string className = classFile.EndsWith(".cls", StringComparison.OrdinalIgnoreCase) ? classFile.Substring(0, classFile.Length - 4) : classFile;
            string answer;
            try
            {
                var document = new XmlDocument();
                document.Load(context.Request.InputStream);
                XmlElement body = Children(document.DocumentElement).FirstOrDefault(x => x.LocalName == "Body");
                XmlElement operation = body == null ? null : Children(body).FirstOrDefault();
                if (operation == null)
                {
                    throw new SoapFault("Die Anfrage enthält keine Operation.");
                }

                lock (this.store.Sync)
                {
                    answer = this.Dispatch(className, operation);
                }

                context.Response.StatusCode = 200;
            }
            catch (Exception ex) when (ex is SoapFault || ex is XmlException)
            {
                context.Response.StatusCode = 500;
                answer = Envelope(w =>
                {
                    w.WriteStartElement("s", "Fault", SoapNamespace);
                    w.WriteElementString("faultcode", "s:Server");
                    w.WriteElementString("faultstring", ex.Message);
                    w.WriteEndElement();
                });
            }

            byte[] bytes = new UTF8Encoding(false).GetBytes(answer);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private string Dispatch(string className, XmlElement operation)
        {
            string name = operation.LocalName;
            if (className == "SYS.START.RenbeviaStart" && name == "ChkWebServiceCall")
            {
                string jid = Child(operation, "JID")?.InnerText;
                bool known = this.routines.FindSession(jid) != null;
                return Envelope(w =>
                {
                    w.WriteStartElement(name + "Response", operation.NamespaceURI);
                    w.WriteStartElement(name + "Result", operation.NamespaceURI);
                    w.WriteElementString("ERC", operation.NamespaceURI, known ? "0" : "1");
                    w.WriteElementString("ERX", operation.NamespaceURI, known ? string.Empty : "Die Prozesskennung '" + jid + "' ist unbekannt.");
                    w.WriteEndElement();
                    w.WriteEndElement();
                });
            }

            if (className != "SYS.HYBRIDSHELL.ManagerMenu")
            {
                throw new SoapFault("Die Klasse '" + className + "' bietet keinen Webservice an.");
            }

            Dictionary<string, List<StoredElement>> records;
            string idElement;
            switch (name)
            {
                case "GetMenu":
                case "PutMenu":
                    records = this.store.MenuStates.Menus;
                    idElement = name == "GetMenu" ? "MENUID" : "MENU";
                    break;
                case "GetToolbox":
                case "PutToolbox":
                    records = this.store.MenuStates.Toolboxes;
                    idElement = name == "GetToolbox" ? "TOOLBOXID" : "TOOLBOX";
                    break;
                default:
                    throw new SoapFault("Die Operation '" + name + "' wird nicht unterstützt.");
            }

            XmlElement sessionData = Child(operation, "SESSIONDATA");
            string sessionJid = sessionData == null ? null : Child(sessionData, "JID")?.InnerText;
            Session session = this.routines.FindLoggedIn(sessionJid);
            if (session == null)
            {
                throw new SoapFault("Unter der Prozesskennung '" + sessionJid + "' ist kein Benutzer angemeldet.");
            }

            string bodyNamespace = sessionData.NamespaceURI;
            XmlElement argument = Child(operation, idElement);
            List<StoredElement> result;
            if (name.StartsWith("Get", StringComparison.Ordinal))
            {
                string id = argument?.InnerText ?? string.Empty;
                if (!records.TryGetValue(id, out result))
                {
                    throw new SoapFault("Der Zustand '" + id + "' ist nicht vorhanden.");
                }
            }
            else
            {
                if (argument == null)
                {
                    throw new SoapFault("Die Anfrage enthält kein Element " + idElement + ".");
                }

                this.Put(records, Children(argument).Select(ToStored).ToList(), idElement == "MENU", session.User, out string savedId);
                result = new List<StoredElement> { new StoredElement { Name = name + "Result", Ns = bodyNamespace, Text = Convert.ToBase64String(Encoding.UTF8.GetBytes(savedId)) } };
            }

            return Envelope(w =>
            {
                w.WriteStartElement(name + "Response", operation.NamespaceURI);
                if (name.StartsWith("Get", StringComparison.Ordinal))
                {
                    w.WriteStartElement(name + "Result", bodyNamespace);
                    result.ForEach(x => Write(w, x));
                    w.WriteEndElement();
                }
                else
                {
                    result.ForEach(x => Write(w, x));
                }

                sessionData.WriteTo(w);
                w.WriteEndElement();
            });
        }

        private void Put(Dictionary<string, List<StoredElement>> records, List<StoredElement> state, bool isMenu, User user, out string savedId)
        {
            StoredElement idNode = state.Find(x => x.Name == "PersistentID");
            savedId = idNode == null || idNode.Nil ? string.Empty : idNode.Text ?? string.Empty;
            if (savedId == "-1")
            {
                return;
            }

            if (savedId.Length == 0)
            {
                savedId = (this.store.MenuStates.NextId++).ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (idNode == null)
                {
                    // Insert in alphabetical position, the member order of a data contract without Order.
                    idNode = new StoredElement { Name = "PersistentID", Ns = state.FirstOrDefault()?.Ns ?? string.Empty };
                    int index = state.FindIndex(x => string.CompareOrdinal(x.Name, "PersistentID") > 0);
                    state.Insert(index < 0 ? state.Count : index, idNode);
                }

                idNode.Nil = false;
                idNode.Text = savedId;
                if (isMenu)
                {
                    user.MenuId = savedId;
                }
                else
                {
                    user.ToolboxId = savedId;
                }

                this.store.SaveUsers();
            }
            else if (!records.ContainsKey(savedId))
            {
                throw new SoapFault("Der Zustand '" + savedId + "' ist nicht vorhanden.");
            }

            records[savedId] = state;
            this.store.SaveMenuStates();
        }

        private static StoredElement ToStored(XmlElement element)
        {
            var children = Children(element).ToList();
            return new StoredElement
            {
                Name = element.LocalName,
                Ns = element.NamespaceURI,
                Nil = element.GetAttribute("nil", InstanceNamespace) == "true",
                Text = children.Count == 0 ? element.InnerText : null,
                Children = children.Count == 0 ? null : children.Select(ToStored).ToList(),
            };
        }

        private static void Write(XmlWriter writer, StoredElement element)
        {
            writer.WriteStartElement(element.Name, element.Ns ?? string.Empty);
            if (element.Nil)
            {
                writer.WriteAttributeString("i", "nil", InstanceNamespace, "true");
            }
            else if (element.Children != null)
            {
                element.Children.ForEach(x => Write(writer, x));
            }
            else
            {
                writer.WriteString(element.Text ?? string.Empty);
            }

            writer.WriteEndElement();
        }

        private static string Envelope(Action<XmlWriter> writeBody)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNamespace);
                writer.WriteStartElement("s", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            return text.ToString();
        }

        private static IEnumerable<XmlElement> Children(XmlElement element)
        {
            return element.ChildNodes.OfType<XmlElement>();
        }

        private static XmlElement Child(XmlElement element, string localName)
        {
            return Children(element).FirstOrDefault(x => x.LocalName == localName);
        }

        private class SoapFault : Exception
        {
            public SoapFault(string message)
                : base(message)
            {
            }
        }
    }
}
