/*
 * Translates between the managed data classes and native CLL structures in both directions. The
 * convertCLL overloads copy managed objects into CoTaskMem blocks, store strings as UTF-16 copies
 * made by chars, and return raw pointers. The convertCLR overloads walk native structures, reading
 * strings through str and element counts from the native size fields, and build new managed
 * objects. Each convertCLR result is also stored in a matching field, so those fields hold the
 * most recent conversion. Only the device request pointer is kept across calls: a new
 * convertCLL(DeviceRequest) or Dispose releases the previous one through ou.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PELRAVEL
{
    public partial class CLLConverter : IDisposable
    {
        private unsafe CLL.DeviceInfo* deviceInfo;
        private unsafe CLL.AcquireLicenseResponse* acqLicenseResponse;
        private unsafe CLL.FeatureInfoCount* featInfoCount;
        private unsafe CLL.DeviceRequest* devRequest;
        private unsafe CLL.DeviceCapabilityResponse* deviceCapabilityResponse;

        // Managed structure to handle the response.
        private ConfigInfo cfgInfo;
        /// <summary>
        /// Each of these fields is overwritten by the convertCLR overload that produces its type,
        /// so after a call it holds the same object that the call returned.
        /// </summary>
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

        public unsafe StatusResponse convertCLR(CLL.StatusResponse* stResponse)
        {
            // Only the first byte of the native struct is read, and any nonzero byte becomes true:
            // 0x01 gives true and 0x00 gives false. The bool is boxed into the ValueType status
            // field.
            statusResponse = new StatusResponse(*(byte*)stResponse != 0);
            return statusResponse;
        }

        public unsafe CLL.ConfigInfo* convertCLL(ConfigInfo cfg)
        {
            // The managed config is kept in cfgInfo, but the native block is returned to the
            // caller and is not stored in any field.
            cfgInfo = cfg;
            CLL.ConfigInfo* native = alloc<CLL.ConfigInfo>(1);
            // Only the four server and credential strings are written into the native struct. Each
            // one is a separate CoTaskMem copy, and a null managed string gives a null pointer.
            native->fnoServerURL = chars(cfg.fnoServerURL);
            native->fneServerURL = chars(cfg.fneServerURL);
            native->fnoUserName = chars(cfg.fnoUserName);
            native->fnoPassword = chars(cfg.fnoPassword);
            return native;
        }

        public unsafe CLL.FeatureInfo* convertCLL(FeatureInfo featureInfo)
        {
            // convertFeature builds the struct by value, and the result is then copied into a
            // newly allocated one-element block.
            CLL.FeatureInfo* native = alloc<CLL.FeatureInfo>(1);
            *native = convertFeature(featureInfo);
            return native;
        }

        /// <summary>
        /// The request is kept in devRequest until the next request or disposal frees it.
        /// </summary>
        public unsafe CLL.DeviceRequest* convertCLL(DeviceRequest request)
        {
            // The previously held request is released first, because devRequest is about to be
            // overwritten with the new allocation.
            ou();
            devRequest = alloc<CLL.DeviceRequest>(1);
            devRequest->deviceInfo = alloc<CLL.DeviceInfo>(1);
            devRequest->deviceInfo->deviceId = chars(request.deviceInfo.deviceId);
            devRequest->deviceInfo->deviceType = chars(request.deviceInfo.deviceType);
            devRequest->deviceInfo->deviceAlias = chars(request.deviceInfo.deviceAlias);
            // Each native list size is taken from the managed collection's Count, so a null
            // collection throws NullReferenceException here.
            devRequest->activationInfoListSize = (uint)request.activationInfoList.Count;
            devRequest->activationInfoList = alloc<CLL.ActivationInfo>(request.activationInfoList.Count);
            int i = 0;
            // The shared index i walks the native array in the collection's enumeration order.
            // With two activations, for example, entries 0 and 1 are filled and the size is 2.
            foreach (ActivationInfo activation in request.activationInfoList)
            {
                devRequest->activationInfoList[i].activationId = chars(activation.activationId);
                devRequest->activationInfoList[i++].activationCount = activation.activationCount;
            }
            devRequest->featureInfoCountListSize = (uint)request.featureInfoCountList.Count;
            devRequest->featureInfoCountList = alloc<CLL.FeatureInfoCount>(request.featureInfoCountList.Count);
            i = 0;
            foreach (FeatureInfoCount feature in request.featureInfoCountList)
            {
                devRequest->featureInfoCountList[i].featureInfo = convertFeature(feature.featureInfo);
                devRequest->featureInfoCountList[i++].count = feature.count;
            }
            // The vendor dictionary becomes two parallel pointer arrays of equal length. keys[i]
            // and values[i] come from the same pair, in the dictionary's enumeration order.
            devRequest->vendorDictionary.size = (uint)request.vendorDictionary.Count;
            devRequest->vendorDictionary.keys = (char**)Marshal.AllocCoTaskMem(sizeof(char*) * request.vendorDictionary.Count);
            devRequest->vendorDictionary.values = (char**)Marshal.AllocCoTaskMem(sizeof(char*) * request.vendorDictionary.Count);
            i = 0;
            foreach (KeyValuePair<string, string> pair in request.vendorDictionary)
            {
                devRequest->vendorDictionary.keys[i] = chars(pair.Key);
                devRequest->vendorDictionary.values[i++] = chars(pair.Value);
            }
            return devRequest;
        }

        public unsafe ErrorInfo convertCLR(CLL.ErrorInfo* error)
        {
            // The address of errorCode is passed, and the ErrorInfo constructor dereferences it to
            // copy the int.
            errorInfo = new ErrorInfo(&error->errorCode, str(error->errorString));
            return errorInfo;
        }

        public unsafe DeviceInfo convertCLR(CLL.DeviceInfo* info)
        {
            // Each native string pointer is turned into a managed string by str. A null pointer
            // gives a null string.
            devInfo = new DeviceInfo(str(info->deviceId), str(info->deviceType), str(info->deviceAlias));
            return devInfo;
        }

        public unsafe DeviceResponse convertCLR(CLL.DeviceResponse* response)
        {
            // deviceInfo is embedded in the native response, so its address is taken and the
            // DeviceInfo overload converts it, which also updates devInfo.
            deviceResponse = new DeviceResponse(convertCLR(&response->deviceInfo));
            deviceResponse.dictionary = convertCLR(response->dictionary);
            return deviceResponse;
        }

        public unsafe GetEntitlementResponse convertCLR(CLL.GetEntitlementResponse* response)
        {
            List<EntitlementResponse> entitlements = new List<EntitlementResponse>();
            // The loops are three levels deep: entitlements, then their line items, then each
            // item's products. Each loop is bounded by the size field the native struct stores
            // next to its array.
            for (uint i = 0; i < response->entitlementResponseListSize; i++)
            {
                CLL.EntitlementResponse* entitlement = &response->entitlementResponseList[i];
                List<LineItem> lineItems = new List<LineItem>();
                for (uint j = 0; j < entitlement->lineItemListSize; j++)
                {
                    CLL.LineItem* item = &entitlement->lineItemList[j];
                    // Both counts are passed by address and copied by the LineItem constructor.
                    LineItem lineItem = new LineItem(str(item->activationId), str(item->expirationDate), item->isPermanent, item->isTrustedType, &item->availableCount, &item->totalCount, str(item->durationTime));
                    // Products and the dictionary are not set by the constructor, so they are
                    // filled in here. Each item gets its own new list.
                    lineItem.productInfoList = new List<ProductInfo>();
                    for (uint k = 0; k < item->productInfoListSize; k++)
                        lineItem.productInfoList.Add(new ProductInfo(str(item->productInfoList[k].productName), str(item->productInfoList[k].productVersion)));
                    lineItem.dictionary = convertCLR(item->dictionary);
                    lineItems.Add(lineItem);
                }
                entitlements.Add(new EntitlementResponse(str(entitlement->entitlementId), lineItems));
            }
            getEntitlementResponse = new GetEntitlementResponse(entitlements);
            return getEntitlementResponse;
        }

        public unsafe QueryFeatureResponse convertCLR(CLL.QueryFeatureResponse* response)
        {
            List<FeatureProperties> features = new List<FeatureProperties>();
            for (uint i = 0; i < response->featurePropertiesListSize; i++)
            {
                CLL.FeatureProperties* properties = &response->featurePropertiesList[i];
                CLL.FeatureInfo* feature = &properties->featureInfoCount.featureInfo;
                // The featureInfoCount field is replaced on every iteration. After the loop it
                // holds the last feature, or the previous value if the list is empty.
                featureInfoCount = new FeatureInfoCount(new FeatureInfo(str(feature->featureName), str(feature->featureVersion)), properties->featureInfoCount.count);
                features.Add(new FeatureProperties(str(properties->expirationDate), featureInfoCount, str(properties->vendorString), properties->isPermanent, properties->isUnlimited, str(properties->hostIDString), str(properties->startDate), str(properties->notice)));
            }
            // The embedded deviceInfo is converted through the DeviceInfo overload, which also
            // updates devInfo.
            queryResponse = new QueryFeatureResponse(convertCLR(&response->deviceInfo), features);
            queryResponse.dictionary = convertCLR(response->dictionary);
            return queryResponse;
        }

        /// <summary>
        /// The entry count comes from the caller's size argument, not from the native data.
        /// </summary>
        public unsafe ICollection<Entry> convertCLR(CLL.Entry* entries, uint size)
        {
            List<Entry> list = new List<Entry>();
            for (uint i = 0; i < size; i++)
                list.Add(new Entry(str(entries[i].deviceId), convertCLR(entries[i].vendorDictionary)));
            return list;
        }

        private static unsafe IDictionary<string, string> convertCLR(CLL.Dictionary dictionary)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            for (uint i = 0; i < dictionary.size; i++)
                result[str(dictionary.keys[i])] = str(dictionary.values[i]);
            return result;
        }

        /// <summary>
        /// The struct is returned by value, but its two string pointers refer to new CoTaskMem
        /// copies made by chars.
        /// </summary>
        private static unsafe CLL.FeatureInfo convertFeature(FeatureInfo featureInfo)
        {
            CLL.FeatureInfo native;
            native.featureName = chars(featureInfo.featureName);
            native.featureVersion = chars(featureInfo.featureVersion);
            return native;
        }

        private static unsafe T* alloc<T>(int count) where T : unmanaged
        {
            // The byte size is sizeof(T) times count. For example, three 16-byte structs request
            // 48 bytes.
            return (T*)Marshal.AllocCoTaskMem(sizeof(T) * count);
        }

        private static unsafe char* chars(string s)
        {
            // The string is copied as UTF-16 with a terminating null. A null string gives
            // IntPtr.Zero.
            return (char*)Marshal.StringToCoTaskMemUni(s);
        }

        private static unsafe string str(char* s)
        {
            // Reads UTF-16 up to the terminating null. IntPtr.Zero gives null.
            return Marshal.PtrToStringUni((IntPtr)s);
        }

        /// <summary>
        /// Frees the device request that the converter still holds.
        /// </summary>
        private unsafe void ou()
        {
            // The null check and the reset to null afterwards make repeated calls harmless.
            // Dispose after a request, or two requests in a row, releases each request once.
            if (devRequest != null)
            {
                CLL.freeDeviceRequest(devRequest);
                CLL.delete(devRequest);
                devRequest = null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the disposing path calls ou, so releasing the held request depends on
                // Dispose being called.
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
