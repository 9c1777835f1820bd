// Stand-in for the native licensing library CLL and for the FNO and FNE licence servers behind it,
// which are not in the project. It keeps the native structs and memory rules (CoTaskMem) and
// refuses every licence request: it never grants anything.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PELRAVEL
{
    public static unsafe class CLL
    {
        public struct ConfigInfo { public char* fnoServerURL, fneServerURL, fnoUserName, fnoPassword; }
        public struct ErrorInfo { public int errorCode; public char* errorString; }
        public struct CommonClientLicensingInterface { public ConfigInfo* configInfo; public ErrorInfo errorInfo; }
        public struct Dictionary { public char** keys; public char** values; public uint size; }
        public struct DeviceInfo { public char* deviceId, deviceType, deviceAlias; }
        public struct FeatureInfo { public char* featureName, featureVersion; }
        public struct FeatureInfoCount { public FeatureInfo featureInfo; public int count; }
        public struct ActivationInfo { public char* activationId; public int activationCount; }
        public struct DeviceRequest
        {
            public DeviceInfo* deviceInfo;
            public ActivationInfo* activationInfoList;
            public uint activationInfoListSize;
            public FeatureInfoCount* featureInfoCountList;
            public uint featureInfoCountListSize;
            public Dictionary vendorDictionary;
        }
        public struct DeviceResponse { public DeviceInfo deviceInfo; public Dictionary dictionary; }
        public struct ProductInfo { public char* productName, productVersion; }
        public struct LineItem
        {
            public char* activationId, expirationDate, durationTime;
            public bool isPermanent, isTrustedType;
            public int availableCount, totalCount;
            public ProductInfo* productInfoList;
            public uint productInfoListSize;
            public Dictionary dictionary;
        }
        public struct EntitlementResponse { public char* entitlementId; public LineItem* lineItemList; public uint lineItemListSize; }
        public struct GetEntitlementResponse { public EntitlementResponse* entitlementResponseList; public uint entitlementResponseListSize; }
        public struct FeatureProperties
        {
            public char* expirationDate;
            public FeatureInfoCount featureInfoCount;
            public char* vendorString;
            public bool isPermanent, isUnlimited;
            public char* hostIDString, startDate, notice;
        }
        public struct QueryFeatureResponse { public DeviceInfo deviceInfo; public FeatureProperties* featurePropertiesList; public uint featurePropertiesListSize; public Dictionary dictionary; }
        public struct Entry { public char* deviceId; public Dictionary vendorDictionary; }
        public struct StatusResponse { public bool status; }
        public struct AcquireLicenseResponse { }
        public struct DeviceCapabilityResponse { }

        public static CommonClientLicensingInterface* createCLL(ConfigInfo* configInfo)
        {
            CommonClientLicensingInterface* cll = (CommonClientLicensingInterface*)Marshal.AllocCoTaskMem(sizeof(CommonClientLicensingInterface));
            cll->configInfo = configInfo;
            cll->errorInfo = default;
            return cll;
        }

        public static void destroyCLL(CommonClientLicensingInterface* cll)
        {
            delete(cll->errorInfo.errorString);
            delete(cll);
        }

        public static ErrorInfo* getLastError(CommonClientLicensingInterface* cll)
        {
            return &cll->errorInfo;
        }

        public static GetEntitlementResponse* getEntitlementDetails(CommonClientLicensingInterface* cll, char* entitlementId, int batchSize)
        {
            if (!fnoSet(cll))
                return null;
            return (GetEntitlementResponse*)fail(cll, 3, fnoRefusal(cll) + ": entitlement " + str(entitlementId));
        }

        public static Entry* getDevicesQuery(CommonClientLicensingInterface* cll, char* activationId, char* deviceId, int batchSize, uint* size)
        {
            *size = 0;
            if (!fnoSet(cll))
                return null;
            return (Entry*)fail(cll, 3, fnoRefusal(cll) + ": devices of activation " + str(activationId) + ", device " + str(deviceId));
        }

        public static DeviceResponse* activateDevice(CommonClientLicensingInterface* cll, DeviceRequest* request, int requestType)
        {
            if (!set(cll, "fneServerURL", cll->configInfo->fneServerURL))
                return null;
            string message = "FNE server " + str(cll->configInfo->fneServerURL) + " refused device " + str(request->deviceInfo->deviceId) + ":";
            for (uint i = 0; i < request->activationInfoListSize; i++)
                message += " activation " + str(request->activationInfoList[i].activationId) + " x" + request->activationInfoList[i].activationCount;
            return (DeviceResponse*)fail(cll, 3, message);
        }

        public static QueryFeatureResponse* queryFeaturesFromFNEServer(CommonClientLicensingInterface* cll, FeatureInfo* featureInfo, bool fromServer)
        {
            if (!set(cll, "fneServerURL", cll->configInfo->fneServerURL))
                return null;
            return (QueryFeatureResponse*)fail(cll, 3, "FNE server " + str(cll->configInfo->fneServerURL) + " refused feature " + feature(featureInfo));
        }

        public static QueryFeatureResponse* queryFeaturesFromFile(CommonClientLicensingInterface* cll, char* filePath, FeatureInfo* featureInfo, bool fromServer)
        {
            if (!File.Exists(str(filePath)))
                return (QueryFeatureResponse*)fail(cll, 2, "no licence file at " + str(filePath));
            return (QueryFeatureResponse*)fail(cll, 3, "licence file " + str(filePath) + " can't be verified without the publisher key: feature " + feature(featureInfo));
        }

        public static void freeConfigInfo(ConfigInfo* configInfo)
        {
            delete(configInfo->fnoServerURL);
            delete(configInfo->fneServerURL);
            delete(configInfo->fnoUserName);
            delete(configInfo->fnoPassword);
        }

        public static void freeDeviceInfo(DeviceInfo* deviceInfo)
        {
            delete(deviceInfo->deviceId);
            delete(deviceInfo->deviceType);
            delete(deviceInfo->deviceAlias);
        }

        /// <summary>Frees the strings of count features, then the array.</summary>
        public static void freeFeatureInfo(FeatureInfo* featureInfo, uint count)
        {
            for (uint i = 0; i < count; i++)
            {
                delete(featureInfo[i].featureName);
                delete(featureInfo[i].featureVersion);
            }
            delete(featureInfo);
        }

        /// <summary>Frees all that the request holds, but not the request itself.</summary>
        public static void freeDeviceRequest(DeviceRequest* request)
        {
            freeDeviceInfo(request->deviceInfo);
            delete(request->deviceInfo);
            for (uint i = 0; i < request->activationInfoListSize; i++)
                delete(request->activationInfoList[i].activationId);
            delete(request->activationInfoList);
            for (uint i = 0; i < request->featureInfoCountListSize; i++)
            {
                delete(request->featureInfoCountList[i].featureInfo.featureName);
                delete(request->featureInfoCountList[i].featureInfo.featureVersion);
            }
            delete(request->featureInfoCountList);
            for (uint i = 0; i < request->vendorDictionary.size; i++)
            {
                delete(request->vendorDictionary.keys[i]);
                delete(request->vendorDictionary.values[i]);
            }
            delete(request->vendorDictionary.keys);
            delete(request->vendorDictionary.values);
        }

        private static bool fnoSet(CommonClientLicensingInterface* cll)
        {
            ConfigInfo* cfg = cll->configInfo;
            return set(cll, "fnoServerURL", cfg->fnoServerURL) && set(cll, "fnoUserName", cfg->fnoUserName) && set(cll, "fnoPassword", cfg->fnoPassword);
        }

        private static bool set(CommonClientLicensingInterface* cll, string name, char* value)
        {
            if (value != null && *value != 0)
                return true;
            fail(cll, 1, name + " is not set");
            return false;
        }

        private static string fnoRefusal(CommonClientLicensingInterface* cll)
        {
            return "FNO server " + str(cll->configInfo->fnoServerURL) + " refused user " + str(cll->configInfo->fnoUserName);
        }

        private static string feature(FeatureInfo* featureInfo)
        {
            return str(featureInfo->featureName) + " " + str(featureInfo->featureVersion);
        }

        /// <summary>Keeps the error for getLastError and returns null, the failed call's answer.</summary>
        private static void* fail(CommonClientLicensingInterface* cll, int code, string message)
        {
            delete(cll->errorInfo.errorString);
            cll->errorInfo.errorCode = code;
            cll->errorInfo.errorString = (char*)Marshal.StringToCoTaskMemUni(message);
            return null;
        }

        private static string str(char* s)
        {
            return Marshal.PtrToStringUni((IntPtr)s);
        }

        public static void delete(void* pointer)
        {
            Marshal.FreeCoTaskMem((IntPtr)pointer);
        }
    }
}
