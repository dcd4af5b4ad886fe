/*
 * Collects sender credentials, server settings, recipient lists, subject, body and attachment
 * paths in instance fields, then builds and sends one message over SMTP. The constructors pick a
 * preset server and port through InitMailProvider. Callers then fill the lists through the Add
 * methods or the Recipients, CCRecipients and Attachments getters, or pass semicolon-separated
 * strings to a SendMail overload, which copies them into the same fields and calls the
 * parameterless SendMail. The lists are never cleared, so a second send on the same instance also
 * goes to every address and file added before.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;


namespace ZallaFen
{
	public class SmtpMailMessage
	{
		/// <summary>
		/// Values start at 1. A value outside these three matches no case in InitMailProvider and
		/// leaves the server and port unchanged.
		/// </summary>
		public enum MailProvider
		{ 
			Gmail=1,
			Outlook=2,
			GMX=3
		}

		#region Variablen
		private string msSmtpAdress = "";
		private List<string> lstAttachments = new List<string>();
		private List<string> lstRecipients = new List<string>();
		private List<string> lstCCRecipients = new List<string>();
		private List<string> lstBCCRecipients = new List<string>();
		/// <summary>
		/// 587 is the default port, and every preset also sets 587.
		/// </summary>
		private int iPort = 587;
		private string msSubject = "";
		private string msBody = "";
		private string msUserMailAdress = "";
		private string msUserMailPassword = "";
    private bool mbEnableSsl = true;
		#endregion

		public SmtpMailMessage(string sUserMailAdress, string sUserPassword)
		{
			msUserMailAdress = sUserMailAdress;
			msUserMailPassword = sUserPassword;
			// Without a provider argument, the first preset is applied.
			InitMailProvider(MailProvider.Gmail);
		}

		public SmtpMailMessage(string sUserMailAdress, string sUserPassword, MailProvider enuProvider)
		{
			msUserMailAdress = sUserMailAdress;
			msUserMailPassword = sUserPassword;
			InitMailProvider(enuProvider);
		}



		#region Properties
		public string SmtpMailAdress
		{
			get { return msSmtpAdress; }
			set { msSmtpAdress = value; }
		}

		public int Port
		{
			get { return iPort; }
			set { iPort = value; }
		}

    public bool EnableSsl
    {
      get { return mbEnableSsl; }
      set { mbEnableSsl = value; }
    }

    public string UserMailAdress
		{
			get { return msUserMailAdress; }
			set { msUserMailAdress = value; }
		}

		public string UserMailPassword
		{
			get { return msUserMailPassword; }
			set { msUserMailPassword = value; }
		}

		/// <summary>
		/// Message Body
		/// </summary>
		public string Body
		{
			get { return msBody; }
			set { msBody = value; }
		}

		/// <summary>
		/// Subject
		/// </summary>
		public string Subject
		{
			get { return msSubject; }
			set { msSubject = value; }
		}

		/// <summary>
		/// List of Attachments to be sendend
		/// </summary>
		public List<string> Attachments
		{
			// Returns the live list, so items added through this getter go into the next send.
			get { return this.lstAttachments; }
		}

    /// <summary>
    /// List of E-mail Addresses to send to
    /// </summary>
    public List<string> Recipients
    {
      get { return this.lstRecipients; }
    }

		
    /// <summary>
    /// List of E-mai Addresses to CC the E-mail to.
    /// </summary>
    public List<string> CCRecipients
    {
      get { return this.lstCCRecipients; }
    }
		#endregion


    public bool SendMail( string To, string Subject, string Body)
    {
      return SendMail(To, "", "", Subject, Body);
    }

    public bool SendMail(string To, string CC, string BCC, string Subject, string Body)
    {
      return SendMail(To, CC, BCC, Subject, Body, null);
    }

    public bool SendMail(string To, string CC, string BCC, string Subject, string Body, string[] Attachments)
    {				
			string[] Addresses = To.Split(';');
      string[] CCAddresses = CC.Split(';');
			string[] BCCAddresses = BCC.Split(';');

			for(int i = 0; i < Addresses.Length; i++)
			{
				if (Addresses[i].Trim() != "")
				{
					AddRecipient(Addresses[i]);
				}
			}

			for (int i = 0; i < CCAddresses.Length; i++)
			{
				if (CCAddresses[i].Trim() != "")
				{
					AddCCRecipient(CCAddresses[i]);
				}
			}

			for(int i = 0; i < BCCAddresses.Length; i++)
			{
				if (BCCAddresses[i].Trim() != "")
				{
					AddBCCRecipient(BCCAddresses[i]);
				}
			}
			
			// The subject and body passed here overwrite any values set earlier through the
			// properties.
			msSubject = Subject;
			msBody = Body;

      if (Attachments != null && Attachments.Length > 0)
      {
        for (int i = 0; i < Attachments.Length; i++)
        {
          AddAttachment(Attachments[i]);
        }
      }

			return SendMail();
    }

    /// <summary>
    /// E-mail anhand der definierten Eigenschaften über einen SMTP - Server versenden.
    /// </summary>
    /// <returns></returns>
    public bool SendMail()
    {
			bool blnReturn = false;
			MailMessage objMessage = null;

			try
			{
				#region E-mail prüfen
				// An empty subject or an empty To list returns false without contacting a server.
				// CC or BCC recipients alone are not enough.
				if (string.IsNullOrEmpty(msSubject) || lstRecipients.Count == 0)
				{
					return false;
				}
				#endregion

				#region Informationen sammeln

				objMessage = new MailMessage();
				SmtpClient objSmtpMail = new SmtpClient(msSmtpAdress);

				objMessage.From = new MailAddress(this.msUserMailAdress);
				
				//Recipients angeben
        for (int i = 0; i < lstRecipients.Count; i++)
        {
					objMessage.To.Add(lstRecipients[i]);
				}

				for (int i = 0; i < lstCCRecipients.Count; i++)
				{
					objMessage.CC.Add(lstCCRecipients[i]);
				}

				for (int i = 0; i < lstBCCRecipients.Count; i++)
				{
					objMessage.Bcc.Add(lstBCCRecipients[i]);
				}
				
				objMessage.Subject = msSubject;
				
				// IsBodyHtml is only ever set to true. Because each send builds a new MailMessage,
				// a plain-text body after an HTML one is still sent as text.
				if (Routines.IsHtmlMail(msBody))
				{
					objMessage.IsBodyHtml = true;
				}
				objMessage.Body = msBody;

				//Attachments
				if (lstAttachments.Count > 0)
				{
					for (int i = 0; i < lstAttachments.Count; i++)
					{
						// Each attachment path is opened as a file here, so a missing file throws
						// before anything is sent.
						Attachment objAttachment = new Attachment(lstAttachments[i]);
						
						objMessage.Attachments.Add(objAttachment);
					}
				}

				//Allow authentication by a valid user
				if (!string.IsNullOrEmpty(msUserMailPassword))
				{
          NetworkCredential objCredential = new NetworkCredential(msUserMailAdress, msUserMailPassword);

					objSmtpMail.UseDefaultCredentials = false;
					objSmtpMail.Credentials = objCredential;

          //Allow SSL
					objSmtpMail.EnableSsl = mbEnableSsl;
				}

				objSmtpMail.Port = this.Port;

				objSmtpMail.DeliveryMethod = SmtpDeliveryMethod.Network;

				// The timeout is in milliseconds.
				objSmtpMail.Timeout = 5000; //5 Sekunden sollte reichen

				#endregion

				objSmtpMail.Send(objMessage);
				blnReturn = true;
				
			}
			catch (Exception ex)
			{
				// Errors from building or sending the message reach the caller. False is only
				// returned by the validation check above.
				throw ex;
			}
			finally
			{
				// Disposing the message also disposes the attachments added to it. The null check
				// covers the early return, which happens before the message is created.
				objMessage?.Dispose();
			}

      return blnReturn;
    }
    
    /// <summary>
    /// Init Mailprovider Select from enum
    /// </summary>
    /// <param name="enuProvider"></param>
    public void InitMailProvider(MailProvider enuProvider)
		{
			switch (enuProvider)
			{
				case MailProvider.Gmail:

					msSmtpAdress = "smtp.gmail.com";
					iPort = 587;
					break;

				case MailProvider.Outlook:
					msSmtpAdress = "smtp.live.com";
					iPort = 587;
					break;

				case MailProvider.GMX:
					msSmtpAdress = "mail.gmx.net";
					iPort = 587;
					break;
			}
		}

		/// <summary>
		/// Init Mailprovider with SMTP address and port
		/// </summary>
		/// <param name="SmtpAdress"></param>
		/// <param name="Port"></param>
		public void InitMailProvider(string SmtpAdress, int Port)
		{
			// Replaces any preset. The values are read only when SendMail runs, so the order
			// relative to the Add calls does not matter.
			msSmtpAdress = SmtpAdress;
			iPort = Port;
		}

		public void AddAttachment(string sPath)
    {
      lstAttachments.Add(sPath);
    }

    public void AddRecipient(string sEmailAdress)
    {
      lstRecipients.Add(sEmailAdress);
    }

    public void AddCCRecipient(string sEmailAdress)
    {
      lstCCRecipients.Add(sEmailAdress);
    }

		public void AddBCCRecipient(string sEmailAdress)
		{
			lstBCCRecipients.Add(sEmailAdress);
		}


	}
} 
