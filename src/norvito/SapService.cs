/*
 * Calls SAP function modules over RFC through the SAP .NET Connector to read purchase order and
 * sales order data, and either prints the rows to the console or turns them into PoItem lists.
 * Each method gets the destination, creates the function from the destination's repository,
 * optionally sets import values or fills a selection table, invokes it, and then reads the result
 * tables row by row. Only TesterCommandeVente, GetPoItemByMaterial and GetPoItems register
 * MySapDestinationConfig before asking for the destination. The others expect a configuration to
 * be registered already when they run. Each call creates a fresh function object, so no call state
 * carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SAP.Middleware.Connector;

namespace norvito
{
    /// <summary>
    /// The class is static and has no fields, so its methods share nothing except the connector's
    /// own destination registry.
    /// </summary>
    public static class SapService
    {
        /// <summary>
        /// Prints every row of PO_ITEMS for one fixed purchase order number, to show the raw row
        /// content the connector returns.
        /// </summary>
        public static void DebugPoDetailRaw()
        {
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETDETAIL");
            function.SetValue("PURCHASEORDER", "5600043561/QC4600013748-9");
            function.Invoke(destination);

            IRfcTable poItems = function.GetTable("PO_ITEMS");
            Console.WriteLine($"Nombre d’articles trouvés : {poItems.Count}\r\n");

            for (int i = 0; i < poItems.RowCount; i++)
            {
                // Moving the table cursor before printing makes row i the current row of the table
                // object being written.
                poItems.CurrentIndex = i;
                Console.WriteLine($"[{i}] {poItems}\r\n");
            }
        }

        /// <summary>
        /// Prints one formatted line per item of the same fixed purchase order, and returns early
        /// with a message when PO_ITEMS comes back empty.
        /// </summary>
        public static void TestGetPoDetail()
        {
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");

            var function = destination.Repository.CreateFunction("BAPI_PO_GETDETAIL");

            string poNumber = "5600043561/QC4600013748-9";
            function.SetValue("PURCHASEORDER", poNumber);
            function.Invoke(destination);

            var poItems = function.GetTable("PO_ITEMS");
            if (poItems.Count == 0)
            {
                Console.WriteLine($"Aucun article trouvé pour la commande {poNumber}\r\n");
                return;
            }

            foreach (IRfcStructure item in poItems)
            {
                string itemNo = item.GetString("PO_ITEM");
                string material = item.GetString("MATERIAL");
                string shortText = item.GetString("SHORT_TEXT");
                string qty = item.GetString("QUANTITY");
                string unit = item.GetString("PO_UNIT");
                string deliveryDate = item.GetString("DELIV_DATE");

                // Conversion de la date si besoin
                string formattedDeliveryDate;
                // DELIV_DATE arrives as eight yyyyMMdd digits. When it parses, it is shown as
                // dd/MM/yyyy; otherwise the raw string is printed, so an empty or malformed date
                // still appears.
                if (DateTime.TryParseExact(deliveryDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
                    formattedDeliveryDate = parsedDate.ToString("dd/MM/yyyy");
                else
                    formattedDeliveryDate = deliveryDate;

                Console.WriteLine($"Poste {itemNo} | Article {material} | {shortText} | Qté: {qty} {unit} | Liv: {formattedDeliveryDate}\r\n");
            }
        }

        /// <summary>
        /// Queries BAPI_PO_GETITEMS by purchase order number through a selection table rather than
        /// a scalar import, then prints the item, quantity and net price of each returned row.
        /// </summary>
        public static void GetPostesCommande(string poNumber)
        {
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETITEMS");

            // On passe par la structure d'entrée PO_ITEMS_SEL
            IRfcTable poItemsSel = function.GetTable("PO_ITEMS_SEL");
            // Append adds an empty selection row and makes it current, so the SetValue that
            // follows writes PO_NUMBER into that new row; without it there would be no row to hold
            // the value.
            poItemsSel.Append();
            poItemsSel.SetValue("PO_NUMBER", poNumber);

            function.Invoke(destination);

            IRfcTable poItems = function.GetTable("PO_ITEMS");

            if (poItems.RowCount == 0)
            {
                Console.WriteLine("[INFO] Aucun poste trouvé pour la commande.\r\n");
                return;
            }

            foreach (IRfcStructure item in poItems)
            {
                string itemNo = item.GetString("PO_ITEM");
                string material = item.GetString("MATERIAL");
                string description = item.GetString("SHORT_TEXT");
                string qty = item.GetString("QUANTITY");
                string unit = item.GetString("PO_UNIT");
                string price = item.GetString("NET_PRICE");
                string currency = item.GetString("CURRENCY");

                Console.WriteLine($"Poste {itemNo} | Article {material} | {description} | Qté: {qty} {unit} | Prix: {price} {currency}\r\n");
            }
        }


        /// <summary>
        /// Prints the schedule lines of one purchase order item, one line per schedule whose
        /// delivery date parses.
        /// </summary>
        public static void GetEcheances(string poNumber, string itemNumber)
        {
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETITEMSREL");

            function.SetValue("PURCHASEORDER", poNumber);
            // The item number is left-padded with zeros to five characters, so "10" is sent as
            // "00010"; a value of five or more characters is sent unchanged.
            function.SetValue("PO_ITEM", itemNumber.PadLeft(5, '0'));

            function.Invoke(destination);

            IRfcTable echeances = function.GetTable("PO_ITEM_SCHEDULES");

            foreach (IRfcStructure e in echeances)
            {
                string dateStr = e.GetString("DELIV_DATE");
                string qty = e.GetString("QUANTITY");
                // A schedule whose DELIV_DATE is not a valid yyyyMMdd value is skipped entirely,
                // whereas TestGetPoDetail and AfficherLignesCommande print the raw text. The
                // printed item number is the caller's unpadded value.
                if (DateTime.TryParseExact(dateStr, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
                {
                    Console.WriteLine($"Echéance {itemNumber} | {parsedDate:dd/MM/yyyy} | Qté: {qty}\r\n");
                }
            }
        }

        /// <summary>
        /// Reads the items and the schedules in one BAPI_PO_GETDETAIL call, requesting both with
        /// the X flags, and prints each schedule under the item it belongs to.
        /// </summary>
        public static void AfficherLignesCommande(string poNumber)
        {
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");

            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETDETAIL");
            function.SetValue("PURCHASEORDER", poNumber);
            function.SetValue("ITEMS", "X");
            function.SetValue("SCHEDULES", "X");
            function.Invoke(destination);

            IRfcTable items = function.GetTable("PO_ITEMS");
            IRfcTable schedules = function.GetTable("PO_ITEM_SCHEDULES");

            for (int i = 0; i < items.RowCount; i++)
            {
                // Both tables are read through their cursors, so GetString returns data from
                // whichever row CurrentIndex last selected. The inner loop moves only the
                // schedules cursor, which keeps itemNo and material valid for the whole scan.
                items.CurrentIndex = i;

                string itemNo = items.GetString("PO_ITEM");
                string material = items.GetString("MATERIAL");

                // Each item rescans the whole schedule table, so 10 items and 30 schedules take
                // 300 comparisons. A schedule is paired with an item only when their PO_ITEM
                // strings are equal.
                for (int j = 0; j < schedules.RowCount; j++)
                {
                    schedules.CurrentIndex = j;

                    if (schedules.GetString("PO_ITEM") == itemNo)
                    {
                        string qty = schedules.GetString("QUANTITY");
                        string deliveryDate = schedules.GetString("DELIV_DATE");

                        string formattedDate = deliveryDate;
                        // A date that is not yyyyMMdd, such as a blank 00000000, prints as SAP gave it.
                        if (DateTime.TryParseExact(deliveryDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
                        {
                            formattedDate = parsedDate.ToString("dd/MM/yyyy");
                        }

                        Console.WriteLine($"Ligne {itemNo} - Article {material} - Qté {qty} - Date livraison {formattedDate}{Environment.NewLine}");
                    }
                }
            }
        }

        /// <summary>
        /// Prints the lines of a sales order, registering the destination configuration first if
        /// none is registered yet. Any failure is reported as a console message instead of being
        /// thrown.
        /// </summary>
        public static void TesterCommandeVente(string salesOrderNumber)
        {
            try
            {
                // The check keeps repeat calls from registering a second configuration after the
                // first call has done so.
                if (!RfcDestinationManager.IsDestinationConfigurationRegistered())
                {
                    RfcDestinationManager.RegisterDestinationConfiguration(new MySapDestinationConfig());
                }

                RfcDestination destination = RfcDestinationManager.GetDestination("PROD");
                IRfcFunction function = destination.Repository.CreateFunction("BAPI_SALESORDER_GETDETAIL");

                // Sales document numbers are left-padded with zeros to ten characters, so "12345"
                // becomes "0000012345".
                function.SetValue("SALESDOCUMENT", salesOrderNumber.PadLeft(10, '0'));
                function.Invoke(destination);

                IRfcTable items = function.GetTable("ORDER_ITEMS");

                if (items.Count == 0)
                {
                    Console.WriteLine("Aucune ligne trouvée.");
                    return;
                }

                Console.WriteLine("Détails des lignes de commande :");
                foreach (IRfcStructure item in items)
                {
                    string itemNo = item.GetString("ITM_NUMBER");
                    string material = item.GetString("MATERIAL");
                    string shortText = item.GetString("SHORT_TEXT");
                    string qty = item.GetString("REQ_QTY");

                    Console.WriteLine($"Ligne {itemNo} | Article: {material} | {shortText} | Qté: {qty}");
                }
            }
            catch (Exception ex)
            {
                // Every exception from registration, connection, invoke or row reading ends up
                // here, so the caller sees no error beyond the printed message.
                Console.WriteLine("Erreur : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the items of one purchase order as PoItem objects holding the item number,
        /// material and short text; PurchaseOrderNumber is left null.
        /// </summary>
        public static List<PoItem> GetPoDetail(string poNumber)
        {
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETDETAIL");

            function.SetValue("PURCHASEORDER", poNumber);
            function.SetValue("ITEMS", "X");
            function.SetValue("HISTORY", "X");
            function.SetValue("HEADER_TEXTS", "X");
            function.SetValue("SCHEDULES", "X");

            function.Invoke(destination);

            IRfcTable items = function.GetTable("PO_ITEMS");

            List<PoItem> poItems = new List<PoItem>();

            foreach (IRfcStructure item in items)
            {
                poItems.Add(new PoItem
                {
                    ItemNumber = item.GetString("PO_ITEM"),
                    MaterialNumber = item.GetString("MATERIAL"),
                    Description = item.GetString("SHORT_TEXT")
                });
            }

            // An order with no items yields an empty list, not null.
            return poItems;
        }

        /// <summary>
        /// Retrieves purchase order items containing a specific material
        /// </summary>
        /// <param name="materialCode">Material code to search for</param>
        /// <param name="sapDestination">SAP destination</param>
        /// <returns>List of PO items containing the specified material</returns>
        public static List<PoItem> GetPoItemsByMaterial(string materialCode, string sapDestination = "PROD")
        {
            // The list is created before the try, so on a SAP error the method still returns a
            // list: empty, or holding the rows added before the failure.
            List<PoItem> results = new List<PoItem>();

            try
            {
                // Here the caller chooses the destination name, which defaults to PROD; every
                // other method always uses PROD.
                RfcDestination destination = RfcDestinationManager.GetDestination(sapDestination);
                IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETITEMS");

                // Set query parameters
                IRfcStructure selectionStruct = function.GetStructure("SELECTION_BY_MATERIAL");
                // GetStructure returns the function's own import structure, so setting MATERIAL on
                // it changes what Invoke sends.
                selectionStruct.SetValue("MATERIAL", materialCode);

                // Execute the BAPI
                function.Invoke(destination);

                // Process results
                IRfcTable poItemsTable = function.GetTable("PO_ITEMS");

                // This is the only method that fills PurchaseOrderNumber, since these rows are not
                // tied to a single order given by the caller.
                foreach (IRfcStructure item in poItemsTable)
                {
                    results.Add(new PoItem
                    {
                        ItemNumber = item.GetString("PO_ITEM"),
                        MaterialNumber = item.GetString("MATERIAL"),
                        Description = item.GetString("SHORT_TEXT"),
                        PurchaseOrderNumber = item.GetString("PO_NUMBER")
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a modal message box, which blocks the calling thread until
                // the user closes it; the method then returns normally.
                MessageBox.Show("Erreur SAP : " + ex.Message);
            }

            return results;
        }

        /// <summary>
        /// Calls BAPI_PO_GETLIST with no inputs and returns at most the first 100 purchase order
        /// numbers, also printing each one numbered from 1.
        /// </summary>
        public static List<string> GetPoList()
        {
            List<string> poList = new List<string>();

            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETLIST");

            function.Invoke(destination);

            IRfcTable poHeaders = function.GetTable("PO_HEADERS");

            // Math.Min caps the loop: with 250 headers only rows 0 to 99 are read, and with 40
            // headers all 40 are read.
            int count = Math.Min(100, poHeaders.RowCount);

            for (int i = 0; i < count; i++)
            {
                poHeaders.CurrentIndex = i;
                string poNumber = poHeaders.GetString("PO_NUMBER");
                poList.Add(poNumber);
                Console.WriteLine($"PO {i + 1}: {poNumber}");
            }

            return poList;
        }

        /// <summary>
        /// Returns the items of one purchase order whose material matches materialFilter, comparing
        /// case-insensitively after trimming; materialFilter must not be null.
        /// </summary>
        public static List<PoItem> GetPoItemByMaterial(string poNumber, string materialFilter)
        {
            // Enregistrement de la configuration de l'environnement
            if (!RfcDestinationManager.IsDestinationConfigurationRegistered())
            {
                RfcDestinationManager.RegisterDestinationConfiguration(new MySapDestinationConfig());
            }

            // Connexion RFC
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");

            // RFC Function pour récupérer les postes d'achat
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETDETAIL");
            function.SetValue("PURCHASEORDER", poNumber);

            // Appel de la fonction RFC
            function.Invoke(destination);

            // Liste des postes d'achat
            List<PoItem> poItems = new List<PoItem>();

            // Obtention de la table contenant les postes d'achat
            IRfcTable itemTable = function.GetTable("PO_ITEMS");

            // Detect if we have any wildcards in the material filter
            bool hasWildcard = materialFilter.Contains("*");

            // Remove wildcards to get the prefix to match
            string materialPrefix = materialFilter.Replace("*", "").Trim().ToUpper();

            // Itération à travers les postes d'achat
            foreach (IRfcStructure item in itemTable)
            {
                // The material is trimmed and upper-cased once here, and the returned PoItem
                // carries this normalised form, whereas GetPoItems stores the raw text.
                string materialNumber = item.GetString("MATERIAL").Trim().ToUpper();

                // Filtrage par MATERIAL (vérifie si l'article commence par le préfixe)
                if (hasWildcard)
                {
                    // Any asterisk turns the filter into a prefix match, wherever the asterisks
                    // were. "ab*" and "*AB" both become prefix AB and match AB123, and "*" alone
                    // gives an empty prefix that matches every item.
                    if (materialNumber.StartsWith(materialPrefix))
                    {
                        poItems.Add(new PoItem
                        {
                            ItemNumber = item.GetString("PO_ITEM"),
                            MaterialNumber = materialNumber,
                            Description = item.GetString("SHORT_TEXT")
                        });
                    }
                }
                else
                {
                    // Without an asterisk the match is exact after normalisation, so a filter of "
                    // ab123 " matches AB123 but not AB1234.
                    if (materialNumber == materialPrefix)
                    {
                        poItems.Add(new PoItem
                        {
                            ItemNumber = item.GetString("PO_ITEM"),
                            MaterialNumber = materialNumber,
                            Description = item.GetString("SHORT_TEXT")
                        });
                    }
                }
            }

            return poItems;
        }

        /// <summary>
        /// Returns each item of one purchase order as a PoItem holding the raw item number,
        /// material and short text, registering the destination configuration first when none is
        /// registered.
        /// </summary>
        public static List<PoItem> GetPoItems(string poNumber)
        {
            // Enregistrement de la configuration de l'environnement
            if (!RfcDestinationManager.IsDestinationConfigurationRegistered())
            {
                RfcDestinationManager.RegisterDestinationConfiguration(new MySapDestinationConfig());
            }

            // Connexion RFC
            RfcDestination destination = RfcDestinationManager.GetDestination("PROD");

            // RFC Function pour récupérer les postes d'achat
            IRfcFunction function = destination.Repository.CreateFunction("BAPI_PO_GETDETAIL");

            // Set the parameters for the function
            function.SetValue("PURCHASEORDER", poNumber);

            // Appel de la fonction RFC
            function.Invoke(destination);

            // Liste des postes d'achat
            List<PoItem> poItems = new List<PoItem>();

            // Obtention de la table contenant les postes d'achat
            IRfcTable itemTable = function.GetTable("PO_ITEMS");

            // Itération à travers les postes d'achat et création d'objets PoItem
            foreach (IRfcStructure item in itemTable)
            {
                poItems.Add(new PoItem
                {
                    ItemNumber = item.GetString("PO_ITEM"),
                    MaterialNumber = item.GetString("MATERIAL"),
                    Description = item.GetString("SHORT_TEXT")
                });
            }

            // An order without items gives an empty list.
            return poItems;
        }

    }
}
