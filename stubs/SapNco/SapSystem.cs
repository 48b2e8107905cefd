// A plain stand-in for the SAP system behind the connector stand-in: it answers the five BAPIs that
// norvito calls, computing each answer from the call's import values and the rows of the
// ;-separated files (first line the field names) in the folder that SAP_STANDIN_DATA names, read
// at each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SAP.Middleware.Connector
{
    internal static class SapSystem
    {
        internal static void Call(RfcFunction function)
        {
            string folder = Environment.GetEnvironmentVariable("SAP_STANDIN_DATA");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                throw new InvalidOperationException($"SAP stand-in: no data folder '{folder}' (set SAP_STANDIN_DATA).");

            string po = function.Imports.GetString("PURCHASEORDER");
            switch (function.Name)
            {
                case "BAPI_PO_GETDETAIL":
                    Answer(function, "PO_ITEMS", Read(folder, "PO_ITEMS").Where(r => r["PO_NUMBER"] == po));
                    Answer(function, "PO_ITEM_SCHEDULES", Read(folder, "PO_ITEM_SCHEDULES").Where(r => r["PO_NUMBER"] == po));
                    break;
                case "BAPI_PO_GETITEMS":
                    var orders = function.Table("PO_ITEMS_SEL").Rows.Select(r => r.GetString("PO_NUMBER")).ToList();
                    string material = function.GetStructure("SELECTION_BY_MATERIAL").GetString("MATERIAL");
                    Answer(function, "PO_ITEMS", Read(folder, "PO_ITEMS").Where(r =>
                        (orders.Count == 0 || orders.Contains(r["PO_NUMBER"])) && (material == "" || r["MATERIAL"] == material)));
                    break;
                case "BAPI_PO_GETITEMSREL":
                    string item = function.Imports.GetString("PO_ITEM");
                    Answer(function, "PO_ITEM_SCHEDULES", Read(folder, "PO_ITEM_SCHEDULES").Where(r => r["PO_NUMBER"] == po && r["PO_ITEM"] == item));
                    break;
                case "BAPI_PO_GETLIST":
                    // Every distinct order number in PO_ITEMS comes back whatever the imports,
                    // each row holding only PO_NUMBER. The real BAPI_PO_GETLIST selects headers by
                    // its import parameters and fills more fields.
                    Answer(function, "PO_HEADERS", Read(folder, "PO_ITEMS").Select(r => r["PO_NUMBER"]).Distinct()
                        .Select(n => new Dictionary<string, string> { ["PO_NUMBER"] = n }));
                    break;
                case "BAPI_SALESORDER_GETDETAIL":
                    string document = function.Imports.GetString("SALESDOCUMENT");
                    Answer(function, "ORDER_ITEMS", Read(folder, "ORDER_ITEMS").Where(r => r["SALESDOCUMENT"] == document));
                    break;
                default:
                    throw new InvalidOperationException($"SAP stand-in: function {function.Name} is not known.");
            }
        }

        private static IEnumerable<Dictionary<string, string>> Read(string folder, string table)
        {
            string[] lines = File.ReadAllLines(Path.Combine(folder, table + ".csv"));
            string[] names = lines[0].Split(';');
            return lines.Skip(1).Where(l => l.Length > 0).Select(l => l.Split(';'))
                .Select(cells => Enumerable.Range(0, names.Length).ToDictionary(i => names[i], i => cells[i]));
        }

        private static void Answer(RfcFunction function, string tableName, IEnumerable<Dictionary<string, string>> rows)
        {
            RfcTable table = function.Table(tableName);
            table.Rows.Clear();
            foreach (var row in rows)
            {
                table.Append();
                foreach (var field in row)
                    table.SetValue(field.Key, field.Value);
            }
            table.CurrentIndex = 0;
        }
    }
}
