namespace UpdateManager.ApplicationUpdateService {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    /// <remarks/>
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://www.dramevan.kz/ApplicationUpdateService")]
    public partial class Service : SoapHttpClientProtocol {
        private const string Ns = "http://www.dramevan.kz/ApplicationUpdateService";

        public Service() {
            this.Url = global::UpdateManager.Properties.Settings.Default.UpdateManager_ApplicationUpdateService_Service;
        }

        public event GetUpdateVersionCompletedEventHandler GetUpdateVersionCompleted;
        public event GetUpdateInfoCompletedEventHandler GetUpdateInfoCompleted;
        public event GetFileListCompletedEventHandler GetFileListCompleted;
        public event GetFileUrlCompletedEventHandler GetFileUrlCompleted;

        [SoapDocumentMethod(Ns + "/GetUpdateVersion", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public string GetUpdateVersion(string applicationName) {
            return (string)this.Invoke("GetUpdateVersion", new object[] { applicationName })[0];
        }

        [SoapDocumentMethod(Ns + "/GetUpdateInfo", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public string GetUpdateInfo(string applicationName) {
            return (string)this.Invoke("GetUpdateInfo", new object[] { applicationName })[0];
        }

        [SoapDocumentMethod(Ns + "/GetFileList", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public UpdateFileInfo[] GetFileList(string applicationName) {
            return (UpdateFileInfo[])this.Invoke("GetFileList", new object[] { applicationName })[0];
        }

        [SoapDocumentMethod(Ns + "/GetFileUrl", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public string GetFileUrl(string fileID) {
            return (string)this.Invoke("GetFileUrl", new object[] { fileID })[0];
        }

        public void GetUpdateVersionAsync(string applicationName, object userState = null) {
            this.InvokeAsync("GetUpdateVersion", new object[] { applicationName }, a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (GetUpdateVersionCompleted != null) GetUpdateVersionCompleted(this, new GetUpdateVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); }, userState);
        }

        public void GetUpdateInfoAsync(string applicationName, object userState = null) {
            this.InvokeAsync("GetUpdateInfo", new object[] { applicationName }, a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (GetUpdateInfoCompleted != null) GetUpdateInfoCompleted(this, new GetUpdateInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); }, userState);
        }

        public void GetFileListAsync(string applicationName, object userState = null) {
            this.InvokeAsync("GetFileList", new object[] { applicationName }, a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (GetFileListCompleted != null) GetFileListCompleted(this, new GetFileListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); }, userState);
        }

        public void GetFileUrlAsync(string fileID, object userState = null) {
            this.InvokeAsync("GetFileUrl", new object[] { fileID }, a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (GetFileUrlCompleted != null) GetFileUrlCompleted(this, new GetFileUrlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); }, userState);
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.dramevan.kz/ApplicationUpdateService")]
    public partial class UpdateFileInfo {
        public int FileID { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
        public long Hash { get; set; }
        public FileOverrideMode OverrideMode { get; set; }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.dramevan.kz/ApplicationUpdateService")]
    public enum FileOverrideMode {
        
        /// <remarks/>
        Always,
        
        /// <remarks/>
        HashMismatch,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetFileListCompletedEventHandler(object sender, GetFileListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetFileUrlCompletedEventHandler(object sender, GetFileUrlCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetUpdateInfoCompletedEventHandler(object sender, GetUpdateInfoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetUpdateVersionCompletedEventHandler(object sender, GetUpdateVersionCompletedEventArgs e);

    public partial class GetFileListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetFileListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UpdateFileInfo[] Result { get { this.RaiseExceptionIfNecessary(); return (UpdateFileInfo[])this.results[0]; } }
    }

    public partial class GetFileUrlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetFileUrlCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return (string)this.results[0]; } }
    }

    public partial class GetUpdateInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetUpdateInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return (string)this.results[0]; } }
    }

    public partial class GetUpdateVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetUpdateVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return (string)this.results[0]; } }
    }
}
