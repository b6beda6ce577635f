using System;
using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Magellano.CloudingService
{
    /// <summary>
    /// Client of the cloud web service (service.asmx) that keeps the users' selections, in the
    /// shape of a generated SOAP client: each operation synchronous and as *Async with its
    /// *Completed event.
    /// </summary>
    [WebServiceBinding(Name = "magCloudSoap", Namespace = "http://tempuri.org/")]
    public class magCloud : SoapHttpClientProtocol
    {
        /// <summary>
        /// The service address comes from the application settings, so changing that setting
        /// redirects every call.
        /// </summary>
        public magCloud()
        {
            Url = global::Magellano.Properties.Settings.Default.Magellano_CloudingService_magCloud;
        }

        /// <summary>
        /// Raised once for each AddSelectionAsync call, on the synchronization context that
        /// InvokeAsync captured when the call was started.
        /// </summary>
        public event AddSelectionCompletedEventHandler AddSelectionCompleted;

        /// <summary>
        /// The SOAP action and namespaces must match the service's. Invoke serializes the array by
        /// position, so its order must follow the method's parameters.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/AddSelection", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public int AddSelection(string email, string password, string version, string subType, string unitCode, string catalog, string commercialCode, string description, string data) => (int)Invoke("AddSelection", new object[] { email, password, version, subType, unitCode, catalog, commercialCode, description, data })[0];

        /// <summary>
        /// With a null user state, the call can be told apart from other pending calls only by its
        /// callback, and it cannot be cancelled individually.
        /// </summary>
        public void AddSelectionAsync(string email, string password, string version, string subType, string unitCode, string catalog, string commercialCode, string description, string data) => AddSelectionAsync(email, password, version, subType, unitCode, catalog, commercialCode, description, data, null);

        /// <summary>
        /// The results and error are captured here without being checked; the event args defer any
        /// exception until Result is read.
        /// </summary>
        public void AddSelectionAsync(string email, string password, string version, string subType, string unitCode, string catalog, string commercialCode, string description, string data, object userState) =>
            InvokeAsync("AddSelection", new object[] { email, password, version, subType, unitCode, catalog, commercialCode, description, data }, arg => AddSelectionCompleted?.Invoke(this, new AddSelectionCompletedEventArgs(Results(arg), ((InvokeCompletedEventArgs)arg).Error, ((InvokeCompletedEventArgs)arg).Cancelled, userState)), userState);

        public event GetAvailableSelectionsCompletedEventHandler GetAvailableSelectionsCompleted;

        [SoapDocumentMethod("http://tempuri.org/GetAvailableSelections", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public string GetAvailableSelections(string email, string password) => (string)Invoke("GetAvailableSelections", new object[] { email, password })[0];

        public void GetAvailableSelectionsAsync(string email, string password) => GetAvailableSelectionsAsync(email, password, null);

        public void GetAvailableSelectionsAsync(string email, string password, object userState) =>
            InvokeAsync("GetAvailableSelections", new object[] { email, password }, arg => GetAvailableSelectionsCompleted?.Invoke(this, new GetAvailableSelectionsCompletedEventArgs(Results(arg), ((InvokeCompletedEventArgs)arg).Error, ((InvokeCompletedEventArgs)arg).Cancelled, userState)), userState);

        public event GetSelectionCompletedEventHandler GetSelectionCompleted;

        [SoapDocumentMethod("http://tempuri.org/GetSelection", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public string GetSelection(string email, string password, int id) => (string)Invoke("GetSelection", new object[] { email, password, id })[0];

        public void GetSelectionAsync(string email, string password, int id) => GetSelectionAsync(email, password, id, null);

        public void GetSelectionAsync(string email, string password, int id, object userState) =>
            InvokeAsync("GetSelection", new object[] { email, password, id }, arg => GetSelectionCompleted?.Invoke(this, new GetSelectionCompletedEventArgs(Results(arg), ((InvokeCompletedEventArgs)arg).Error, ((InvokeCompletedEventArgs)arg).Cancelled, userState)), userState);

        public event DeleteSelectionCompletedEventHandler DeleteSelectionCompleted;

        [SoapDocumentMethod("http://tempuri.org/DeleteSelection", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public bool DeleteSelection(string email, string password, int id) => (bool)Invoke("DeleteSelection", new object[] { email, password, id })[0];

        public void DeleteSelectionAsync(string email, string password, int id) => DeleteSelectionAsync(email, password, id, null);

        public void DeleteSelectionAsync(string email, string password, int id, object userState) =>
            InvokeAsync("DeleteSelection", new object[] { email, password, id }, arg => DeleteSelectionCompleted?.Invoke(this, new DeleteSelectionCompletedEventArgs(Results(arg), ((InvokeCompletedEventArgs)arg).Error, ((InvokeCompletedEventArgs)arg).Cancelled, userState)), userState);

        public event GetSelectionsNumberCompletedEventHandler GetSelectionsNumberCompleted;

        [SoapDocumentMethod("http://tempuri.org/GetSelectionsNumber", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public int GetSelectionsNumber(string email, string password) => (int)Invoke("GetSelectionsNumber", new object[] { email, password })[0];

        public void GetSelectionsNumberAsync(string email, string password) => GetSelectionsNumberAsync(email, password, null);

        public void GetSelectionsNumberAsync(string email, string password, object userState) =>
            InvokeAsync("GetSelectionsNumber", new object[] { email, password }, arg => GetSelectionsNumberCompleted?.Invoke(this, new GetSelectionsNumberCompletedEventArgs(Results(arg), ((InvokeCompletedEventArgs)arg).Error, ((InvokeCompletedEventArgs)arg).Cancelled, userState)), userState);

        public event GetMaximumSpaceCompletedEventHandler GetMaximumSpaceCompleted;

        [SoapDocumentMethod("http://tempuri.org/GetMaximumSpace", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public long GetMaximumSpace(string email, string password) => (long)Invoke("GetMaximumSpace", new object[] { email, password })[0];

        public void GetMaximumSpaceAsync(string email, string password) => GetMaximumSpaceAsync(email, password, null);

        public void GetMaximumSpaceAsync(string email, string password, object userState) =>
            InvokeAsync("GetMaximumSpace", new object[] { email, password }, arg => GetMaximumSpaceCompleted?.Invoke(this, new GetMaximumSpaceCompletedEventArgs(Results(arg), ((InvokeCompletedEventArgs)arg).Error, ((InvokeCompletedEventArgs)arg).Cancelled, userState)), userState);

        /// <summary>
        /// The base CancelAsync is protected; this hides it so callers can cancel a pending call by
        /// its user state. The call's Completed event then reports Cancelled.
        /// </summary>
        public new void CancelAsync(object userState) => base.CancelAsync(userState);

        /// <summary>
        /// Shared by every completion callback; it assumes the callback argument is always an
        /// InvokeCompletedEventArgs.
        /// </summary>
        static object[] Results(object arg) => ((InvokeCompletedEventArgs)arg).Results;
    }

    /// <summary>
    /// Completion data of AddSelectionAsync; the same pattern repeats for each operation below.
    /// </summary>
    public class AddSelectionCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal AddSelectionCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Throws if the call failed or was cancelled, so read Error and Cancelled before Result.
        /// </summary>
        public int Result { get { RaiseExceptionIfNecessary(); return (int)results[0]; } }
    }

    public class GetAvailableSelectionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal GetAvailableSelectionsCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    public class GetSelectionCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal GetSelectionCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    public class DeleteSelectionCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal DeleteSelectionCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.results = results; }
        public bool Result { get { RaiseExceptionIfNecessary(); return (bool)results[0]; } }
    }

    public class GetSelectionsNumberCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal GetSelectionsNumberCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.results = results; }
        public int Result { get { RaiseExceptionIfNecessary(); return (int)results[0]; } }
    }

    public class GetMaximumSpaceCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal GetMaximumSpaceCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { this.results = results; }
        public long Result { get { RaiseExceptionIfNecessary(); return (long)results[0]; } }
    }
}
