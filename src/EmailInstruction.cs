/*
 * Holds the settings for one email send and converts them to and from XML. The settings cover
 * delivery through Outlook or an SMTP server, addresses, credentials, port, attachments, body and
 * body placeholders. Serialize adds one attribute per scalar setting to the base element, plus
 * optional Attachments and PlaceHolders child lists. Instantiate reverses this: it starts from the
 * object the base class builds and fills each field from the same attribute names. The two methods
 * must stay in step, since every name one writes has to be read by the other.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Net.Mail;

namespace DO.Workflows
{
    public class EmailInstruction : InstructionBase
    {

        #region Members
        private bool _UseOutlook;
        private string _SmtpServer;
        private string _FromAddress;
        private string _ToAddress;
        private string _CC;
        private string _Subject;
        private bool _RequireAuthentication;
        private string _UserName;
        private string _Password;
        private bool _EnableSSL;
        private int _SmtpPort;
        private List<string> _Attachments;
        private string _Body;
        private MailPriority _Priority;
        /// <summary>
        /// Maps a placeholder name to its replacement value. Serialize writes each pair as a
        /// PlaceHolder element, and Instantiate rebuilds the dictionary from those elements.
        /// </summary>
        private Dictionary<string, string> _BodyPlaceHolders;

        #endregion

        #region Properties
        public bool UseOutlook
        {
            get { return _UseOutlook; }
            set { _UseOutlook = value; }
        }

        public string SmtpServer
        {
            get { return _SmtpServer; }
            set { _SmtpServer = value; }
        }

        public string FromAddress
        {
            get { return _FromAddress; }
            set { _FromAddress = value; }
        }

        public string ToAddress
        {
            get { return _ToAddress; }
            set { _ToAddress = value; }
        }

        public string CC
        {
            get { return _CC; }
            set { _CC = value; }
        }

        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }

        public bool RequireAuthentication
        {
            get { return _RequireAuthentication; }
            set { _RequireAuthentication = value; }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public bool EnableSSL
        {
            get { return _EnableSSL; }
            set { _EnableSSL = value; }
        }

        public int SmtpPort
        {
            get { return _SmtpPort; }
            set { _SmtpPort = value; }
        }

        public List<string> Attachments
        {
            get { return _Attachments; }
            set { _Attachments = value; }
        }

        public string Body
        {
            get { return _Body; }
            set { _Body = value; }
        }

        public MailPriority Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        public Dictionary<string, string> BodyPlaceHolders
        {
            get { return _BodyPlaceHolders; }
            set { _BodyPlaceHolders = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Gives every string an empty value rather than null and both collections an empty
        /// instance, so Serialize and the attachment and placeholder loops have values to work on.
        /// Both IDs are Guid.Empty, and the SMTP port defaults to 25.
        /// </summary>
        public EmailInstruction()
            : base(Guid.Empty, Guid.Empty)
        {
            UseOutlook = false;
            SmtpServer = String.Empty;
            FromAddress = String.Empty;
            ToAddress = String.Empty;
            CC = String.Empty;
            Subject = String.Empty;
            RequireAuthentication = false;
            UserName = String.Empty;
            Password = String.Empty;
            EnableSSL = false;
            SmtpPort = 25;
            Attachments = new List<string>();
            Body = String.Empty;
            Priority = MailPriority.Normal;
            BodyPlaceHolders = new Dictionary<string, string>();
        }
        /// <summary>
        /// Stores the arguments as given, without checks. The attachments list and placeholder
        /// dictionary are kept by reference, so later changes the caller makes to them show up
        /// here.
        /// </summary>
        public EmailInstruction(Guid componentID, Guid ticketID, bool useOutlook, string smtpServer, string fromAddr, string toAddr, string cc, string subj, bool auth, string userName, string password, bool enableSSL, int smtpPortNum, List<string> attachments, string body, MailPriority priority, Dictionary<string, string> placeHolders)
            : base(componentID, ticketID)
        {
            UseOutlook = useOutlook;
            SmtpServer = smtpServer;
            FromAddress = fromAddr;
            ToAddress = toAddr;
            CC = cc;
            Subject = subj;
            RequireAuthentication = auth;
            UserName = userName;
            Password = password;
            EnableSSL = enableSSL;
            SmtpPort = smtpPortNum;
            Attachments = attachments;
            Body = body;
            Priority = priority;
            BodyPlaceHolders = placeHolders;
        }
        #endregion

        #region Serialize / Instantiate
        /// <summary>
        /// Builds on the element from the base class and adds the email settings as attributes on
        /// that same element. Booleans, port and priority are written with ToString, so true
        /// becomes "True" and MailPriority.High becomes "High". Instantiate reads these back with
        /// bool.Parse, int.Parse and Enum.Parse.
        /// </summary>
        public override XElement Serialize()
        {
            XElement xe = base.Serialize();

            xe.Add(new XAttribute("UseOutlook", UseOutlook.ToString()));
            // A null server is written as an empty attribute; the other string settings are
            // written as they stand.
            xe.Add(new XAttribute("SmtpServer", SmtpServer ?? String.Empty));
            xe.Add(new XAttribute("FromAddress", FromAddress));
            xe.Add(new XAttribute("ToAddress", ToAddress));
            xe.Add(new XAttribute("CC", CC));
            xe.Add(new XAttribute("Subject", Subject));
            xe.Add(new XAttribute("RequireAuthentication", RequireAuthentication.ToString()));
            xe.Add(new XAttribute("UserName", UserName));
            xe.Add(new XAttribute("Password", Password));
            xe.Add(new XAttribute("EnableSSL", EnableSSL.ToString()));
            xe.Add(new XAttribute("SmtpPort", SmtpPort.ToString()));
            xe.Add(new XAttribute("Body", Body));
            xe.Add(new XAttribute("Priority", Priority.ToString()));

            #region Attachments
            // The Attachments wrapper is added only when there is at least one path, so a null
            // list and an empty list both leave no element. Instantiate reads a missing wrapper as
            // no attachments.
            if (Attachments != null && Attachments.Count > 0)
            {
                XElement attachmentsElement = new XElement("Attachments");

                xe.Add(attachmentsElement);

                foreach (string str in Attachments)
                {
                    XElement attachmentElement = new XElement("Attachment", new XAttribute("FilePath", str));
                    attachmentsElement.Add(attachmentElement);
                }
            }
            #endregion

            #region BodyPlaceHolders
            // The same rule applies to placeholders: no PlaceHolders element is written unless at
            // least one pair exists. Element order follows the dictionary's key enumeration.
            if (BodyPlaceHolders != null && BodyPlaceHolders.Count > 0)
            {
                XElement placeHoldersElement = new XElement("PlaceHolders");
                xe.Add(placeHoldersElement);

                foreach(string key in BodyPlaceHolders.Keys)
                {
                    XElement placeHolderElement = new XElement("PlaceHolder", new XAttribute("Name", key), new XAttribute("Value", BodyPlaceHolders[key]));
                    placeHoldersElement.Add(placeHolderElement);
                }
            }
            #endregion

            return xe;
        }

        /// <summary>
        /// Relies on base.Instantiate returning an EmailInstruction; the cast throws otherwise.
        /// Only SmtpServer is optional. Every other attribute must be present, or reading its Value
        /// throws, and a malformed boolean, port or priority makes its parse throw.
        /// </summary>
        public override InstructionBase Instantiate(XElement xe)
        {
            EmailInstruction emailInstruction = (EmailInstruction)base.Instantiate(xe);
            emailInstruction.UseOutlook = bool.Parse(xe.Attribute("UseOutlook").Value);
            // A missing SmtpServer attribute gives an empty server rather than an error.
            emailInstruction.SmtpServer = xe.Attribute("SmtpServer") != null ? xe.Attribute("SmtpServer").Value : String.Empty;
            emailInstruction.FromAddress = xe.Attribute("FromAddress").Value;
            emailInstruction.ToAddress = xe.Attribute("ToAddress").Value;
            emailInstruction.CC = xe.Attribute("CC").Value;
            emailInstruction.Subject = xe.Attribute("Subject").Value;
            emailInstruction.RequireAuthentication = bool.Parse(xe.Attribute("RequireAuthentication").Value);
            emailInstruction.UserName = xe.Attribute("UserName").Value;
            emailInstruction.Password = xe.Attribute("Password").Value;
            emailInstruction.EnableSSL = bool.Parse(xe.Attribute("EnableSSL").Value);
            emailInstruction.SmtpPort = int.Parse(xe.Attribute("SmtpPort").Value);
            emailInstruction.Body = xe.Attribute("Body").Value;
            emailInstruction.Priority = (MailPriority)Enum.Parse(typeof(MailPriority), xe.Attribute("Priority").Value);

            #region Attachments
            // Paths are appended, in document order, to the list already on the instance the base
            // returned. With no Attachments element the loop does nothing.
            foreach (XElement xeAttachment in xe.Elements("Attachments").Elements("Attachment"))
            {
                emailInstruction.Attachments.Add(xeAttachment.Attribute("FilePath").Value);
            }
            #endregion

            #region BodyPlaceHolders
            // The dictionary is replaced rather than appended to. A Name repeated in the XML makes
            // Add throw.
            emailInstruction.BodyPlaceHolders = new Dictionary<string, string>();

            foreach (XElement xeBP in xe.Elements("PlaceHolders").Elements("PlaceHolder"))
            {
                emailInstruction.BodyPlaceHolders.Add(xeBP.Attribute("Name").Value, xeBP.Attribute("Value").Value);
            }
            #endregion

            return emailInstruction;
        }

        #endregion
    }
}
