/*
 * TCP keep-alive timing that FTPClient passes to ServicePoint.SetTcpKeepAlive. The constructor
 * copies DefaultMilliseconds (5000) into both values, so changing it later alters neither.
 */
namespace SELDANOR.FTP
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class KeepAlive
    {
        public int TimeMilliseconds { get; set; }
        public int IntervalMilliseconds { get; set; }
        public int DefaultMilliseconds { get; set; } = 5000;

        public KeepAlive()
        {
            this.TimeMilliseconds = this.DefaultMilliseconds;
            this.IntervalMilliseconds = this.DefaultMilliseconds;
        }
    }
}
