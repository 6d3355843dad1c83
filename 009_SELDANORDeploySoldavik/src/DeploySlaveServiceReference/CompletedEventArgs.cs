namespace SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference
{
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public partial class CheckSettingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		public CheckSettingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		public SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage Result {
			get {
				base.RaiseExceptionIfNecessary();
				return ((SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage)(this.results[0]));
			}
		}
	}
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public partial class RestoreDatabaseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		
		private object[] results;
		
		public RestoreDatabaseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		public bool Result {
			get {
				base.RaiseExceptionIfNecessary();
				return ((bool)(this.results[0]));
			}
		}
	}
}
