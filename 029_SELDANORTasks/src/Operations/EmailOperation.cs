/*
 * Sends an email that summarises the results of earlier operations in the same task, and can also
 * send one personalised email per data row that an earlier operation returned. ReadConfiguration
 * builds the Email container, the recipient fields and the SendAll flag from this operation's XML;
 * Execute depends on that container. Execute walks each configured source and finds the task
 * operation with that name. From the operation's result it builds a plain-text body, a list of
 * attachment paths and extra recipients. After the loop, it either sends that text or renders a
 * Handlebars template with the asserted operations, and it swaps in the error address when a
 * failure was seen. Each send goes to OperationsRepository.EmailsToSentOperation when the
 * EmailSenderConnectionString app setting is non-empty, and otherwise through EmailSender.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Mailer;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.Smtp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Dynamic;
using Newtonsoft.Json;
using HandlebarsDotNet;
using SELDANOR.Tasks.Model.Entities;
using SELDANOR.Tasks.DAL;
using SELDANOR.Common;
using System.Configuration;
using SELDANOR.Tasks.Properties;
using SELDANOR.Common.Extensions;
using File = System.IO.File;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Operation to send emails.
    /// </summary>
    [OperationInfo(DisplayName = "Email", IsShown = true)]
    public class EmailOperation : Operation
    {
        /// <summary>
        /// Built by ReadConfiguration and changed in place by Execute (Smtp.To, CC, UseBCC) and by
        /// template rendering (TemplatePath), so a second Execute on the same instance starts from
        /// the values the previous run left behind.
        /// </summary>
        [Container]
        public Email Email;

        /// <summary>
        /// Email address for success.
        /// </summary>
        private string ToSucess;

        /// <summary>
        /// Email address for error.
        /// </summary>
        private string ToError;

        /// <summary>
        /// Determines whether the To address was taken from ToSuccess (swapped for ToError on failure).
        /// </summary>
        private bool ToFromSuccess;

        /// <summary>
        /// Determines whether to send all the emails.
        /// </summary>
        private bool SendAll = true;

        public EmailOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        #region Public Methods

        /// <summary>
        /// Execution of the operation
        /// </summary>
        /// <param name="fileStreams">List of file streams</param>
        /// <returns>Result of the operation</returns>
        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            // Result is created only when missing, so a result already set on this operation is
            // reused and its report content is replaced at the end.
            if (this.Result == null)
            {
                this.Result = new EmailOperationResult();
            }

            try
            {
                // Without an Email container or a task operation list there is nothing to read, so
                // Execute returns null rather than a result; callers also get null from the assert
                // path further down.
                if (this.Email == null || this.Task.Operations == null)
                {
                    return null;
                }

                // When sending is switched off, no source is read and the returned result carries
                // an exception whose message equals the logged notice, so callers can see that the
                // operation did nothing.
                if (!this.Email.Smtp.IsEnabled)
                {
                    this.SendMessage(Strings.SendMailStoppedSettings, LogType.INFO);
                    this.Result.Exception = new Exception(Strings.SendMailStoppedSettings);
                    return this.Result;
                }

                this.SendMessage(Strings.SendingEmail, LogType.INFO);

                // This first sender is only used for the notice about a missing source operation;
                // the summary goes through a fresh sender built after the loop has finished
                // editing the Smtp recipients.
                EmailSender emailSender = new EmailSender(this.Email.Smtp);
                StringBuilder sb = new StringBuilder();
                // files stays null until a report file is found, which the logging after the loop
                // uses to choose between a count and the no-attachments notice; operations
                // collects only sources whose operation has an Assert, for the template branch.
                List<string> files = null;
                List<BaseOperation> operations = null;                
                foreach (EmailSource source in this.Email.Sources)
                {
                    // Sources are matched to task operations by exact, case-sensitive Name; if
                    // names repeat, the first match wins.
                    BaseOperation operation = this.Task.Operations.FirstOrDefault(el => el.Name == source.OperationName);

                    // A missing operation is reported in the log and by an immediate email to the
                    // current To and Subject. The loop then falls through: operation?.Assert and
                    // operation?.Result are both null, so nothing else is added for this source.
                    if (operation == null)
                    {
                        string message = string.Format(Strings.OperationNotFound, source.OperationName);
                        this.SendMessage(message, LogType.ERROR);

                        // The same switch appears at every send: a non-empty
                        // EmailSenderConnectionString app setting hands the message to
                        // OperationsRepository.EmailsToSentOperation with that connection string,
                        // and otherwise EmailSender sends it. The boolean passed is false for
                        // plain-text summaries and true for template-rendered bodies.
                        if (!ConfigurationManager.AppSettings["EmailSenderConnectionString"].IsNullOrEmpty())
                        {
                            OperationsRepository.EmailsToSentOperation(ConfigurationManager.AppSettings["EmailSenderConnectionString"].ToString(), this.Email.Smtp.To, message, this.Email.Smtp.Subject, false);
                        }
                        else
                        {
                            emailSender.Send(message, false, null, this.Email.SkipCertificate);
                        }
                    }

                    // Sources whose operation has no Assert are summarised here; operations with
                    // an Assert take the else branch, which also collects them for template
                    // rendering.
                    if (operation?.Assert == null)
                    {
                        if (operation?.Result != null)
                        {
                            // An IsEmailToSource operation contributes recipients, not body text.
                            // Configured CCAddresses win, and addresses are read from the first
                            // column of the operation's data set only when CCAddresses join to
                            // blank.
                            if (source.IsEmailToSource)
                            {                      
                                // Example: CCAddresses ["a@x", "b@x"] joins to "a@x,b@x"; an empty
                                // list joins to "", which triggers the data-set fallback.
                                string emailsToFromData = string.Join(",", this.Email.CCAddresses);

                                if (string.IsNullOrWhiteSpace(emailsToFromData))
                                {
                                    emailsToFromData = this.GetEmailsToFromOperation(operation);
                                }

                                // ToField (CcType) decides where these addresses land: NONE
                                // appends them to To, while BCC and CC replace Smtp.CC and set
                                // UseBCC to match. Example: To "t@x" with NONE and addresses
                                // "a@x,b@x" becomes "t@x,a@x,b@x".
                                if (this.Email.CcType == CcTypes.NONE)
                                {
                                    if (string.IsNullOrWhiteSpace(this.Email.Smtp.To))
                                    {
                                        this.Email.Smtp.To = emailsToFromData;
                                    }
                                    else
                                    {
                                        this.Email.Smtp.To += "," + emailsToFromData;  
                                    }
                                }
                                else if (this.Email.CcType == CcTypes.BCC)
                                {
                                    this.Email.Smtp.CC = emailsToFromData;
                                    this.Email.Smtp.UseBCC = true;
                                }
                                else if (this.Email.CcType == CcTypes.CC)
                                {
                                    this.Email.Smtp.CC = emailsToFromData;
                                    this.Email.Smtp.UseBCC = false;
                                }
                            }
                            else
                            {
                                // Each summarised source starts a block headed by its name; the
                                // lines below add a failure marker, error text, extra info and
                                // report content, in that order.
                                sb.Append("\nOperatia " + source.OperationName + Environment.NewLine);

                                // An operation counts as failed when it threw (Result.Exception)
                                // or when its report flags IsError. The " - Failed" text is what
                                // the send step later detects by searching the lowercased body for
                                // "failed".
                                if ((operation.Result.Exception != null) || (operation.Result.Report != null && operation.Result.Report.IsError))
                                {
                                    sb.AppendLine(" - Failed");
                                }

                                if (operation.Result.Exception != null)
                                {
                                    sb.AppendLine(operation.Result.Exception.GetAllMessages());

                                }

                                if (!string.IsNullOrWhiteSpace(operation.Result.AdditionalInfo))
                                {
                                    sb.AppendLine(operation.Result.AdditionalInfo);
                                }

                                if (operation.Result.Report != null)
                                {
                                    // Report file paths are gathered only when AttachFiles is set,
                                    // and they are passed to EmailSender only by the plain-text
                                    // send; the template send passes null.
                                    if (operation.Result.Report.Files != null && operation.Result.Report.Files.Count > 0 && this.Email.AttachFiles)
                                    {
                                        foreach (BaseReportFile file in operation.Result.Report.Files)
                                        {
                                            if (files == null)
                                            {
                                                files = new List<string>();
                                            }
                                            files.Add(file.FilePath);
                                        }
                                    }

                                    sb.AppendLine(operation.Result.Report.Content);
                                }
                                // On failure, each WhenErrors address is added to To unless To
                                // already contains it as a substring, so repeated failing sources
                                // add each address once. Example: To "t@x" and WhenErrors ["e@x"]
                                // give "t@x,e@x"; a second failing source leaves it unchanged.
                                if ((operation.Result.Exception != null) || (operation.Result.Report != null && operation.Result.Report.IsError))
                                {
                                    if (this.Email.WhenErrors != null && this.Email.WhenErrors.Count > 0)
                                    {
                                        foreach (string email in this.Email.WhenErrors)
                                        {
                                            if (!String.IsNullOrWhiteSpace(email) && !(this.Email.Smtp.To ?? string.Empty).Contains(email))
                                            {
                                                this.Email.Smtp.To = string.IsNullOrWhiteSpace(this.Email.Smtp.To) ? email : this.Email.Smtp.To + "," + email;
                                            }
                                        }
                                    }
                                }

                                // A destination source also sends one personalised email per
                                // qualifying data row, and each outcome becomes a line in the
                                // summary. An exception from the whole step is logged and written
                                // into the summary instead of stopping the operation.
                                if (source.IsDestinationSource)
                                {
                                    sb.AppendLine();
                                    sb.AppendLine(Strings.SendingPersonalizedEmails);
                                    try
                                    {
                                        CustomEmailResult customEmailResult = this.SendCustomEmailsFromOperation(operation);
                                        // A null result or an empty list means that no row
                                        // qualified or that the data set lacked the needed
                                        // columns. Rows that were neither sent nor carry an
                                        // exception add no line.
                                        if (customEmailResult == null || customEmailResult.Emails == null || !customEmailResult.Emails.Any())
                                        {
                                            sb.AppendLine(Strings.NoEmailSent);
                                        }
                                        else
                                        {
                                            foreach (SendEmailResult email in customEmailResult.Emails)
                                            {
                                                if (email.IsSent)
                                                {
                                                    sb.AppendLine("Success: " + email.Email);
                                                }
                                                else if (email.Exception != null)
                                                {
                                                    sb.AppendLine(Strings.Error + ": " + email.Email + "  " + Strings.TechnicalError + email.Exception.GetAllMessages());
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error(ex);

                                        sb.AppendLine(Strings.TechnicalError + ex.GetAllMessages());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Asserted operations are kept for the Handlebars branch and are still
                        // described in the text body, using the same failure test and layout as
                        // above.
                        if (operations == null)
                        {
                            operations = new List<BaseOperation>();
                        }
                        operations.Add(operation);

                        sb.Append("\n" + Strings.Operation2 + source.OperationName + Environment.NewLine);

                        if ((operation.Result.Exception != null) || (operation.Result.Report != null && operation.Result.Report.IsError))
                        {
                            sb.AppendLine(" - Failed");
                        }

                        if (operation.Result.Exception != null)
                        {
                            sb.AppendLine(operation.Result.Exception.GetAllMessages());

                        }

                        if (!string.IsNullOrWhiteSpace(operation.Result.AdditionalInfo))
                        {
                            sb.AppendLine(operation.Result.AdditionalInfo);
                        }

                        if (operation.Result.Report != null)
                        {
                            if (operation.Result.Report.Files != null && operation.Result.Report.Files.Count > 0 && this.Email.AttachFiles)
                            {
                                foreach (BaseReportFile file in operation.Result.Report.Files)
                                {
                                    if (files == null)
                                    {
                                        files = new List<string>();
                                    }
                                    files.Add(file.FilePath);
                                }
                            }

                            sb.AppendLine(operation.Result.Report.Content);
                        }
                    }           
                }

                string emailContent = sb.ToString();

                // Recreated so the sender is built from Smtp after the loop has changed To, CC and
                // UseBCC.
                emailSender = new EmailSender(this.Email.Smtp);
                // If To is empty after all sources, nothing is sent, yet the operation still logs
                // and reports success below.
                if (!string.IsNullOrWhiteSpace(emailSender.Configuration.To))
                {
                    if (files != null)
                    {
                        Log.Info(string.Format(Strings.AttachmentsFound, files.Count));
                    }
                    else
                    {
                        Log.Info(Strings.NoAttachedFiles);
                    }

                    // The plain-text summary is used whenever it has content and this operation
                    // has no assert of its own; the template branch and the assert branch are
                    // tried only otherwise.
                    if (!string.IsNullOrWhiteSpace(emailContent) && this.Assert == null)
                    {
                        // Failure detection here is textual: the body is lowercased and searched
                        // for "failed". This matches the " - Failed" markers and also any other
                        // occurrence, such as one inside an exception message or report content.
                        bool isFailed = emailContent.ToLower().Contains("failed");
                        // When To was seeded from ToSuccess, the leading ToSuccess part is
                        // replaced by ToError and anything appended later is kept. Example:
                        // ToSuccess "s@x", To "s@x,e@x" after WhenErrors, and ToError "err@x" give
                        // "err@x,e@x".
                        if (isFailed && this.ToFromSuccess && !string.IsNullOrWhiteSpace(this.ToError))
                            this.Email.Smtp.To = this.ToError + this.Email.Smtp.To.Substring(this.ToSucess.Length);

                        // Because && binds tighter than ||, this reads: send on failure if ToError
                        // is set, on success if ToSuccess is set, or always when SendAll is true.
                        // Example: with only ToError configured, SendAll is false, so a run
                        // without failures sends nothing.
                        if (isFailed && !string.IsNullOrWhiteSpace(this.ToError) || (!isFailed && !string.IsNullOrWhiteSpace(this.ToSucess)) || (this.SendAll == true))
                        {
                            if (!ConfigurationManager.AppSettings["EmailSenderConnectionString"].IsNullOrEmpty())
                            {
                                OperationsRepository.EmailsToSentOperation(ConfigurationManager.AppSettings["EmailSenderConnectionString"].ToString(), this.Email.Smtp.To, emailContent, this.Email.Smtp.Subject, false);
                            }
                            else
                            {
                                emailSender.Send(emailContent, false, files, this.Email.SkipCertificate);
                            }
                        }
                    }
                    else if(operations != null && this.Assert == null)
                    {
                        // The template branch reads the file at TemplatePath, compiles it with
                        // Handlebars and renders it with the list of asserted operations as the
                        // root context.
                        string body = null;

                        // A blank TemplatePath is treated as a configuration error here; the
                        // HandledException reaches the catch below and is rethrown.
                        if (string.IsNullOrWhiteSpace(this.Email.TemplatePath))
                        {
                            throw new HandledException(Strings.EmailTemplateNotFound);
                        }

                        // TemplatePath is overwritten with what PathUtil.GetWorkingPathOfFile
                        // returns, so later reads use that value.
                        this.Email.TemplatePath = PathUtil.GetWorkingPathOfFile(this.Email.TemplatePath);
                        body = File.ReadAllText(this.Email.TemplatePath);

                        var template = Handlebars.Compile(body);
                        string content = template(operations);

                        // Unlike the text branch, failure is computed from the operations
                        // themselves with the same exception-or-IsError test, so wording inside
                        // the template cannot trigger it.
                        bool isFailed = operations.Any(el => el.Result.Exception != null || (el.Result.Report != null && el.Result.Report.IsError));
                        if (isFailed && this.ToFromSuccess && !string.IsNullOrWhiteSpace(this.ToError))
                            this.Email.Smtp.To = this.ToError + this.Email.Smtp.To.Substring(this.ToSucess.Length);

                        if (isFailed && !string.IsNullOrWhiteSpace(this.ToError) || (!isFailed && !string.IsNullOrWhiteSpace(this.ToSucess)) || (this.SendAll == true))
                        {
                            if (!ConfigurationManager.AppSettings["EmailSenderConnectionString"].IsNullOrEmpty())
                            {
                                OperationsRepository.EmailsToSentOperation(ConfigurationManager.AppSettings["EmailSenderConnectionString"].ToString(), this.Email.Smtp.To, content, this.Email.Smtp.Subject, true);
                            }
                            else
                            {
                                emailSender.Send(content, true, null, this.Email.SkipCertificate);
                            }
                        }
                        else
                        { 
                            // Only this branch logs a notice when the recipient rules hold the
                            // email back.
                            this.SendMessage(Strings.NoMailSent, LogType.INFO);
                        }
                    }
                    else if (this.Assert != null)
                    {
                        // With its own assert, this operation records success and returns null
                        // instead of a result, which skips the success report below.
                        this.ProcessAssert(true);
                        return null;
                    }
                }
                else
                {
                    this.SendMessage(Strings.NoTO, LogType.INFO);
                }

                this.SendMessage(Strings.EmailOperationSuccess, LogType.SUCCESS);
                // Report is created on demand and its Content is replaced, so any earlier content
                // on a reused Result is lost.
                if (this.Result.Report == null)
                {
                    this.Result.Report = new BaseOperationReport();
                }

                this.Result.Report.Content = Strings.EmailOperationSuccess;

                return this.Result;
            }
            catch (Exception ex)
            {
                // Any failure, including the HandledException for a missing template, marks the
                // assert as failed with the full message chain before the exception propagates to
                // the caller.
                if (this.Assert != null)
                {
                    this.ProcessAssert(false, ex.GetAllMessages());
                }

                throw ex;
            }
        }

        /// <summary>
        /// Send the custom emails from the provide operation.
        /// </summary>
        /// <param name="operation">Operation for the emails</param>
        /// <returns>Sending result</returns>
        private CustomEmailResult SendCustomEmailsFromOperation(BaseOperation operation)
        {
            // Every link on the way to the data set is checked. A missing link means no
            // personalised emails and a null result, which Execute reports as no email sent.
            if (operation == null || operation.Result == null || operation.Result.Report == null || operation.Result.Report.DataSetResponse == null || operation.Result.Report.DataSetResponse.DataSet == null)
            {
                return null;
            }

            Database.DataSet ds = operation.Result.Report.DataSetResponse.DataSet;

            if (ds.Header == null || ds.Header.Columns == null || !ds.Header.Columns.Any())
            {
                return null;
            }

            // Columns are looked up by exact name. EmailTo and EmailSubject are required, and
            // EmailContent supplies a ready-made body; without EmailContent, both Template and
            // TemplateData must exist. EmailCC is optional.
            Database.Column toCol = ds.Header.Columns.Where(el => el.Name == "EmailTo").FirstOrDefault();

            if (toCol == null)
            {
                return null;
            }

            Database.Column subjectCol = ds.Header.Columns.Where(el => el.Name == "EmailSubject").FirstOrDefault();

            if (subjectCol == null)
            {
                return null;
            }
            Database.Column templateCol = null;
            Database.Column templateDataCol = null;

            Database.Column bodyCol = ds.Header.Columns.Where(el => el.Name == "EmailContent").FirstOrDefault();

            if (bodyCol == null)
            {
                templateCol = ds.Header.Columns.FirstOrDefault(el => el.Name == "Template");
                templateDataCol = ds.Header.Columns.FirstOrDefault(el => el.Name == "TemplateData");

                if (templateCol == null || templateDataCol == null)
                {
                    return null;
                }
            }

            // ccIndex stays -1 when there is no EmailCC column, and the row loop uses that to skip
            // reading CC.
            int ccIndex = -1;
            Database.Column ccCol = ds.Header.Columns.Where(el => el.Name == "EmailCC").FirstOrDefault();
            if (ccCol != null)
            {
                ccIndex = ds.Header.Columns.IndexOf(ccCol);
            }

            // Column positions in the header are used as indexes into each row's Fields, so rows
            // are expected to list their fields in header order.
            int toIndex = ds.Header.Columns.IndexOf(toCol);
            int subjectIndex = ds.Header.Columns.IndexOf(subjectCol);
            // Only one of the two body sources gets indexes and the other stays null; the row loop
            // branches on bodyCol in the same way, so a null index is never read.
            int? bodyIndex = null;
            int? templateIndex = null;
            int? templateDataIndex = null;

            if (bodyCol != null)
            {
                bodyIndex = ds.Header.Columns.IndexOf(bodyCol);
            }
            else
            {
                templateIndex = ds.Header.Columns.IndexOf(templateCol);
                templateDataIndex = ds.Header.Columns.IndexOf(templateDataCol);
            }

            // Both are created lazily on the first qualifying row, so a data set with no
            // qualifying rows returns null rather than an empty result.
            CustomEmailResult customEmailResult = null;
            EmailSender emailSender = null;
            foreach (Database.Row row in ds.Body.Rows)
            {
                if (row != null && row.Fields != null)
                {
                    // A row is skipped without a result entry when its To, subject, body, template
                    // name or template data is blank.
                    string emailTo = row.Fields[toIndex].Value;
                    if (!String.IsNullOrWhiteSpace(emailTo))
                    {
                        string emailSubject = row.Fields[subjectIndex].Value;
                        
                        if (!string.IsNullOrWhiteSpace(emailSubject))
                        {
                            string emailBody = null;
                            string template = null;
                            string templateData = null;

                            if (bodyCol != null)
                            {
                                emailBody = row.Fields[bodyIndex.Value].Value;

                                if (string.IsNullOrWhiteSpace(emailBody))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                template = row.Fields[templateIndex.Value].Value;

                                if (string.IsNullOrWhiteSpace(template))
                                {
                                    continue;
                                }

                                templateData = row.Fields[templateDataIndex.Value].Value;

                                if (string.IsNullOrWhiteSpace(templateData))
                                {
                                    continue;
                                }
                            }

                            string emailCC = string.Empty;
                            if (ccIndex > -1)
                            {
                                emailCC = row.Fields[ccIndex].Value;
                            }

                            // CC addresses are appended to the To list with a comma, so they are
                            // sent as ordinary recipients rather than through a CC field. Example:
                            // To "a@x" and CC "b@x" give "a@x,b@x".
                            if (!String.IsNullOrWhiteSpace(emailCC))
                            {
                                emailTo += "," + emailCC;
                            }

                            if (customEmailResult == null)
                            {
                                customEmailResult = new CustomEmailResult();
                            }

                            try
                            {
                                if (customEmailResult.Emails == null)
                                {
                                    customEmailResult.Emails = new List<SendEmailResult>();
                                }

                                if (emailSender == null)
                                {
                                    // One clone of the Smtp settings serves all rows, and its
                                    // Subject and To are set again for each row before sending.
                                    emailSender = new EmailSender((SmtpConfiguration)this.Email.Smtp.Clone());
                                }

                                emailSender.Configuration.Subject = emailSubject;
                                emailSender.Configuration.To = emailTo;

                                // Rows with EmailContent use it as is; otherwise the body is
                                // rendered from the named template and the row's XML data.
                                if (String.IsNullOrWhiteSpace(emailBody))
                                {
                                    emailBody = this.GenerateEmailContentFromTemplate(template, templateData);
                                }

                                // When this operation has an assert, nothing is sent, yet the row
                                // is still recorded as sent.
                                if (this.Assert == null)
                                {                                                                        
                                    if (!ConfigurationManager.AppSettings["EmailSenderConnectionString"].IsNullOrEmpty())
                                    {
                                        OperationsRepository.EmailsToSentOperation(ConfigurationManager.AppSettings["EmailSenderConnectionString"].ToString(), emailSender.Configuration.To, emailBody, emailSender.Configuration.Subject, true);
                                    }
                                    else
                                    {
                                        emailSender.Send(emailBody, true, null, this.Email.SkipCertificate);
                                    }
                                }

                                // A failure in rendering or sending is caught per row and recorded
                                // with its exception, so the remaining rows are still processed.
                                customEmailResult.Emails.Add(new SendEmailResult(emailTo, true));
                            }
                            catch (Exception ex)
                            {
                                customEmailResult.Emails.Add(new SendEmailResult(emailTo, false, ex));
                                Log.Error(ex);
                            }
                        }
                    }
                }
            }

            return customEmailResult;
        }

        /// <summary>
        /// Gets the emails from the data set from operation.
        /// </summary>
        /// <param name="operation">Operation with emails.</param>
        /// <returns>Emails from the operation.</returns>
        private string GetEmailsToFromOperation(BaseOperation operation)
        {
            // Returns null when the data set cannot be reached; Execute then uses that null as the
            // recipient text.
            if (operation == null || operation.Result == null || operation.Result.Report == null || operation.Result.Report.DataSetResponse == null || operation.Result.Report.DataSetResponse.DataSet == null)
            {
                return null;
            }

            Database.DataSet ds = operation.Result.Report.DataSetResponse.DataSet;

            string emails = string.Empty;
            // Takes the first field of every row as an address and joins the addresses with
            // commas, with none after the last row. Example: rows "a@x", "" and "b@x" give
            // "a@x,b@x", because blank rows are skipped.
            for (int rowIndex = 0; rowIndex < ds.Body.Rows.Count; rowIndex++)
            {
                if (ds.Body.Rows[rowIndex] != null && ds.Body.Rows[rowIndex].Fields != null)
                {
                    string emailTo = ds.Body.Rows[rowIndex].Fields[0].Value;

                    if (!string.IsNullOrWhiteSpace(emailTo))
                    {
                        if (rowIndex + 1 == ds.Body.Rows.Count)
                        {       
                            emails += emailTo;
                        }
                        else
                        {
                            emails += emailTo + ",";                            
                        }
                    }
                }
            }

            return emails;
        }

        /// <summary>
        /// Generates the email content from a template.
        /// </summary>
        /// <param name="templateName">Template to use.</param>
        /// <param name="templateData">Data for the body.</param>
        /// <returns>Email content</returns>
        private string GenerateEmailContentFromTemplate(string templateName, string templateData)
        {
            // The folder path is made absolute and ends with exactly one separator, so the prefix
            // test below does not accept a sibling folder whose name merely starts with Templates.
            string templatesFolder = Path.GetFullPath(PathUtil.GetWorkingPathOfFile("Templates")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // templateName comes from a data row and is placed into Templates\{name}.txt, and
            // Path.GetFullPath resolves any .. segments before the check. Example: "Welcome" gives
            // Templates\Welcome.txt under the working path, while "..\x" resolves outside the
            // folder and is refused with EmailTemplateNotFound.
            string templatePath = Path.GetFullPath(PathUtil.GetWorkingPathOfFile(string.Format(@"Templates\{0}.txt", templateName)));

            if (!templatePath.StartsWith(templatesFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new HandledException(Strings.EmailTemplateNotFound);
            }

            // Storing the resolved path in Email.TemplatePath changes shared state, so after
            // personalised sending TemplatePath points at the last rendered row's template.
            this.Email.TemplatePath = templatePath;
            var body = File.ReadAllText(this.Email.TemplatePath);

            // The row's XML is turned into a dynamic object so that Handlebars can resolve
            // template expressions by element name.
            dynamic data = this.DeserializeXml(templateData);
            var template = Handlebars.Compile(body);
            return template(data);
        }

        private dynamic DeserializeXml(string templateData)
        {
            // DTDs are prohibited and no resolver is set, so a document with a DOCTYPE makes
            // XmlReader throw. That exception surfaces in the per-row catch of
            // SendCustomEmailsFromOperation.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
            using (XmlReader reader = XmlReader.Create(new StringReader(templateData), settings))
            {
                // The XML goes through JSON to become an ExpandoObject, and SerializeXNode keeps
                // the root element as the top-level property. Example: <d><Name>Ann</Name></d>
                // becomes {"d":{"Name":"Ann"}}, which a template reads as d.Name.
                string jsonText = JsonConvert.SerializeXNode(System.Xml.Linq.XDocument.Load(reader));

                return JsonConvert.DeserializeObject<ExpandoObject>(jsonText);
            }
        }

        /// <summary>
        /// Process the assertion for the current operation.
        /// </summary>
        /// <param name="assertResult">Assert result</param>
        /// <param name="message">Message for the assert</param>
        private void ProcessAssert(bool assertResult, string message = null)
        {
            // Success writes a fixed actual result and clears the expected one; failure keeps
            // ExpectedResult and stores the message chain. EndDate is set in both cases.
            if (assertResult == true)
            {
                this.Assert.ActualResult = "Success";
                this.Assert.ExpectedResult = null;
                this.Assert.Status = RunOperation.Status.SUCCEEDED;
                this.Assert.BackgroundColor = KnownColor.Aquamarine;
            }
            else
            {
                this.Assert.ActualResult = message;
                this.Assert.Status = RunOperation.Status.FAILED;
                this.Assert.BackgroundColor = KnownColor.Tomato;
            }

            this.Assert.EndDate = DateTime.Now;
        }

        #endregion

        #region Read Configuration

        /// <summary>
       /// Reads the configuration for the current operation.
       /// </summary>
        public override void ReadConfiguration()
        {
            // A new Email container and new Smtp settings replace any earlier ones, so calling
            // ReadConfiguration again discards the values Execute had added.
            this.Email = new Email();
            if (this.Email.Sources == null)
            {
                this.Email.Sources = new List<EmailSource>();
            }
            // "//Sources/Source" starts at the document root, so it finds Source elements anywhere
            // in the owning XML document, while the settings below use ".//" relative to this
            // operation's node. Each non-blank Source text names a task operation.
            XmlNodeList xmlSourceNodes = this.Configuration.SelectNodes("//Sources/Source");

            foreach (XmlNode xmlSourceNode in xmlSourceNodes)
            {
                if (xmlSourceNodes != null && !string.IsNullOrWhiteSpace(xmlSourceNode.InnerText))
                {
                    EmailSource source = new EmailSource(xmlSourceNode.InnerText);
                    // Both flags are false unless the attribute is present and converts to true.
                    source.IsDestinationSource = xmlSourceNode.Attributes["IsDestinationSource"] != null && DataConverter.ToBoolean(xmlSourceNode.Attributes["IsDestinationSource"].Value, false);
                    source.IsEmailToSource = xmlSourceNode.Attributes["IsEmailToSource"] != null && DataConverter.ToBoolean(xmlSourceNode.Attributes["IsEmailToSource"].Value, false);

                    this.Email.Sources.Add(source);
                }
            }

            this.Email.Smtp = new SmtpConfigurationAttrs();

            XmlNode xmlSendEmail = this.Configuration.SelectSingleNode(".//Settings/SendEmail");
            if (xmlSendEmail != null)
            {
                // Without a SendEmail node, IsEnabled keeps the initial value of the new
                // SmtpConfigurationAttrs.
                this.Email.Smtp.IsEnabled = DataConverter.ToBoolean(xmlSendEmail.InnerText, false);
            }

            XmlNode xmlFrom = this.Configuration.SelectSingleNode(".//Settings/From");
            // From, Host, Port, Username and Password are required. A missing or blank node throws
            // ArgumentNullException named after its XPath, which leaves the configuration only
            // partly read.
            if (xmlFrom == null || string.IsNullOrWhiteSpace(xmlFrom.InnerText))
            {
                throw new ArgumentNullException(".//Settings/From");
            }
            this.Email.Smtp.From = xmlFrom.InnerText;

            // Recipient precedence: To is read first and sets SendAll. ToSuccess fills To only
            // when To is blank and then marks ToFromSuccess. ToError fills To only if it is still
            // blank. Either ToSuccess or ToError clears SendAll, even when To was also given.
            XmlNode xmlTo = this.Configuration.SelectSingleNode(".//Settings/To");
            if (xmlTo != null)
            {
                this.Email.Smtp.To = xmlTo.InnerText;
                this.SendAll = true;
            }

            XmlNode xmlToSuccess = this.Configuration.SelectSingleNode(".//Settings/ToSuccess");
            if (xmlToSuccess != null)
            {
                this.ToSucess = xmlToSuccess.InnerText;
                // ToFromSuccess records that To starts with ToSuccess; Execute relies on this when
                // it cuts ToSuccess.Length characters off To and puts ToError in front. Example:
                // with To absent and ToSuccess "s@x", To becomes "s@x" and ToFromSuccess is true.
                this.ToFromSuccess = String.IsNullOrWhiteSpace(this.Email.Smtp.To) && !String.IsNullOrWhiteSpace(this.ToSucess);
                if(String.IsNullOrWhiteSpace(this.Email.Smtp.To))
                    this.Email.Smtp.To = this.ToSucess;
                this.SendAll = false;
            }

            XmlNode xmlToError = this.Configuration.SelectSingleNode(".//Settings/ToError");
            if (xmlToError != null)
            {
                this.ToError = xmlToError.InnerText;
                // Example: with only ToError "e@x" configured, To becomes "e@x", SendAll is false
                // and ToFromSuccess is false, so Execute sends only runs it judges failed.
                if (String.IsNullOrWhiteSpace(this.Email.Smtp.To))
                    this.Email.Smtp.To = this.ToError;
                this.SendAll = false;
            }

            XmlNode xmlHost = this.Configuration.SelectSingleNode(".//Settings/Host");
            if (xmlHost == null || string.IsNullOrWhiteSpace(xmlHost.InnerText))
            {
                throw new ArgumentNullException(".//Settings/Host");
            }
            this.Email.Smtp.Host = xmlHost.InnerText;


            XmlNode xmlSkipCertificate = this.Configuration.SelectSingleNode(".//Settings/SkipCertificate");
            if (xmlSkipCertificate != null)
            {
                this.Email.SkipCertificate = DataConverter.ToBoolean(xmlSkipCertificate.InnerText, false);
            }
            
            
            XmlNode xmlPort = this.Configuration.SelectSingleNode(".//Settings/Port");
            if (xmlPort == null || string.IsNullOrWhiteSpace(xmlPort.InnerText))
            {
                throw new ArgumentNullException(".//Settings/Port");
            }
            this.Email.Smtp.Port = DataConverter.ToInt32(xmlPort.InnerText, 0);

            XmlNode xmlSubject = this.Configuration.SelectSingleNode(".//Settings/Subject");
            if (xmlSubject != null)
            {
                this.Email.Smtp.Subject = xmlSubject.InnerText;
            }

            XmlNode xmlUsername = this.Configuration.SelectSingleNode(".//Settings/Username");
            if (xmlUsername == null || string.IsNullOrWhiteSpace(xmlUsername.InnerText))
            {
                throw new ArgumentNullException(".//Settings/Username");
            }
            this.Email.Smtp.Username = xmlUsername.InnerText;

            XmlNode xmlPassword = this.Configuration.SelectSingleNode(".//Settings/Password");
            if (xmlPassword == null || string.IsNullOrWhiteSpace(xmlPassword.InnerText))
            {
                throw new ArgumentNullException(".//Settings/Password");
            }
            this.Email.Smtp.Password = xmlPassword.InnerText;

            XmlNode xmlUseSSL = this.Configuration.SelectSingleNode(".//Settings/UseSSL");
            if (xmlUseSSL != null)
            {
                this.Email.Smtp.UseSsl = DataConverter.ToBoolean(xmlUseSSL.InnerText, false);
            }
            XmlNode xmlTemplatePath = this.Configuration.SelectSingleNode(".//Settings/TemplatePath");

            if (xmlTemplatePath != null)
            {
                this.Email.TemplatePath = xmlTemplatePath.InnerText;
            }

            XmlNode xmlAttachFiles = this.Configuration.SelectSingleNode(".//Settings/AttachFiles");

            if (xmlAttachFiles != null)
            {
                this.Email.AttachFiles = DataConverter.ToBoolean(xmlAttachFiles.InnerText, false);
            }

            // Each WhenErrors element adds one address and blank ones are ignored, so several
            // elements give several addresses.
            XmlNodeList xmlWhenErrorsEmails = this.Configuration.SelectNodes(".//Settings/WhenErrors");

            if (this.Email.WhenErrors == null)
            {
                this.Email.WhenErrors = new List<string>();
            }

            if (xmlWhenErrorsEmails != null && xmlWhenErrorsEmails.Count > 0)
            {
                foreach (XmlNode xmlEmail in xmlWhenErrorsEmails)
                {
                    if (!string.IsNullOrWhiteSpace(xmlEmail.InnerText))
                    {
                        this.Email.WhenErrors.Add(xmlEmail.InnerText);
                    }
                }
            }

            XmlNode xmlCcAddresses = this.Configuration.SelectSingleNode(".//Settings/CCAddresses");

            if (this.Email.CCAddresses == null)
            {
                this.Email.CCAddresses = new List<string>();
            }

            if (xmlCcAddresses != null && !String.IsNullOrWhiteSpace(xmlCcAddresses.InnerText))
            {
                string ccAdress = xmlCcAddresses.InnerText;

                // CCAddresses is split on commas without trimming or dropping empty parts, and
                // Execute joins the parts back with commas. Example: "a@x, b@x" yields "a@x" and "
                // b@x".
                foreach (var address in ccAdress.Split(','))
                {
                    this.Email.CCAddresses.Add(address);
                }
            }

            XmlNode xmlToField = this.Configuration.SelectSingleNode(".//Settings/ToField");

            // ToField is parsed as a CcTypes name, with NONE passed to ParseEnum as the fallback;
            // it decides where Execute puts IsEmailToSource addresses.
            if (xmlToField != null && !string.IsNullOrWhiteSpace(xmlToField.InnerText))
            {
                this.Email.CcType = EnumUtil.ParseEnum<CcTypes>(xmlToField.InnerText, CcTypes.NONE);
            }
        }

        #endregion
    }
}
