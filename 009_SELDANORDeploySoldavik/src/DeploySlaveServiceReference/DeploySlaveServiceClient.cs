namespace SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference
{
	
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public class DeploySlaveServiceClient : System.ServiceModel.ClientBase<IDeploySlaveService>, IDeploySlaveService {
		
		private BeginOperationDelegate onBeginInstallComponentDelegate;
		
		private EndOperationDelegate onEndInstallComponentDelegate;
		
		private System.Threading.SendOrPostCallback onInstallComponentCompletedDelegate;
		
		private BeginOperationDelegate onBeginInstallConfigDelegate;
		
		private EndOperationDelegate onEndInstallConfigDelegate;
		
		private System.Threading.SendOrPostCallback onInstallConfigCompletedDelegate;
		
		private BeginOperationDelegate onBeginUninstallComponentDelegate;
		
		private EndOperationDelegate onEndUninstallComponentDelegate;
		
		private System.Threading.SendOrPostCallback onUninstallComponentCompletedDelegate;
		
		private BeginOperationDelegate onBeginStartComponentDelegate;
		
		private EndOperationDelegate onEndStartComponentDelegate;
		
		private System.Threading.SendOrPostCallback onStartComponentCompletedDelegate;
		
		private BeginOperationDelegate onBeginSendCommandDelegate;
		
		private EndOperationDelegate onEndSendCommandDelegate;
		
		private System.Threading.SendOrPostCallback onSendCommandCompletedDelegate;
		
		private BeginOperationDelegate onBeginCheckSettingDelegate;
		
		private EndOperationDelegate onEndCheckSettingDelegate;
		
		private System.Threading.SendOrPostCallback onCheckSettingCompletedDelegate;
		
		private BeginOperationDelegate onBeginSetOfflineSiteDelegate;
		
		private EndOperationDelegate onEndSetOfflineSiteDelegate;
		
		private System.Threading.SendOrPostCallback onSetOfflineSiteCompletedDelegate;
		
		private BeginOperationDelegate onBeginRestoreDatabaseDelegate;
		
		private EndOperationDelegate onEndRestoreDatabaseDelegate;
		
		private System.Threading.SendOrPostCallback onRestoreDatabaseCompletedDelegate;
		
		public DeploySlaveServiceClient() {
		}
		
		public DeploySlaveServiceClient(string endpointConfigurationName) : 
				base(endpointConfigurationName) {
		}
		
		public DeploySlaveServiceClient(string endpointConfigurationName, string remoteAddress) : 
				base(endpointConfigurationName, remoteAddress) {
		}
		
		public DeploySlaveServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
				base(endpointConfigurationName, remoteAddress) {
		}
		
		public DeploySlaveServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
				base(binding, remoteAddress) {
		}

		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> InstallComponentCompleted;

		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> InstallConfigCompleted;

		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> UninstallComponentCompleted;

		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> StartComponentCompleted;

		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SendCommandCompleted;

		public event System.EventHandler<CheckSettingCompletedEventArgs> CheckSettingCompleted;

		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SetOfflineSiteCompleted;

		public event System.EventHandler<RestoreDatabaseCompletedEventArgs> RestoreDatabaseCompleted;
		
		public void InstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request) {
			base.Channel.InstallComponent(request);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginInstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginInstallComponent(request, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void EndInstallComponent(System.IAsyncResult result) {
			base.Channel.EndInstallComponent(result);
		}
		
		private System.IAsyncResult OnBeginInstallComponent(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request = ((SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest)(inValues[0]));
			return this.BeginInstallComponent(request, callback, asyncState);
		}
		
		private object[] OnEndInstallComponent(System.IAsyncResult result) {
			this.EndInstallComponent(result);
			return null;
		}
		
		private void OnInstallComponentCompleted(object state) {
			if ((this.InstallComponentCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.InstallComponentCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void InstallComponentAsync(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request) {
			this.InstallComponentAsync(request, null);
		}
		
		public void InstallComponentAsync(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request, object userState) {
			if ((this.onBeginInstallComponentDelegate == null)) {
				this.onBeginInstallComponentDelegate = new BeginOperationDelegate(this.OnBeginInstallComponent);
			}
			if ((this.onEndInstallComponentDelegate == null)) {
				this.onEndInstallComponentDelegate = new EndOperationDelegate(this.OnEndInstallComponent);
			}
			if ((this.onInstallComponentCompletedDelegate == null)) {
				this.onInstallComponentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInstallComponentCompleted);
			}
			base.InvokeAsync(this.onBeginInstallComponentDelegate, new object[] {
						request}, this.onEndInstallComponentDelegate, this.onInstallComponentCompletedDelegate, userState);
		}
		
		public void InstallConfig(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request) {
			base.Channel.InstallConfig(request);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginInstallConfig(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginInstallConfig(request, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void EndInstallConfig(System.IAsyncResult result) {
			base.Channel.EndInstallConfig(result);
		}
		
		private System.IAsyncResult OnBeginInstallConfig(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request = ((SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest)(inValues[0]));
			return this.BeginInstallConfig(request, callback, asyncState);
		}
		
		private object[] OnEndInstallConfig(System.IAsyncResult result) {
			this.EndInstallConfig(result);
			return null;
		}
		
		private void OnInstallConfigCompleted(object state) {
			if ((this.InstallConfigCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.InstallConfigCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void InstallConfigAsync(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request) {
			this.InstallConfigAsync(request, null);
		}
		
		public void InstallConfigAsync(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request, object userState) {
			if ((this.onBeginInstallConfigDelegate == null)) {
				this.onBeginInstallConfigDelegate = new BeginOperationDelegate(this.OnBeginInstallConfig);
			}
			if ((this.onEndInstallConfigDelegate == null)) {
				this.onEndInstallConfigDelegate = new EndOperationDelegate(this.OnEndInstallConfig);
			}
			if ((this.onInstallConfigCompletedDelegate == null)) {
				this.onInstallConfigCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInstallConfigCompleted);
			}
			base.InvokeAsync(this.onBeginInstallConfigDelegate, new object[] {
						request}, this.onEndInstallConfigDelegate, this.onInstallConfigCompletedDelegate, userState);
		}
		
		public void UninstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request) {
			base.Channel.UninstallComponent(request);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginUninstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginUninstallComponent(request, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void EndUninstallComponent(System.IAsyncResult result) {
			base.Channel.EndUninstallComponent(result);
		}
		
		private System.IAsyncResult OnBeginUninstallComponent(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request = ((SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest)(inValues[0]));
			return this.BeginUninstallComponent(request, callback, asyncState);
		}
		
		private object[] OnEndUninstallComponent(System.IAsyncResult result) {
			this.EndUninstallComponent(result);
			return null;
		}
		
		private void OnUninstallComponentCompleted(object state) {
			if ((this.UninstallComponentCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.UninstallComponentCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void UninstallComponentAsync(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request) {
			this.UninstallComponentAsync(request, null);
		}
		
		public void UninstallComponentAsync(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request, object userState) {
			if ((this.onBeginUninstallComponentDelegate == null)) {
				this.onBeginUninstallComponentDelegate = new BeginOperationDelegate(this.OnBeginUninstallComponent);
			}
			if ((this.onEndUninstallComponentDelegate == null)) {
				this.onEndUninstallComponentDelegate = new EndOperationDelegate(this.OnEndUninstallComponent);
			}
			if ((this.onUninstallComponentCompletedDelegate == null)) {
				this.onUninstallComponentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUninstallComponentCompleted);
			}
			base.InvokeAsync(this.onBeginUninstallComponentDelegate, new object[] {
						request}, this.onEndUninstallComponentDelegate, this.onUninstallComponentCompletedDelegate, userState);
		}
		
		public void StartComponent(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request) {
			base.Channel.StartComponent(request);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginStartComponent(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginStartComponent(request, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void EndStartComponent(System.IAsyncResult result) {
			base.Channel.EndStartComponent(result);
		}
		
		private System.IAsyncResult OnBeginStartComponent(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request = ((SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest)(inValues[0]));
			return this.BeginStartComponent(request, callback, asyncState);
		}
		
		private object[] OnEndStartComponent(System.IAsyncResult result) {
			this.EndStartComponent(result);
			return null;
		}
		
		private void OnStartComponentCompleted(object state) {
			if ((this.StartComponentCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.StartComponentCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void StartComponentAsync(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request) {
			this.StartComponentAsync(request, null);
		}
		
		public void StartComponentAsync(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request, object userState) {
			if ((this.onBeginStartComponentDelegate == null)) {
				this.onBeginStartComponentDelegate = new BeginOperationDelegate(this.OnBeginStartComponent);
			}
			if ((this.onEndStartComponentDelegate == null)) {
				this.onEndStartComponentDelegate = new EndOperationDelegate(this.OnEndStartComponent);
			}
			if ((this.onStartComponentCompletedDelegate == null)) {
				this.onStartComponentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnStartComponentCompleted);
			}
			base.InvokeAsync(this.onBeginStartComponentDelegate, new object[] {
						request}, this.onEndStartComponentDelegate, this.onStartComponentCompletedDelegate, userState);
		}
		
		public void SendCommand(SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request) {
			base.Channel.SendCommand(request);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginSendCommand(SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginSendCommand(request, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void EndSendCommand(System.IAsyncResult result) {
			base.Channel.EndSendCommand(result);
		}
		
		private System.IAsyncResult OnBeginSendCommand(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request = ((SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest)(inValues[0]));
			return this.BeginSendCommand(request, callback, asyncState);
		}
		
		private object[] OnEndSendCommand(System.IAsyncResult result) {
			this.EndSendCommand(result);
			return null;
		}
		
		private void OnSendCommandCompleted(object state) {
			if ((this.SendCommandCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.SendCommandCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void SendCommandAsync(SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request) {
			this.SendCommandAsync(request, null);
		}
		
		public void SendCommandAsync(SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request, object userState) {
			if ((this.onBeginSendCommandDelegate == null)) {
				this.onBeginSendCommandDelegate = new BeginOperationDelegate(this.OnBeginSendCommand);
			}
			if ((this.onEndSendCommandDelegate == null)) {
				this.onEndSendCommandDelegate = new EndOperationDelegate(this.OnEndSendCommand);
			}
			if ((this.onSendCommandCompletedDelegate == null)) {
				this.onSendCommandCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendCommandCompleted);
			}
			base.InvokeAsync(this.onBeginSendCommandDelegate, new object[] {
						request}, this.onEndSendCommandDelegate, this.onSendCommandCompletedDelegate, userState);
		}
		
		public SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage CheckSetting(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request) {
			return base.Channel.CheckSetting(request);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginCheckSetting(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginCheckSetting(request, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage EndCheckSetting(System.IAsyncResult result) {
			return base.Channel.EndCheckSetting(result);
		}
		
		private System.IAsyncResult OnBeginCheckSetting(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request = ((SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest)(inValues[0]));
			return this.BeginCheckSetting(request, callback, asyncState);
		}
		
		private object[] OnEndCheckSetting(System.IAsyncResult result) {
			SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage retVal = this.EndCheckSetting(result);
			return new object[] {
					retVal};
		}
		
		private void OnCheckSettingCompleted(object state) {
			if ((this.CheckSettingCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.CheckSettingCompleted(this, new CheckSettingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void CheckSettingAsync(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request) {
			this.CheckSettingAsync(request, null);
		}
		
		public void CheckSettingAsync(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request, object userState) {
			if ((this.onBeginCheckSettingDelegate == null)) {
				this.onBeginCheckSettingDelegate = new BeginOperationDelegate(this.OnBeginCheckSetting);
			}
			if ((this.onEndCheckSettingDelegate == null)) {
				this.onEndCheckSettingDelegate = new EndOperationDelegate(this.OnEndCheckSetting);
			}
			if ((this.onCheckSettingCompletedDelegate == null)) {
				this.onCheckSettingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckSettingCompleted);
			}
			base.InvokeAsync(this.onBeginCheckSettingDelegate, new object[] {
						request}, this.onEndCheckSettingDelegate, this.onCheckSettingCompletedDelegate, userState);
		}
		
		public void SetOfflineSite(SELDANOR.Data.ConnectionData connectionData, System.Guid installationId, System.Collections.Generic.List<System.Guid> componentIds, bool toDelete) {
			base.Channel.SetOfflineSite(connectionData, installationId, componentIds, toDelete);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginSetOfflineSite(SELDANOR.Data.ConnectionData connectionData, System.Guid installationId, System.Collections.Generic.List<System.Guid> componentIds, bool toDelete, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginSetOfflineSite(connectionData, installationId, componentIds, toDelete, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void EndSetOfflineSite(System.IAsyncResult result) {
			base.Channel.EndSetOfflineSite(result);
		}
		
		private System.IAsyncResult OnBeginSetOfflineSite(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Data.ConnectionData connectionData = ((SELDANOR.Data.ConnectionData)(inValues[0]));
			System.Guid installationId = ((System.Guid)(inValues[1]));
			System.Collections.Generic.List<System.Guid> componentIds = ((System.Collections.Generic.List<System.Guid>)(inValues[2]));
			bool toDelete = ((bool)(inValues[3]));
			return this.BeginSetOfflineSite(connectionData, installationId, componentIds, toDelete, callback, asyncState);
		}
		
		private object[] OnEndSetOfflineSite(System.IAsyncResult result) {
			this.EndSetOfflineSite(result);
			return null;
		}
		
		private void OnSetOfflineSiteCompleted(object state) {
			if ((this.SetOfflineSiteCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.SetOfflineSiteCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void SetOfflineSiteAsync(SELDANOR.Data.ConnectionData connectionData, System.Guid installationId, System.Collections.Generic.List<System.Guid> componentIds, bool toDelete) {
			this.SetOfflineSiteAsync(connectionData, installationId, componentIds, toDelete, null);
		}
		
		public void SetOfflineSiteAsync(SELDANOR.Data.ConnectionData connectionData, System.Guid installationId, System.Collections.Generic.List<System.Guid> componentIds, bool toDelete, object userState) {
			if ((this.onBeginSetOfflineSiteDelegate == null)) {
				this.onBeginSetOfflineSiteDelegate = new BeginOperationDelegate(this.OnBeginSetOfflineSite);
			}
			if ((this.onEndSetOfflineSiteDelegate == null)) {
				this.onEndSetOfflineSiteDelegate = new EndOperationDelegate(this.OnEndSetOfflineSite);
			}
			if ((this.onSetOfflineSiteCompletedDelegate == null)) {
				this.onSetOfflineSiteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSetOfflineSiteCompleted);
			}
			base.InvokeAsync(this.onBeginSetOfflineSiteDelegate, new object[] {
						connectionData,
						installationId,
						componentIds,
						toDelete}, this.onEndSetOfflineSiteDelegate, this.onSetOfflineSiteCompletedDelegate, userState);
		}
		
		public bool RestoreDatabase(SELDANOR.Data.ConnectionData connectionData, string databaseName, string fileName) {
			return base.Channel.RestoreDatabase(connectionData, databaseName, fileName);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public System.IAsyncResult BeginRestoreDatabase(SELDANOR.Data.ConnectionData connectionData, string databaseName, string fileName, System.AsyncCallback callback, object asyncState) {
			return base.Channel.BeginRestoreDatabase(connectionData, databaseName, fileName, callback, asyncState);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		public bool EndRestoreDatabase(System.IAsyncResult result) {
			return base.Channel.EndRestoreDatabase(result);
		}
		
		private System.IAsyncResult OnBeginRestoreDatabase(object[] inValues, System.AsyncCallback callback, object asyncState) {
			SELDANOR.Data.ConnectionData connectionData = ((SELDANOR.Data.ConnectionData)(inValues[0]));
			string databaseName = ((string)(inValues[1]));
			string fileName = ((string)(inValues[2]));
			return this.BeginRestoreDatabase(connectionData, databaseName, fileName, callback, asyncState);
		}
		
		private object[] OnEndRestoreDatabase(System.IAsyncResult result) {
			bool retVal = this.EndRestoreDatabase(result);
			return new object[] {
					retVal};
		}
		
		private void OnRestoreDatabaseCompleted(object state) {
			if ((this.RestoreDatabaseCompleted != null)) {
				InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
				this.RestoreDatabaseCompleted(this, new RestoreDatabaseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
			}
		}
		
		public void RestoreDatabaseAsync(SELDANOR.Data.ConnectionData connectionData, string databaseName, string fileName) {
			this.RestoreDatabaseAsync(connectionData, databaseName, fileName, null);
		}
		
		public void RestoreDatabaseAsync(SELDANOR.Data.ConnectionData connectionData, string databaseName, string fileName, object userState) {
			if ((this.onBeginRestoreDatabaseDelegate == null)) {
				this.onBeginRestoreDatabaseDelegate = new BeginOperationDelegate(this.OnBeginRestoreDatabase);
			}
			if ((this.onEndRestoreDatabaseDelegate == null)) {
				this.onEndRestoreDatabaseDelegate = new EndOperationDelegate(this.OnEndRestoreDatabase);
			}
			if ((this.onRestoreDatabaseCompletedDelegate == null)) {
				this.onRestoreDatabaseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRestoreDatabaseCompleted);
			}
			base.InvokeAsync(this.onBeginRestoreDatabaseDelegate, new object[] {
						connectionData,
						databaseName,
						fileName}, this.onEndRestoreDatabaseDelegate, this.onRestoreDatabaseCompletedDelegate, userState);
		}
	}
}
