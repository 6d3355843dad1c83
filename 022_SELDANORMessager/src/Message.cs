/*
 * Carries one event payload: log text with its type, file name and exception, or a progress
 * percentage.
 */
using System;
using SELDANOR.Logger;

namespace SELDANOR.Messager
{
	public class Message
	{
		public string LogMessage { get; set; }
		public string FileName { get; set; }
		public LogType LogType { get; set; }
		public Exception Exception { get; set; }
		public bool IsLast { get; set; }
		public float Percentage { get; set; }
	}
}
