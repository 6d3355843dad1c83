/*
 * Relays log text and progress values to subscribers through two events, building a new Message
 * for each raise. Exceptions are turned into text and sent as errors, and the two forwarding
 * methods let one Messager subscribe to another's events and re-raise them.
 */
using System;
using SELDANOR.Common.Extensions;
using SELDANOR.Logger;

namespace SELDANOR.Messager
{
	public class Messager
	{
		public delegate void MessageHandler(object source, Message e);

		public event MessageHandler Message;
		public event MessageHandler MessagePercentage;

		public void SendException(Exception exception)
		{
			if (exception == null)
				return;

			SendMessage(exception.GetAllMessages(), LogType.Error);
		}

		public void SendMessage(string message, LogType type = LogType.Information, string fileName = null)
		{
			// Blank text raises no event, including text produced from an exception.
			if (string.IsNullOrWhiteSpace(message))
				return;

			if (Message != null)
				Message(this, new Message { LogMessage = message, LogType = type, FileName = fileName });
		}

		public void SendPercentage(float percentage)
		{
			if (MessagePercentage != null)
				MessagePercentage(this, new Message { Percentage = percentage });
		}

		public void CallSendMessageFromAnotherHandler(object source, Message message)
		{
			// An attached exception wins, so that message's own text, type and file name are not
			// forwarded.
			if (message.Exception != null)
				SendException(message.Exception);
			else
				SendMessage(message.LogMessage, message.LogType, message.FileName);
		}

		public void CallSendPercentageFromAnotherHandler(object source, Message message)
		{
			SendPercentage(message.Percentage);
		}
	}
}
