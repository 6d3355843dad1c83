/*
 * Describes one FTP or SFTP endpoint: the base class's host and login fields plus the host type,
 * folder path, upload flag, key file path and TLS options. The Container and ContainerProperty
 * attributes label each property with a key looked up in Resources.Resources. Through
 * IXmlSerializable the object can only be written as XML. Reading it back through this interface
 * throws.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SELDANOR.CSharp.Attributes;
using SELDANOR.FTP;
using SELDANOR.Tasks.Resources;
using WinSCP;

namespace SELDANOR.Tasks.Ftp
{
    [Container]
    public class FtpConnection : FtpConnectionInfo, IXmlSerializable
    {
        [ContainerProperty(DisplayName = "FTPHostType", ResourceType = typeof(Resources.Resources))]
        public FtpType HostType { get; set; }
        [ContainerProperty(DisplayName = "Folder_relative_path", Description = "Folder_relative_path_desc", ResourceType = typeof(Resources.Resources))]
        public string RelativePath { get; set; }
        [ContainerProperty(DisplayName = "Download_only_is_name_matches_pattern", ResourceType = typeof(Resources.Resources))]
        public bool DownloadOnlyIfNameMatchesPattern { get; set; }
        [ContainerProperty(DisplayName = "Upload", ResourceType = typeof(Resources.Resources))]
        public bool Upload { get; set; }
        [ContainerProperty(DisplayName = "PrivateKeyPath", ResourceType = typeof(Resources.Resources))]
        public string PrivateKeyPath { get; set; }
        [ContainerProperty(DisplayName = "FtpSecure", ResourceType = typeof(Resources.Resources))]
        public FtpSecure FtpSecure { get; set; }
        [ContainerProperty(DisplayName = "AcceptAnyTlsCertificate", ResourceType = typeof(Resources.Resources))]
        public bool AcceptAnyTlsCertificate { get; set; }

        /// <summary>
        /// The parameterless constructor is the one XmlSerializer and similar tools use. It starts
        /// with explicit TLS and with certificate checks not skipped, so an object built without
        /// arguments still has a TLS mode.
        /// </summary>
        public FtpConnection()
        {
            FtpSecure = FtpSecure.Explicit;
            AcceptAnyTlsCertificate = false;
        }

        /// <summary>
        /// Host, username and password go to the base class. The two TLS settings are not
        /// parameters and get the same defaults as the parameterless constructor.
        /// </summary>
        public FtpConnection(FtpType hostType, string relativePath, bool upload, string host, string username, string password, string privateKeyPath = null, bool downloadOnlyIfNameMatchesPattern = false) : base(host, username, password)
        {
            HostType = hostType;
            RelativePath = relativePath;
            Upload = upload;
            PrivateKeyPath = privateKeyPath;
            DownloadOnlyIfNameMatchesPattern = downloadOnlyIfNameMatchesPattern;
            FtpSecure = FtpSecure.Explicit;
            AcceptAnyTlsCertificate = false;
        }

        /// <summary>
        /// GetSchema and ReadXml both throw NotSupportedException, so a serializer can write this
        /// type but cannot deserialize it.
        /// </summary>
        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes child elements only, in a fixed order; the enclosing element is written by the
        /// serializer. FtpSecure and DownloadOnlyIfNameMatchesPattern are not among the elements
        /// written.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("HostType");
            // Enum ToString writes the member name, not its number.
            writer.WriteString(HostType.ToString());
            writer.WriteEndElement();

            // Written only when true, as "True", so a missing Upload element stands for false.
            if (Upload)
            {
                writer.WriteStartElement("Upload");
                writer.WriteString(Upload.ToString());
                writer.WriteEndElement();
            }

            writer.WriteStartElement("Host");
            writer.WriteString(Host);
            writer.WriteEndElement();

            writer.WriteStartElement("Username");
            writer.WriteString(Username);
            writer.WriteEndElement();

            // A null, empty or whitespace password produces no element at all.
            if (!string.IsNullOrWhiteSpace(Password))
            {
                writer.WriteStartElement("Password");
                writer.WriteString(Password);
                writer.WriteEndElement();
            }

            if (!string.IsNullOrWhiteSpace(PrivateKeyPath))
            {
                writer.WriteStartElement("PrivateKeyPath");
                writer.WriteString(PrivateKeyPath);
                writer.WriteEndElement();
            }

            // Host, Username and RelativePath are written every time, even when empty.
            writer.WriteStartElement("RelativePath");
            writer.WriteString(RelativePath);
            writer.WriteEndElement();

            if (AcceptAnyTlsCertificate)
            {
                writer.WriteStartElement("AcceptAnyTlsCertificate");
                writer.WriteString(AcceptAnyTlsCertificate.ToString());
                writer.WriteEndElement();
            }

            // ValidateCertificate comes from the base class and is written only when it equals
            // true.
            if (ValidateCertificate == true)
            {
                writer.WriteStartElement("ValidateCertificate");
                writer.WriteString(ValidateCertificate.ToString());
                writer.WriteEndElement();
            }
        }
    }
}
