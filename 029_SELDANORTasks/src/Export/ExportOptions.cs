/*
 * Option classes edited through a property UI and written out as XML: a NetworkCredential
 * subclass, archive options and encryption settings. Each ContainerProperty attribute gives its
 * property a display name looked up in the Resources type. ArchiveOption and Encryption write a
 * subtree only when at least one member is set, and inside it only the members that are set. An
 * option left entirely unset therefore adds nothing to the XML.
 */
using Newtonsoft.Json;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Ftp;
using SELDANOR.Tasks.Resources;
using System;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    /// <summary>
    /// Network Credential with custom attributes for UI
    /// </summary>
    public class NetworkCredentialAttrs : NetworkCredential
    {
        /// <summary>
        /// The parameterless constructor leaves user name, password and domain at
        /// NetworkCredential's defaults, while the other constructors pass straight to the matching
        /// base constructor.
        /// </summary>
        public NetworkCredentialAttrs()
        { }

        public NetworkCredentialAttrs(string userName, string password)
            : base(userName, password)
        { }

        public NetworkCredentialAttrs(string userName, SecureString password)
            : base(userName, password)
        { }

        public NetworkCredentialAttrs(string userName, string password, string domain)
            : base(userName, password, domain)
        { }

        public NetworkCredentialAttrs(string userName, SecureString password, string domain)
            : base(userName, password, domain)
        { }

        /// <summary>
        /// These new properties hide the base ones only to carry the attribute, and their get and
        /// set forward to the base, so code holding a plain NetworkCredential reference sees the
        /// same values.
        /// </summary>
        [ContainerProperty(DisplayName = "UserName", ResourceType = typeof(Resources.Resources))]
        public new string UserName { get { return base.UserName; } set { base.UserName = value; } }

        [ContainerProperty(DisplayName = "Password", ResourceType = typeof(Resources.Resources))]
        public new string Password { get { return base.Password; } set { base.Password = value; } }

        [ContainerProperty(DisplayName = "Domain", ResourceType = typeof(Resources.Resources))]
        public new string Domain {get { return base.Domain; } set { base.Domain = value; } }
    }

    public class ArchiveOption
    {
        [ContainerProperty(DisplayName = "ShouldArchive", ResourceType = typeof(Resources.Resources))]
        public bool ShouldArchive { get; set; }

        [ContainerProperty(DisplayName = "UsePassword", ResourceType = typeof(Resources.Resources))]
        public bool UsePassword { get; set; }

        [ContainerProperty(DisplayName = "Password", ResourceType = typeof(Resources.Resources))]
        public string Password { get; set; }

        /// <summary>
        /// path to output archive file
        /// </summary>
        [ContainerProperty(DisplayName = "Archive_output_file", ResourceType = typeof(Resources.Resources))]
        public string ArchiveOutputFile { get; internal set; }

        /// <summary>
        /// Write Xml
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // The Archive element is written if any of the three options is set; with both flags
            // false and no non-whitespace output file, nothing at all is written.
            if (this.ShouldArchive || this.UsePassword || !string.IsNullOrWhiteSpace(ArchiveOutputFile))
            {
                writer.WriteStartElement("Archive");
                writer.WriteStartElement("ArchiveOption");

                // A flag is written only when true, as bool.ToString text, so the element always
                // reads True.
                if (this.ShouldArchive)
                {
                    writer.WriteStartElement("ShouldArchive");
                    writer.WriteString(this.ShouldArchive.ToString());
                    writer.WriteEndElement();
                }
                // The Password element is written with UsePassword even when the password is
                // empty, and never without UsePassword.
                if (this.UsePassword)
                {
                    writer.WriteStartElement("UsePassword");
                    writer.WriteString(this.UsePassword.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("Password");
                    writer.WriteString(this.Password);
                    writer.WriteEndElement();
                }
                // A whitespace-only output path counts as absent here, just as in the outer test.
                if (!string.IsNullOrWhiteSpace(ArchiveOutputFile))
                {
                    writer.WriteStartElement("OutputFile");
                    writer.WriteString(this.ArchiveOutputFile);
                    writer.WriteEndElement();
                }
                // Closes ArchiveOption and then Archive, so the writer is left at the same depth
                // where the method began.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }


    /// <summary>
    /// Encryption settings for an export; Type is not part of what WriteXml writes.
    /// </summary>
    public class Encryption
    {
        [ContainerProperty(DisplayName = "Type", ResourceType = typeof(Resources.Resources))]
        public EncryptionType Type { get; set; }

        [ContainerProperty(DisplayName = "PublicKey", ResourceType = typeof(Resources.Resources))]
        public string PublicKey { get; set; }

        [ContainerProperty(DisplayName = "PrivateKey", ResourceType = typeof(Resources.Resources))]
        public string PrivateKey { get; set; }

        [ContainerProperty(DisplayName = "PublicKeyPath", ResourceType = typeof(Resources.Resources))]
        public string PublicKeyPath { get; set; }

        [ContainerProperty(DisplayName = "PrivateKeyPath", ResourceType = typeof(Resources.Resources))]
        public string PrivateKeyPath { get; set; }

        [ContainerProperty(DisplayName = "PrivateKeyId", ResourceType = typeof(Resources.Resources))]
        public string PrivateKeyId { get; set; }

        [ContainerProperty(DisplayName = "PrivateKeyPassword", ResourceType = typeof(Resources.Resources))]
        public string PrivateKeyPassword { get; set; }

        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // The Encryption element appears only if at least one of the six string members has
            // non-whitespace text, so Type alone never causes output; for example, Type = PGP with
            // every key field empty writes nothing.
            if (!string.IsNullOrWhiteSpace(PublicKey) || !string.IsNullOrWhiteSpace(PrivateKey) || !string.IsNullOrWhiteSpace(PublicKeyPath) || !string.IsNullOrWhiteSpace(PrivateKeyPath) || !string.IsNullOrWhiteSpace(PrivateKeyId) || !string.IsNullOrWhiteSpace(PrivateKeyPassword))
            {
                writer.WriteStartElement("Encryption");

                // Each member gets its own child element under the same non-whitespace test, in a
                // fixed order: public key, private key, the two key paths, key id, then password.
                if (!string.IsNullOrWhiteSpace(PublicKey))
                {
                    writer.WriteStartElement("PublicKey");
                    writer.WriteString(this.PublicKey);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(PrivateKey))
                {
                    writer.WriteStartElement("PrivateKey");
                    writer.WriteString(this.PrivateKey);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(PublicKeyPath))
                {
                    writer.WriteStartElement("PublicKeyPath");
                    writer.WriteString(this.PublicKeyPath);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(PrivateKeyPath))
                {
                    writer.WriteStartElement("PrivateKeyPath");
                    writer.WriteString(this.PrivateKeyPath);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(PrivateKeyId))
                {
                    writer.WriteStartElement("PrivateKeyId");
                    writer.WriteString(this.PrivateKeyId);
                    writer.WriteEndElement();
                }
                if (!string.IsNullOrWhiteSpace(PrivateKeyPassword))
                {
                    writer.WriteStartElement("PrivateKeyPassword");
                    writer.WriteString(this.PrivateKeyPassword);
                    writer.WriteEndElement();
                }

                // Closes Encryption, balancing the start element written when any member was set.
                writer.WriteEndElement();
            }
        }
    }
}
