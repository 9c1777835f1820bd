/*
 * Plain data holders for the managed side of the license interface. The converter fills them from
 * native structures or reads them to build native requests. Each class has public fields, a
 * parameterless constructor, and usually a constructor that sets the fields. Some fields, such as
 * product lists, dictionaries and batchResponsePath, are not set by any constructor and stay null
 * until code assigns them. The pointer-taking constructors copy the pointed-to value at
 * construction, so the object does not keep the native memory.
 */
using System;
using System.Collections.Generic;

namespace PELRAVEL
{
    public class ErrorInfo
    {
        public int errorCode;
        public string errorString;

        /// <summary>
        /// The pointer is dereferenced once to copy the code, so it must be valid at construction
        /// time.
        /// </summary>
        public unsafe ErrorInfo(int* errorCode_, string errorString_)
        {
            errorCode = *errorCode_;
            errorString = errorString_;
        }

        public ErrorInfo()
        {
            // Any error code other than zero is set only through the pointer constructor.
            errorCode = 0;
        }
    }

    public class FeatureInfo
    {
        public string featureVersion;
        public string featureName;

        /// <summary>
        /// The name comes first and the version second, which is the reverse of the field
        /// declaration order.
        /// </summary>
        public FeatureInfo(string featureName_, string featureVersion_)
        {
            featureVersion = featureVersion_;
            featureName = featureName_;
        }

        public FeatureInfo() { }
    }

    public class FeatureInfoCount
    {
        public FeatureInfo featureInfo;
        /// <summary>
        /// The converter copies count unchanged in both directions between this class and the
        /// native FeatureInfoCount.
        /// </summary>
        public int count;

        public FeatureInfoCount(FeatureInfo featureInfo_, int count_)
        {
            featureInfo = featureInfo_;
            count = count_;
        }

        public FeatureInfoCount() { }
    }

    public class ProductInfo
    {
        public string productName;
        public string productVersion;

        public ProductInfo(string productName_, string productVersion_)
        {
            productName = productName_;
            productVersion = productVersion_;
        }

        public ProductInfo() { }
    }

    public class LineItem
    {
        public string activationId;
        public string expirationDate;
        public string durationTime;
        public bool isPermanent;
        public bool isTrustedType;
        /// <summary>
        /// These counts are copied from native ints when the converter constructs the item.
        /// </summary>
        public int availableCount;
        public int totalCount;
        /// <summary>
        /// The LineItem constructors leave productInfoList and dictionary null. The converter
        /// assigns them after construction.
        /// </summary>
        public ICollection<ProductInfo> productInfoList;
        public IDictionary<string, string> dictionary;

        public unsafe LineItem(string activationId_, string expirationDate_, bool isPermanent_, bool isTrustedType_, int* availableCount_, int* totalCount_, string durationTime_)
        {
            activationId = activationId_;
            expirationDate = expirationDate_;
            durationTime = durationTime_;
            isPermanent = isPermanent_;
            isTrustedType = isTrustedType_;
            // Both pointers are dereferenced here, so they must be valid and non-null when the
            // constructor runs.
            availableCount = *availableCount_;
            totalCount = *totalCount_;
        }

        public LineItem()
        {
            isPermanent = false;
            isTrustedType = false;
            availableCount = 0;
            totalCount = 0;
        }
    }

    public class EntitlementResponse
    {
        public string entitlementId;
        /// <summary>
        /// The converter supplies a List built from the native line item array, keeping the native
        /// order.
        /// </summary>
        public ICollection<LineItem> lineItemList;

        public EntitlementResponse(string entitlementId_, ICollection<LineItem> lineItemList_)
        {
            entitlementId = entitlementId_;
            lineItemList = lineItemList_;
        }

        public EntitlementResponse() { }
    }

    public class GetEntitlementResponse
    {
        public ICollection<EntitlementResponse> entitlementResponseList;

        public GetEntitlementResponse(ICollection<EntitlementResponse> entitlementResponseList_)
        {
            entitlementResponseList = entitlementResponseList_;
        }

        public GetEntitlementResponse() { }
    }

    public class FeatureProperties
    {
        public string expirationDate;
        public bool isPermanent;
        public bool isUnlimited;
        public FeatureInfoCount featureInfoCount;
        public string vendorString;
        public string hostIDString;
        public string startDate;
        public string notice;

        /// <summary>
        /// Besides the short constructor, this one also sets hostIDString, startDate and notice.
        /// The converter uses this one.
        /// </summary>
        public FeatureProperties(string expirationDate_, FeatureInfoCount featureInfoCount_, string vendorString_, bool isPermanent_, bool isUnlimited_, string hostIDString_, string startDate_, string notice_)
        {
            expirationDate = expirationDate_;
            isPermanent = isPermanent_;
            isUnlimited = isUnlimited_;
            featureInfoCount = featureInfoCount_;
            vendorString = vendorString_;
            hostIDString = hostIDString_;
            startDate = startDate_;
            notice = notice_;
        }

        /// <summary>
        /// hostIDString, startDate and notice are left null by this constructor.
        /// </summary>
        public FeatureProperties(string expirationDate_, FeatureInfoCount featureInfoCount_, string vendorString_, bool isPermanent_, bool isUnlimited_)
        {
            expirationDate = expirationDate_;
            isPermanent = isPermanent_;
            isUnlimited = isUnlimited_;
            featureInfoCount = featureInfoCount_;
            vendorString = vendorString_;
        }

        public FeatureProperties()
        {
            isPermanent = false;
            isUnlimited = false;
        }
    }

    public class ProxyInfo
    {
        public string proxyServerURL;
        public string proxyPort;
        public string userName;
        public string password;
        public string authType;
        public bool proxyRequired;
        public bool authRequired;

        /// <summary>
        /// authType is the last parameter but the fifth field, so arguments must follow the
        /// parameter order.
        /// </summary>
        public ProxyInfo(string proxyServerURL_, string proxyPort_, string userName_, string password_, bool proxyRequired_, bool authRequired_, string authType_)
        {
            proxyServerURL = proxyServerURL_;
            proxyPort = proxyPort_;
            userName = userName_;
            password = password_;
            authType = authType_;
            proxyRequired = proxyRequired_;
            authRequired = authRequired_;
        }

        public ProxyInfo()
        {
            proxyRequired = false;
            authRequired = false;
        }
    }

    public class DeviceInfo
    {
        public string deviceId;
        public string deviceType;
        public string deviceAlias;

        public DeviceInfo(string deviceId_, string deviceType_, string deviceAlias_)
        {
            deviceId = deviceId_;
            deviceType = deviceType_;
            deviceAlias = deviceAlias_;
        }

        public DeviceInfo() { }
    }

    public class DeviceCapabilityResponse
    {
        public DeviceInfo deviceInfo;
        public byte[] binaryResponse;
        /// <summary>
        /// binaryResponseSize is a separate field and is not tied to the length of binaryResponse
        /// by any code here.
        /// </summary>
        public int binaryResponseSize;

        public DeviceCapabilityResponse() { }
    }

    public enum SSLTypeCode
    {
        /// <summary>
        /// SSLTYPE_NONE is the only member and has value 0, which is also the default value of any
        /// SSLTypeCode field.
        /// </summary>
        SSLTYPE_NONE
    }

    public class ConfigInfo
    {
        public int serverResponseTimeout;
        public string trustedStoragePath;
        public string fnoServerURL;
        public string fneServerURL;
        public ProxyInfo proxyInfo;
        public string batchResponsePath;
        public string configLogFilePath;
        public string fnoUserName;
        public string fnoPassword;
        public string dllFilePath;
        public string loggerOutputFilePath;
        public string sslCertFileName;
        public string sslClientCertFileName;
        public string sslPassphrase;
        public SSLTypeCode sslRequired;

        /// <summary>
        /// Apart from serverResponseTimeout, which is fixed at 60 here, this matches the
        /// fourteen-argument constructor. batchResponsePath is not set by either constructor.
        /// </summary>
        public ConfigInfo(string trustedStoragePath_, string fnoServerURL_, string fneServerURL_, ProxyInfo proxyInfo_, string configLogFilePath_, string fnoUserName_, string fnoPassword_, string dllFilePath_, string loggerOutputFilePath_, string sslCertFileName_, string sslClientCertFileName_, string sslPassphrase_, SSLTypeCode sslRequired_)
        {
            serverResponseTimeout = 60;
            trustedStoragePath = trustedStoragePath_;
            fnoServerURL = fnoServerURL_;
            fneServerURL = fneServerURL_;
            proxyInfo = proxyInfo_;
            fnoUserName = fnoUserName_;
            fnoPassword = fnoPassword_;
            configLogFilePath = configLogFilePath_;
            dllFilePath = dllFilePath_;
            loggerOutputFilePath = loggerOutputFilePath_;
            sslCertFileName = sslCertFileName_;
            sslClientCertFileName = sslClientCertFileName_;
            sslPassphrase = sslPassphrase_;
            sslRequired = sslRequired_;
        }

        /// <summary>
        /// Same assignments as the constructor above, except that the timeout is taken from the
        /// last argument.
        /// </summary>
        public ConfigInfo(string trustedStoragePath_, string fnoServerURL_, string fneServerURL_, ProxyInfo proxyInfo_, string configLogFilePath_, string fnoUserName_, string fnoPassword_, string dllFilePath_, string loggerOutputFilePath_, string sslCertFileName_, string sslClientCertFileName_, string sslPassphrase_, SSLTypeCode sslRequired_, int serverResponseTimeout_)
        {
            serverResponseTimeout = serverResponseTimeout_;
            trustedStoragePath = trustedStoragePath_;
            fnoServerURL = fnoServerURL_;
            fneServerURL = fneServerURL_;
            proxyInfo = proxyInfo_;
            fnoUserName = fnoUserName_;
            fnoPassword = fnoPassword_;
            configLogFilePath = configLogFilePath_;
            dllFilePath = dllFilePath_;
            loggerOutputFilePath = loggerOutputFilePath_;
            sslCertFileName = sslCertFileName_;
            sslClientCertFileName = sslClientCertFileName_;
            sslPassphrase = sslPassphrase_;
            sslRequired = sslRequired_;
        }

        public ConfigInfo()
        {
            // These match the values the thirteen-argument constructor uses for timeout and SSL
            // type.
            serverResponseTimeout = 60;
            sslRequired = SSLTypeCode.SSLTYPE_NONE;
        }
    }

    public class AcquireLicenseResponse
    {
        public string referenceId;
        public FeatureProperties featureProperties;

        public AcquireLicenseResponse(string referenceId_, FeatureProperties featureProperties_)
        {
            referenceId = referenceId_;
            featureProperties = featureProperties_;
        }

        public AcquireLicenseResponse() { }
    }

    public class ActivationInfo
    {
        public string activationId;
        public int activationCount;

        public ActivationInfo(string activationId_, int activationCount_)
        {
            activationId = activationId_;
            activationCount = activationCount_;
        }

        public ActivationInfo()
        {
            activationCount = 0;
        }
    }

    public class Entry
    {
        public string deviceId;
        /// <summary>
        /// The converter fills this from the native vendor dictionary. Duplicate native keys
        /// collapse to the later value.
        /// </summary>
        public IDictionary<string, string> vendorDictionary;

        public Entry(string deviceId_, IDictionary<string, string> vendorDictionary_)
        {
            deviceId = deviceId_;
            vendorDictionary = vendorDictionary_;
        }

        public Entry() { }
    }

    public class DeviceRequest
    {
        public DeviceInfo deviceInfo;
        /// <summary>
        /// convertCLL reads Count on each collection and on vendorDictionary, so all three must be
        /// non-null before conversion.
        /// </summary>
        public ICollection<ActivationInfo> activationInfoList;
        public ICollection<FeatureInfoCount> featureInfoCountList;
        public IDictionary<string, string> vendorDictionary;

        public DeviceRequest(DeviceInfo deviceInfo_, ICollection<ActivationInfo> activationInfoList_, ICollection<FeatureInfoCount> featureInfoCountList_, IDictionary<string, string> vendorDictionary_)
        {
            deviceInfo = deviceInfo_;
            activationInfoList = activationInfoList_;
            featureInfoCountList = featureInfoCountList_;
            vendorDictionary = vendorDictionary_;
        }

        public DeviceRequest() { }
    }

    public class DeviceResponse
    {
        public DeviceInfo deviceInfo;
        /// <summary>
        /// The constructor sets only deviceInfo. The converter assigns the dictionary afterwards.
        /// </summary>
        public IDictionary<string, string> dictionary;

        public DeviceResponse(DeviceInfo deviceInfo_)
        {
            deviceInfo = deviceInfo_;
        }

        public DeviceResponse() { }
    }

    public class StatusResponse
    {
        /// <summary>
        /// The converter stores a boxed bool here. Comparing two such fields with == compares
        /// references, so unbox with (bool)status to read the value.
        /// </summary>
        public ValueType status;

        public StatusResponse(ValueType status_)
        {
            status = status_;
        }

        public StatusResponse() { }
    }

    public class QueryFeatureResponse
    {
        public ICollection<FeatureProperties> featurePropertiesList;
        /// <summary>
        /// Like DeviceResponse.dictionary, this is assigned by the converter after construction.
        /// </summary>
        public IDictionary<string, string> dictionary;

        public QueryFeatureResponse(DeviceInfo deviceInfo_, ICollection<FeatureProperties> featurePropertiesList_)
        {
            featurePropertiesList = featurePropertiesList_;
        }

        public QueryFeatureResponse() { }
    }
}
