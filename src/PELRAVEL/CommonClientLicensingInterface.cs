using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PELRAVEL
{
	public partial class CommonClientLicensingInterface : IDisposable
	{
		private unsafe CLL.CommonClientLicensingInterface* commonClientLicensingInterface;

		private CLLConverter converter;

		private unsafe CLL.ConfigInfo* configInfo;

		private unsafe CLL.DeviceInfo* deviceInfo;

		private unsafe CLL.FeatureInfo* featInfo;

		private GetEntitlementResponse getEntitlementResponse;

		private QueryFeatureResponse queryResponse;

		private string hostId;

		private ICollection<Entry> deviceIdList;

		private unsafe void ReleaseResources()
		{
			if (configInfo != null)
			{
				// The struct's contents are freed before the struct itself is deleted, while the
				// pointer still refers to live memory.
				CLL.freeConfigInfo(configInfo);
				CLL.delete((void*)configInfo);
			}
			if (deviceInfo != null)
			{
				CLL.freeDeviceInfo(deviceInfo);
				CLL.delete((void*)deviceInfo);
			}
			if (featInfo != null)
			{
				CLL.freeFeatureInfo(featInfo, 1u);
			}
			// Runs unconditionally, after the per-field releases.
			CLL.destroyCLL(commonClientLicensingInterface);
			((IDisposable)converter).Dispose();
		}

		public GetEntitlementResponse getEntitlementDetails(string entitlementId)
		{
			return getEntitlementDetails(entitlementId, 2000);
		}

		public DeviceResponse refreshDevice(DeviceRequest devRequest)
		{
			// Refresh reuses the activation path, passing 0.
			return activateDevice(devRequest, 0);
		}

		public QueryFeatureResponse queryFeaturesFromFNEServer(FeatureInfo featureInfo)
		{
			return queryFeaturesFromFNEServer(featureInfo, true);
		}

		public ICollection<Entry> getDevicesQuery(string activationId, string deviceId)
		{
			return getDevicesQuery(activationId, deviceId, 500);
		}

		public QueryFeatureResponse queryFeaturesFromFile(string filePath, FeatureInfo featureInfo)
		{
			return queryFeaturesFromFile(filePath, featureInfo, false);
		}

		/// <summary>
		/// Native data is released only when disposing is true, so a call with false frees nothing
		/// and the explicit Dispose call is the only release path.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
