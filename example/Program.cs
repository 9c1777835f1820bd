/*
 * Opens one licensing session from five command-line arguments and runs six licensing calls in
 * turn, from entitlement details to a licence-file feature query. Each call goes through run. run
 * prints a short summary of the answer, or the code and message of an ExternalException, so one
 * failed call doesn't stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PELRAVEL;

// Fewer than five arguments exit with 1, and any argument beyond the fifth is ignored.
if (args.Length < 5)
{
    Console.Error.WriteLine("usage: example ENTITLEMENT_ID ACTIVATION_ID DEVICE_ID FEATURE_NAME LICENCE_FILE");
    return 1;
}
string entitlementId = args[0], activationId = args[1], deviceId = args[2], featureName = args[3], licenceFile = args[4];

ConfigInfo cfg = new ConfigInfo(".", "http://localhost:8080/fno", "http://localhost:7070/fne", null, null,
    "example-user", "example-password", null, null, null, null, null, SSLTypeCode.SSLTYPE_NONE);
// run invokes each lambda at once, so every call happens while cll is open. Leaving this block
// disposes cll before the closing message.
using (CommonClientLicensingInterface cll = new CommonClientLicensingInterface(cfg))
{
    Console.WriteLine("session opened");
    run("entitlement details of " + entitlementId, () => cll.getEntitlementDetails(entitlementId).entitlementResponseList.Count + " entitlements");
    run("devices query of " + activationId + ", " + deviceId, () => cll.getDevicesQuery(activationId, deviceId).Count + " devices");
    FeatureInfo feature = new FeatureInfo(featureName, "1.0");
    DeviceRequest request = new DeviceRequest(new DeviceInfo(deviceId, null, null), new List<ActivationInfo> { new ActivationInfo(activationId, 1) },
        new List<FeatureInfoCount> { new FeatureInfoCount(feature, 1) }, new Dictionary<string, string>());
    run("activation of " + deviceId, () => "device " + cll.activateDevice(request, 1).deviceInfo.deviceId);
    run("refresh of " + deviceId, () => "device " + cll.refreshDevice(request).deviceInfo.deviceId);
    run("feature query of " + featureName, () => cll.queryFeaturesFromFNEServer(feature).featurePropertiesList.Count + " features");
    run("licence file query of " + licenceFile, () => cll.queryFeaturesFromFile(licenceFile, feature).featurePropertiesList.Count + " features");
}
Console.WriteLine("session closed");
return 0;

// Only ExternalException is caught, so any other exception ends the program.
static void run(string job, Func<string> call)
{
    try
    {
        Console.WriteLine(job + ": " + call());
    }
    catch (ExternalException e)
    {
        Console.WriteLine(job + ": error " + e.ErrorCode + ": " + e.Message);
    }
}
