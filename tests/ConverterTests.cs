using PELRAVEL;
using Xunit;

public unsafe class ConverterTests
{
    [Fact]
    public void StatusResponseGivesTheNativeStatus()
    {
        using CLLConverter converter = new CLLConverter();
        CLL.StatusResponse yes = new CLL.StatusResponse { status = true };
        CLL.StatusResponse no = new CLL.StatusResponse { status = false };
        Assert.Equal(true, converter.convertCLR(&yes).status);
        Assert.Equal(false, converter.convertCLR(&no).status);
    }
}
