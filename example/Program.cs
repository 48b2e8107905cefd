using System;
using norvito;
using SAP.Middleware.Connector;

// Prints the items of the purchase order given as first argument, then each line with its schedules.
public static class Program
{
    public static void Main(string[] args)
    {
        RfcDestinationManager.RegisterDestinationConfiguration(new MySapDestinationConfig());

        foreach (PoItem item in SapService.GetPoItems(args[0]))
            Console.WriteLine($"{item.ItemNumber} | {item.MaterialNumber} | {item.Description}");

        SapService.AfficherLignesCommande(args[0]);
    }
}
