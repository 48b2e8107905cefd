using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using norvito;
using SAP.Middleware.Connector;
using Xunit;

// Console and SAP_STANDIN_DATA are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SapServiceTests
{
    const string SampleOrder = "5600043561/QC4600013748-9";
    static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    static SapServiceTests()
    {
        Environment.SetEnvironmentVariable("SAP_STANDIN_DATA", Data);
        // The check skips registration when a configuration is already in place in the process,
        // which would otherwise make the call throw.
        if (!RfcDestinationManager.IsDestinationConfigurationRegistered())
            RfcDestinationManager.RegisterDestinationConfiguration(new MySapDestinationConfig());
    }

    static string Output(Action job, string data = null)
    {
        var writer = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(writer);
        Environment.SetEnvironmentVariable("SAP_STANDIN_DATA", data ?? Data);
        try { job(); }
        finally
        {
            // Restoring in finally keeps a failing job from leaving later tests writing into this
            // writer or reading the wrong folder.
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("SAP_STANDIN_DATA", Data);
        }
        return writer.ToString();
    }

    [Fact]
    public void OnlyProdIsConfigured()
    {
        var config = new MySapDestinationConfig();

        Assert.Equal("PROD", config.GetParameters("PROD")["NAME"]);
        Assert.Equal("010", config.GetParameters("PROD")["CLIENT"]);
        // An unknown name gives null here, and GetDestination turns that null into the exception
        // asserted below.
        Assert.Null(config.GetParameters("DEV"));
        Assert.NotNull(RfcDestinationManager.GetDestination("PROD"));
        Assert.ThrowsAny<Exception>(() => RfcDestinationManager.GetDestination("DEV"));
    }

    [Fact]
    public void DebugPoDetailRawDumpsEachItemRow()
    {
        string output = Output(SapService.DebugPoDetailRaw);

        Assert.Contains("Nombre d’articles trouvés : 2", output);
        // Each dumped row is prefixed by its index in brackets and shows its fields as NAME=value.
        Assert.Matches(@"\[0\] .*PO_ITEM=00010", output);
        Assert.Matches(@"\[1\] .*PO_ITEM=00020", output);
    }

    [Fact]
    public void TestGetPoDetailPrintsDayFirstDatesOrRawOnes()
    {
        string output = Output(SapService.TestGetPoDetail);

        Assert.Contains("Poste 00010 | Article MAT-100 | Vis inox M6 | Qté: 250.000 PC | Liv: 15/03/2024", output);
        // A delivery date that cannot be read as a date, such as 00000000, is printed unchanged
        // rather than reformatted.
        Assert.Contains("Poste 00020 | Article mat-200 | Ecrou M6 | Qté: 500.000 PC | Liv: 00000000", output);
    }

    [Fact]
    public void GetPostesCommandePrintsTheOrdersLinesWithPrice()
    {
        string output = Output(() => SapService.GetPostesCommande(SampleOrder));

        Assert.Contains("Poste 00010 | Article MAT-100 | Vis inox M6 | Qté: 250.000 PC | Prix: 0.12 EUR", output);
        Assert.Contains("Poste 00020 | Article mat-200 | Ecrou M6 | Qté: 500.000 PC | Prix: 0.05 EUR", output);
        Assert.DoesNotContain("0.11", output);
    }

    [Fact]
    public void GetEcheancesPadsTheItemAndSkipsUnparsedDates()
    {
        string output = Output(() => SapService.GetEcheances("4500000002", "10"));

        // Comparing the whole trimmed output means exactly this one schedule line is printed, and
        // schedules whose date did not parse are left out.
        Assert.Equal("Echéance 10 | 20/04/2024 | Qté: 60.000", output.Trim());
    }

    [Fact]
    public void AfficherLignesCommandePrintsEachScheduleUnderItsItemAndBlankDatesRaw()
    {
        // Removing empty entries lets the comparison cover every printed line, so an extra,
        // missing or reordered line fails.
        string[] lines = Output(() => SapService.AfficherLignesCommande(SampleOrder))
            .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        Assert.Equal(new[]
        {
            "Ligne 00010 - Article MAT-100 - Qté 150.000 - Date livraison 15/03/2024",
            "Ligne 00010 - Article MAT-100 - Qté 100.000 - Date livraison 01/04/2024",
            "Ligne 00020 - Article mat-200 - Qté 500.000 - Date livraison 10/04/2024",
        }, lines);
        // The last schedule of order 4500000002 has the unparsable date 00000000, which is printed
        // raw.
        Assert.EndsWith("Qté 40.000 - Date livraison 00000000", Output(() => SapService.AfficherLignesCommande("4500000002")).Trim());
    }

    [Fact]
    public void TesterCommandeVentePadsTheDocumentAndPrintsEachLine()
    {
        string output = Output(() => SapService.TesterCommandeVente("12345"));

        Assert.Contains("Ligne 000010 | Article: MAT-100 | Vis inox M6 | Qté: 250.000", output);
        Assert.Contains("Ligne 000020 | Article: MAT-200 | Ecrou M6 | Qté: 500.000", output);
    }

    [Fact]
    public void UnknownOrdersPrintNoneFoundAndFailuresPrintErreur()
    {
        string empty = Path.Combine(Path.GetTempPath(), "norvito-empty");
        Directory.CreateDirectory(empty);
        File.WriteAllText(Path.Combine(empty, "PO_ITEMS.csv"), "PO_NUMBER\n");
        File.WriteAllText(Path.Combine(empty, "PO_ITEM_SCHEDULES.csv"), "PO_NUMBER\n");

        Assert.Contains("Aucun article trouvé pour la commande " + SampleOrder, Output(SapService.TestGetPoDetail, empty));
        // Order 999 and sales document 999 are looked up in the normal data folder and match no
        // rows there.
        Assert.Contains("[INFO] Aucun poste trouvé pour la commande.", Output(() => SapService.GetPostesCommande("999")));
        Assert.Equal("Aucune ligne trouvée.", Output(() => SapService.TesterCommandeVente("999")).Trim());
        Assert.StartsWith("Erreur : ", Output(() => SapService.TesterCommandeVente("12345"), Path.Combine(empty, "missing")));
    }

    [Fact]
    public void GetPoDetailAndGetPoItemsGiveEachItemOfTheOrder()
    {
        // Both calls must give the same items in the same order.
        foreach (var items in new[] { SapService.GetPoDetail(SampleOrder), SapService.GetPoItems(SampleOrder) })
        {
            Assert.Equal(new[] { "00010", "00020" }, items.Select(i => i.ItemNumber));
            // Material numbers keep the case they are stored with, as mat-200 shows.
            Assert.Equal(new[] { "MAT-100", "mat-200" }, items.Select(i => i.MaterialNumber));
            Assert.Equal("Vis inox M6", items[0].Description);
        }
    }

    [Fact]
    public void GetPoItemsByMaterialFindsTheItemsOfEveryOrder()
    {
        var items = SapService.GetPoItemsByMaterial("MAT-100");

        Assert.Equal(new[] { SampleOrder, "4500000002" }, items.Select(i => i.PurchaseOrderNumber));
        Assert.All(items, i => Assert.Equal("00010", i.ItemNumber));
    }

    [Fact]
    public void GetPoListGivesEachOrderOnceAndPrintsIt()
    {
        List<string> orders = null;
        string output = Output(() => orders = SapService.GetPoList());

        // SampleOrder has two item rows but appears once here.
        Assert.Equal(new[] { SampleOrder, "4500000002" }, orders);
        // The printed list numbers its orders from 1.
        Assert.Contains("PO 2: 4500000002", output);
    }

    [Fact]
    public void GetPoItemByMaterialMatchesExactlyOrByPrefixWithAStar()
    {
        Func<string, string[]> match = filter =>
            SapService.GetPoItemByMaterial(SampleOrder, filter).Select(i => i.ItemNumber + " " + i.MaterialNumber).ToArray();

        // Matching trims the filter and ignores case. It needs the whole material unless the
        // filter ends with a star, and a lone star matches every item. The matched material comes
        // back upper-cased, as MAT-200 for the stored mat-200.
        Assert.Equal(new[] { "00010 MAT-100" }, match(" mat-100 "));
        Assert.Equal(new[] { "00020 MAT-200" }, match("MAT-200"));
        Assert.Empty(match("MAT-2"));
        Assert.Equal(new[] { "00020 MAT-200" }, match("Mat-2*"));
        Assert.Equal(2, match("*").Length);
    }
}
