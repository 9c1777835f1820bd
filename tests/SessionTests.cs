/*
 * Runs each licensing call on an open session and expects it to fail. fails asserts an
 * ExternalException with the given ErrorCode whose message contains each given part. The codes
 * match those the CLL class sets: 1 for an unset FNO setting, 2 for a missing licence file and 3
 * for any refusal. Every session uses the same URLs and user, and open only lets the password
 * vary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using PELRAVEL;
using Xunit;

public class SessionTests
{
    const string FnoUrl = "http://localhost:8080/fno", FneUrl = "http://localhost:7070/fne";

    static CommonClientLicensingInterface open(string fnoPassword = "secret")
    {
        return new CommonClientLicensingInterface(new ConfigInfo(".", FnoUrl, FneUrl, null, null, "user-1", fnoPassword, null, null, null, null, null, SSLTypeCode.SSLTYPE_NONE));
    }

    static void fails(int code, Action job, params string[] parts)
    {
        // Assert.Throws wants exactly ExternalException, so a subclass would fail the test.
        ExternalException e = Assert.Throws<ExternalException>(job);
        Assert.Equal(code, e.ErrorCode);
        foreach (string part in parts)
            Assert.Contains(part, e.Message);
    }

    [Fact]
    public void EntitlementDetailsAreRefusedByTheFnoServer()
    {
        using CommonClientLicensingInterface cll = open();
        fails(3, () => cll.getEntitlementDetails("ENT-7"), FnoUrl, "user-1", "ENT-7");
    }

    [Fact]
    public void DevicesQueryIsRefusedByTheFnoServer()
    {
        using CommonClientLicensingInterface cll = open();
        fails(3, () => cll.getDevicesQuery("ACT-7", "DEV-7"), FnoUrl, "user-1", "ACT-7", "DEV-7");
    }

    [Fact]
    public void AnUnsetFnoSettingIsNamed()
    {
        using CommonClientLicensingInterface cll = open(fnoPassword: null);
        // The CLL class checks URL, user name and password in that order and stops at the first
        // empty one, so only fnoPassword is named.
        fails(1, () => cll.getEntitlementDetails("ENT-7"), "fnoPassword");
    }

    [Fact]
    public void ActivationAndRefreshAreRefusedByTheFneServer()
    {
        using CommonClientLicensingInterface cll = open();
        DeviceRequest request = new DeviceRequest(new DeviceInfo("DEV-7", "type", "alias"), new List<ActivationInfo> { new ActivationInfo("ACT-1", 2), new ActivationInfo("ACT-2", 3) },
            new List<FeatureInfoCount> { new FeatureInfoCount(new FeatureInfo("F1", "1.0"), 1) }, new Dictionary<string, string> { ["region"] = "EU" });
        fails(3, () => cll.activateDevice(request, 1), FneUrl, "DEV-7", "ACT-1 x2", "ACT-2 x3");
        fails(3, () => cll.refreshDevice(request), FneUrl, "DEV-7", "ACT-1 x2", "ACT-2 x3");
    }

    [Fact]
    public void FeatureQueryIsRefusedByTheFneServer()
    {
        using CommonClientLicensingInterface cll = open();
        fails(3, () => cll.queryFeaturesFromFNEServer(new FeatureInfo("F1", "2.5")), FneUrl, "F1 2.5");
    }

    [Fact]
    public void LicenceFileQueryNeedsTheFileAndIsRefused()
    {
        using CommonClientLicensingInterface cll = open();
        // GetTempFileName creates an empty file, so the first call passes the existence check and
        // gets code 3. Once the file is deleted, the same path gives code 2.
        string path = Path.GetTempFileName();
        fails(3, () => cll.queryFeaturesFromFile(path, new FeatureInfo("F1", "2.5")), path, "F1 2.5");
        File.Delete(path);
        fails(2, () => cll.queryFeaturesFromFile(path, new FeatureInfo("F1", "2.5")), path);
    }
}
