// Stand-in for GaldaLor.Manage, the storage system maker's SDK, which can't be had here.
// It has only the members that RunsCommandsAgainstStorageSystems calls: it posts each request as XML
// to the storage system's XML servlet and turns the results of the reply into NaElements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace GaldaLor.Manage
{
    public class NaServer
    {
        public enum AUTH_STYLE
        {
            LOGIN_PASSWORD,
            CERTIFICATE
        }

        public enum TRANSPORT_TYPE
        {
            HTTP,
            HTTPS
        }

        private string host;

        private string version;

        private string user;

        private string password;

        public NaServer(string host, int majorVersion, int minorVersion)
        {
            this.host = host;
            version = majorVersion + "." + minorVersion;
        }

        public AUTH_STYLE Style { get; set; }

        public TRANSPORT_TYPE TransportType { get; set; }

        public void SetAdminUser(string user, string password)
        {
            this.user = user;
            this.password = password;
        }

        public NaElement InvokeElem(NaElement element)
        {
            string scheme = TransportType == TRANSPORT_TYPE.HTTPS ? "https" : "http";
            HttpWebRequest request = WebRequest.CreateHttp(scheme + "://" + host + "/servlets/netapp.servlets.admin.XMLrequest_filer");
            request.Method = "POST";
            request.ContentType = "text/xml";
            if (Style == AUTH_STYLE.LOGIN_PASSWORD)
            {
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            }
            XElement netapp = new XElement("netapp", new XAttribute("version", version), element.ToXElement());
            byte[] body = Encoding.UTF8.GetBytes(netapp.ToString(SaveOptions.DisableFormatting));
            XElement results;
            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                {
                    results = XElement.Load(responseStream).Element("results");
                }
            }
            catch (WebException exception)
            {
                HttpWebResponse response = exception.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new NaAuthException("Authorization failed for user " + user + ".", exception);
                }
                throw new NaException(exception.Message, exception);
            }
            if ((string)results.Attribute("status") != "passed")
            {
                throw new NaException((string)results.Attribute("reason"));
            }
            return NaElement.FromXElement(results);
        }
    }

    public class NaElement
    {
        private string name;

        private string content;

        private List<NaElement> children;

        public NaElement(string name)
        {
            this.name = name;
            children = new List<NaElement>();
        }

        public void AddNewChild(string name, string content)
        {
            NaElement child = new NaElement(name);
            child.content = content;
            children.Add(child);
        }

        public void AddChildElement(NaElement element)
        {
            children.Add(element);
        }

        public NaElement GetChildByName(string name)
        {
            return children.Find(child => child.name == name);
        }

        public string GetContent()
        {
            return content;
        }

        internal XElement ToXElement()
        {
            XElement xml = new XElement(name, content);
            foreach (NaElement child in children)
            {
                xml.Add(child.ToXElement());
            }
            return xml;
        }

        internal static NaElement FromXElement(XElement xml)
        {
            NaElement element = new NaElement(xml.Name.LocalName);
            if (!xml.HasElements)
            {
                element.content = xml.Value;
            }
            foreach (XElement child in xml.Elements())
            {
                element.children.Add(FromXElement(child));
            }
            return element;
        }
    }

    public class NaException : Exception
    {
        public NaException(string message)
            : base(message)
        {
        }

        public NaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class NaAuthException : NaException
    {
        public NaAuthException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
