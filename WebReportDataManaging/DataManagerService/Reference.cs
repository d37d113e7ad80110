/*
 * A SOAP client for a data manager web service. Each method passes its arguments in order to
 * SoapHttpClientProtocol.Invoke under the operation name, then casts the first element of the
 * returned array to its result type. The endpoint comes from application settings, and the second
 * constructor swaps in a URL from load parameters.
 */
namespace WebReportDataManaging.DataManagerService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    /// <remarks/>
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://tempuri.org/")]
    public partial class Service : SoapHttpClientProtocol, IDataManagerService {
        /// <summary>
        /// Used both as the SOAP action prefix and as the request and response element namespace,
        /// so it must match what the service declares.
        /// </summary>
        private const string Ns = "http://tempuri.org/";

        public Service() {
            this.Url = global::WebReportDataManaging.Properties.Settings.Default.WebReportDataManaging_DataManagerService_Service;
        }

        /// <summary>
        /// Chains to the default constructor first, so a null or empty WebServiceUrl keeps the
        /// settings URL.
        /// </summary>
        public Service(WebReportLoadParameters parameters) : this() {
            if (!string.IsNullOrEmpty(parameters.WebServiceUrl)) this.Url = parameters.WebServiceUrl;
        }

        [SoapDocumentMethod(Ns + "GetStreamData", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public byte[] GetStreamData(string pluginId, int reportId, int dataManagerId, string streamId) {
            // Invoke returns the response values as an array with the return value at index 0, and
            // the argument order must match the service's parameter order.
            return (byte[])this.Invoke("GetStreamData", new object[] { pluginId, reportId, dataManagerId, streamId })[0];
        }

        [SoapDocumentMethod(Ns + "StreamAllocated", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public bool StreamAllocated(string pluginId, int reportId, int dataManagerId, string streamId) {
            return (bool)this.Invoke("StreamAllocated", new object[] { pluginId, reportId, dataManagerId, streamId })[0];
        }

        [SoapDocumentMethod(Ns + "GetAllocatedStreamIds", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public string[] GetAllocatedStreamIds(string pluginId, int reportId, int dataManagerId) {
            return (string[])this.Invoke("GetAllocatedStreamIds", new object[] { pluginId, reportId, dataManagerId })[0];
        }

        [SoapDocumentMethod(Ns + "GetChildDataManagerId", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public int GetChildDataManagerId(string pluginId, int reportId, int dataManagerId, string identifier) {
            return (int)this.Invoke("GetChildDataManagerId", new object[] { pluginId, reportId, dataManagerId, identifier })[0];
        }

        [SoapDocumentMethod(Ns + "GetChildDataManagerIdentifiers", RequestNamespace=Ns, ResponseNamespace=Ns)]
        public string[] GetChildDataManagerIdentifiers(string pluginId, int reportId, int dataManagerId) {
            return (string[])this.Invoke("GetChildDataManagerIdentifiers", new object[] { pluginId, reportId, dataManagerId })[0];
        }
    }
}
