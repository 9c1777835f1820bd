using System;

namespace PELRAVEL
{
    public partial class CLLConverter : IDisposable
    {
        /// <summary>
        /// Native pointers kept alongside the managed results; they are freed outside these
        /// methods.
        /// </summary>
        private unsafe CLL.DeviceInfo* deviceInfo;
        private unsafe CLL.AcquireLicenseResponse* acqLicenseResponse;
        private unsafe CLL.FeatureInfoCount* featInfoCount;
        private unsafe CLL.DeviceRequest* devRequest;
        private unsafe CLL.DeviceCapabilityResponse* deviceCapabilityResponse;

        // Managed structure to handle the response.
        private ConfigInfo cfgInfo;
        private GetEntitlementResponse getEntitlementResponse;
        private DeviceResponse deviceResponse;
        private QueryFeatureResponse queryResponse;
        private AcquireLicenseResponse acquireLicenseResponse;
        private StatusResponse statusResponse;
        private DeviceInfo devInfo;
        private ErrorInfo errorInfo;
        private FeatureInfoCount featureInfoCount;
        private string hostId;
        private DeviceCapabilityResponse devCapabilityResponse;

        /// <summary>
        /// Reads only the first byte of the native response; any nonzero byte counts as true.
        /// </summary>
        public unsafe StatusResponse convertCLR(CLL.StatusResponse* stResponse)
        {
            // Replaces the cached response on every call, so an earlier return value is no longer
            // the one held here.
            statusResponse = new StatusResponse(*(byte*)stResponse != 0);
            return statusResponse;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup runs only on explicit disposal; there is no finalizer path.
                ou();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
