using System;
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
        fails(1, () => cll.getEntitlementDetails("ENT-7"), "fnoPassword");
    }
}
