using System;
using System.IO;
using System.Linq;
using norvito;
using SAP.Middleware.Connector;
using Xunit;

public class SapServiceTests
{
    const string SampleOrder = "5600043561/QC4600013748-9";

    static SapServiceTests()
    {
        Environment.SetEnvironmentVariable("SAP_STANDIN_DATA", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
        if (!RfcDestinationManager.IsDestinationConfigurationRegistered())
            RfcDestinationManager.RegisterDestinationConfiguration(new MySapDestinationConfig());
    }

    [Fact]
    public void GetPoItemsGivesEachItemOfTheOrder()
    {
        var items = SapService.GetPoItems(SampleOrder);

        Assert.Equal(new[] { "00010", "00020" }, items.Select(i => i.ItemNumber));
        Assert.Equal(new[] { "MAT-100", "mat-200" }, items.Select(i => i.MaterialNumber));
        Assert.Equal("Vis inox M6", items[0].Description);
    }
}
