/*
 * Checks that CLLConverter.convertCLR copies native CLL response structs into managed objects
 * field by field, including nested lists and key-value dictionaries. Each test builds the native
 * structs on the stack. Their string fields point into string literals pinned by fixed, so the
 * pointers stay valid until the assertions end. Each converter is disposed by using when its test
 * ends.
 */
using System.Collections.Generic;
using System.Linq;
using PELRAVEL;
using Xunit;

public unsafe class ConverterTests
{
    [Fact]
    public void StatusResponseGivesTheNativeStatus()
    {
        using CLLConverter converter = new CLLConverter();
        // Both values are checked, so a conversion that always gave the same status would fail.
        CLL.StatusResponse yes = new CLL.StatusResponse { status = true };
        CLL.StatusResponse no = new CLL.StatusResponse { status = false };
        Assert.Equal(true, converter.convertCLR(&yes).status);
        Assert.Equal(false, converter.convertCLR(&no).status);
    }

    [Fact]
    public void EntitlementResponseKeepsLineItemsProductsAndDictionaries()
    {
        fixed (char* ent = "ENT-1", act = "ACT-1", exp = "2027-01-01", dur = "30d", prod = "Suite", ver = "2.0", key = "region", value = "EU")
        {
            // Copies of the pinned pointers go into ordinary locals, whose addresses serve as
            // one-element key and value arrays for the dictionary. The same pattern recurs in the
            // tests below.
            char* k = key, v = value;
            CLL.ProductInfo product = new CLL.ProductInfo { productName = prod, productVersion = ver };
            // isTrustedType is left at its default false and still checked, so an unset native
            // flag must come back false. The list and dictionary sizes of 1 allow only the first
            // element behind each pointer to be read.
            CLL.LineItem item = new CLL.LineItem { activationId = act, expirationDate = exp, durationTime = dur, isPermanent = true, availableCount = 3, totalCount = 5, productInfoList = &product, productInfoListSize = 1, dictionary = new CLL.Dictionary { keys = &k, values = &v, size = 1 } };
            CLL.EntitlementResponse entitlement = new CLL.EntitlementResponse { entitlementId = ent, lineItemList = &item, lineItemListSize = 1 };
            CLL.GetEntitlementResponse response = new CLL.GetEntitlementResponse { entitlementResponseList = &entitlement, entitlementResponseListSize = 1 };
            using CLLConverter converter = new CLLConverter();

            // Assert.Single checks that exactly one entitlement came back, as
            // entitlementResponseListSize says, and returns it for the field checks.
            EntitlementResponse result = Assert.Single(converter.convertCLR(&response).entitlementResponseList);
            Assert.Equal("ENT-1", result.entitlementId);
            LineItem line = Assert.Single(result.lineItemList);
            Assert.Equal(("ACT-1", "2027-01-01", "30d", true, false, 3, 5), (line.activationId, line.expirationDate, line.durationTime, line.isPermanent, line.isTrustedType, line.availableCount, line.totalCount));
            ProductInfo p = Assert.Single(line.productInfoList);
            Assert.Equal(("Suite", "2.0"), (p.productName, p.productVersion));
            Assert.Equal("EU", line.dictionary["region"]);
        }
    }

    [Fact]
    public void EntryListKeepsEachDeviceWithItsDictionary()
    {
        fixed (char* d1 = "DEV-1", d2 = "DEV-2", key = "region", value = "EU")
        {
            char* k = key, v = value;
            CLL.Entry* entries = stackalloc CLL.Entry[2];
            entries[0] = new CLL.Entry { deviceId = d1, vendorDictionary = new CLL.Dictionary { keys = &k, values = &v, size = 1 } };
            // The second entry's dictionary stays zeroed, with null keys and values and size 0,
            // and must convert to an empty dictionary, since Assert.Empty throws on null.
            entries[1] = new CLL.Entry { deviceId = d2 };
            using CLLConverter converter = new CLLConverter();

            // The Entry array carries no size of its own, so the count 2u is passed separately and
            // bounds how many entries are read.
            ICollection<Entry> list = converter.convertCLR(entries, 2u);
            Assert.Equal(new[] { "DEV-1", "DEV-2" }, list.Select(e => e.deviceId));
            Assert.Equal("EU", list.First().vendorDictionary["region"]);
            Assert.Empty(list.Last().vendorDictionary);
        }
    }

    [Fact]
    public void DeviceResponseKeepsDeviceInfoAndDictionary()
    {
        fixed (char* id = "DEV-1", type = "server", alias = "main", key = "region", value = "EU")
        {
            char* k = key, v = value;
            // Here deviceInfo is embedded by value, not reached through a pointer as in
            // DeviceRequest.
            CLL.DeviceResponse response = new CLL.DeviceResponse { deviceInfo = new CLL.DeviceInfo { deviceId = id, deviceType = type, deviceAlias = alias }, dictionary = new CLL.Dictionary { keys = &k, values = &v, size = 1 } };
            using CLLConverter converter = new CLLConverter();

            DeviceResponse result = converter.convertCLR(&response);
            Assert.Equal(("DEV-1", "server", "main"), (result.deviceInfo.deviceId, result.deviceInfo.deviceType, result.deviceInfo.deviceAlias));
            Assert.Equal("EU", result.dictionary["region"]);
        }
    }

    [Fact]
    public void QueryFeatureResponseKeepsEachFeatureWithItsCountAndDictionary()
    {
        fixed (char* name = "F1", ver = "2.5", exp = "2027-01-01", vendor = "v", host = "H1", start = "2026-01-01", notice = "n", key = "region", value = "EU")
        {
            char* k = key, v = value;
            // isPermanent stays false while isUnlimited is true, so swapping the two flags in
            // conversion fails the tuple check. The count 4 sits in the nested FeatureInfoCount.
            CLL.FeatureProperties properties = new CLL.FeatureProperties { expirationDate = exp, featureInfoCount = new CLL.FeatureInfoCount { featureInfo = new CLL.FeatureInfo { featureName = name, featureVersion = ver }, count = 4 }, vendorString = vendor, isUnlimited = true, hostIDString = host, startDate = start, notice = notice };
            CLL.QueryFeatureResponse response = new CLL.QueryFeatureResponse { featurePropertiesList = &properties, featurePropertiesListSize = 1, dictionary = new CLL.Dictionary { keys = &k, values = &v, size = 1 } };
            using CLLConverter converter = new CLLConverter();

            QueryFeatureResponse result = converter.convertCLR(&response);
            FeatureProperties f = Assert.Single(result.featurePropertiesList);
            Assert.Equal(("F1", "2.5", 4), (f.featureInfoCount.featureInfo.featureName, f.featureInfoCount.featureInfo.featureVersion, f.featureInfoCount.count));
            Assert.Equal(("2027-01-01", "v", false, true, "H1", "2026-01-01", "n"), (f.expirationDate, f.vendorString, f.isPermanent, f.isUnlimited, f.hostIDString, f.startDate, f.notice));
            Assert.Equal("EU", result.dictionary["region"]);
        }
    }
}
