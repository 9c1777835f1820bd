/*
 * Wraps a native licensing client in a managed class. The constructor converts the configuration
 * and creates the client. Each public call marshals its arguments, calls the client, checks the
 * result with check and converts it back through the shared converter. Queries keep their feature
 * in a field that the next query or disposal frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using msclr.interop;

namespace PELRAVEL
{
	public partial class CommonClientLicensingInterface : IDisposable
	{
		/// <summary>
		/// Native client handle, created in the constructor and destroyed in ReleaseResources.
		/// </summary>
		private unsafe CLL.CommonClientLicensingInterface* commonClientLicensingInterface;

		private CLLConverter converter;

		private unsafe CLL.ConfigInfo* configInfo;

		private unsafe CLL.DeviceInfo* deviceInfo;

		private unsafe CLL.FeatureInfo* featInfo;

		private GetEntitlementResponse getEntitlementResponse;

		private QueryFeatureResponse queryResponse;

		private string hostId;

		private ICollection<Entry> deviceIdList;

		public unsafe CommonClientLicensingInterface(ConfigInfo cfg)
		{
			converter = new CLLConverter();
			// The native configuration is kept in a field so that ReleaseResources can free it
			// after the client built from it is destroyed.
			configInfo = converter.convertCLL(cfg);
			commonClientLicensingInterface = CLL.createCLL(configInfo);
		}

		/// <summary>
		/// Returns a native response, or throws the native library's last error when it gives none.
		/// </summary>
		private unsafe T* check<T>(T* response) where T : unmanaged
		{
			// A null result is the native sign of failure, so the code and text of the client's
			// last error become the exception.
			if (response == null)
			{
				ErrorInfo error = converter.convertCLR(CLL.getLastError(commonClientLicensingInterface));
				throw new ExternalException(error.errorString, error.errorCode);
			}
			return response;
		}

		/// <summary>
		/// Replaces the feature kept for the native queries, freeing the earlier one.
		/// </summary>
		private unsafe void setFeature(FeatureInfo featureInfo)
		{
			// The earlier feature is freed before it is replaced, so at most one native feature is
			// held at a time.
			if (featInfo != null)
			{
				CLL.freeFeatureInfo(featInfo, 1u);
			}
			featInfo = converter.convertCLL(featureInfo);
		}

		private unsafe void ReleaseResources()
		{
			if (configInfo != null)
			{
				CLL.freeConfigInfo(configInfo);
				CLL.delete(configInfo);
			}
			if (deviceInfo != null)
			{
				CLL.freeDeviceInfo(deviceInfo);
				CLL.delete(deviceInfo);
			}
			if (featInfo != null)
			{
				CLL.freeFeatureInfo(featInfo, 1u);
			}
			// The client is destroyed after its structures are freed and before the converter is
			// disposed.
			CLL.destroyCLL(commonClientLicensingInterface);
			converter.Dispose();
		}

		public unsafe GetEntitlementResponse getEntitlementDetails(string entitlementId, int batchSize)
		{
			using (marshal_context context = new marshal_context())
			{
				char* id;
				// string_node writes a native copy of entitlementId to id and registers it for
				// release when the context is disposed, so id is valid only inside this block.
				context._clean_up_list.AddLast(new string_node(&id, entitlementId));
				getEntitlementResponse = converter.convertCLR(check(CLL.getEntitlementDetails(commonClientLicensingInterface, id, batchSize)));
				return getEntitlementResponse;
			}
		}

		public unsafe ICollection<Entry> getDevicesQuery(string activationId, string deviceId, int batchSize)
		{
			using (marshal_context context = new marshal_context())
			{
				char* activation;
				char* device;
				context._clean_up_list.AddLast(new string_node(&activation, activationId));
				context._clean_up_list.AddLast(new string_node(&device, deviceId));
				uint size;
				// The native call stores the entry count in size, and the converter uses that
				// count to read the returned list.
				deviceIdList = converter.convertCLR(check(CLL.getDevicesQuery(commonClientLicensingInterface, activation, device, batchSize, &size)), size);
				return deviceIdList;
			}
		}

		public unsafe DeviceResponse activateDevice(DeviceRequest devRequest, int requestType)
		{
			// requestType is passed through unchanged; refreshDevice uses 0.
			return converter.convertCLR(check(CLL.activateDevice(commonClientLicensingInterface, converter.convertCLL(devRequest), requestType)));
		}

		public unsafe QueryFeatureResponse queryFeaturesFromFNEServer(FeatureInfo featureInfo, bool fromServer)
		{
			setFeature(featureInfo);
			queryResponse = converter.convertCLR(check(CLL.queryFeaturesFromFNEServer(commonClientLicensingInterface, featInfo, fromServer)));
			return queryResponse;
		}

		public unsafe QueryFeatureResponse queryFeaturesFromFile(string filePath, FeatureInfo featureInfo, bool fromServer)
		{
			using (marshal_context context = new marshal_context())
			{
				char* path;
				context._clean_up_list.AddLast(new string_node(&path, filePath));
				setFeature(featureInfo);
				queryResponse = converter.convertCLR(check(CLL.queryFeaturesFromFile(commonClientLicensingInterface, path, featInfo, fromServer)));
				return queryResponse;
			}
		}

		public GetEntitlementResponse getEntitlementDetails(string entitlementId)
		{
			// Default batch size of 2000.
			return getEntitlementDetails(entitlementId, 2000);
		}

		public DeviceResponse refreshDevice(DeviceRequest devRequest)
		{
			return activateDevice(devRequest, 0);
		}

		public QueryFeatureResponse queryFeaturesFromFNEServer(FeatureInfo featureInfo)
		{
			return queryFeaturesFromFNEServer(featureInfo, true);
		}

		public ICollection<Entry> getDevicesQuery(string activationId, string deviceId)
		{
			// Default batch size of 500.
			return getDevicesQuery(activationId, deviceId, 500);
		}

		public QueryFeatureResponse queryFeaturesFromFile(string filePath, FeatureInfo featureInfo)
		{
			return queryFeaturesFromFile(filePath, featureInfo, false);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Native resources are freed only when disposing is true; a call with false frees
			// nothing.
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
