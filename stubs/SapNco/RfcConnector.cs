// A stand-in for SAP's .NET Connector (SAP.Middleware.Connector), which no registry here serves:
// only the types and members that norvito calls. Invoke hands each call to SapSystem, the stand-in
// for the SAP system beside this file; nothing connects to any address.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAP.Middleware.Connector
{
    public interface IDestinationConfiguration
    {
        RfcConfigParameters GetParameters(string destinationName);
    }

    public class RfcConfigParameters : Dictionary<string, string>
    {
    }

    public static class RfcDestinationManager
    {
        public delegate void ConfigurationChangeHandler(string destinationName, EventArgs args);

        private static IDestinationConfiguration configuration;

        public static void RegisterDestinationConfiguration(IDestinationConfiguration config)
        {
            if (configuration != null)
                throw new InvalidOperationException("A destination configuration is already registered.");
            configuration = config;
        }

        public static bool IsDestinationConfigurationRegistered() => configuration != null;

        public static RfcDestination GetDestination(string name)
        {
            if (configuration == null)
                throw new InvalidOperationException("No destination configuration is registered.");
            if (configuration.GetParameters(name) == null)
                throw new InvalidOperationException($"Destination {name} is not configured.");
            // The destination returned here keeps none of the configured parameters and opens no
            // connection, unlike the real connector, which logs on with those parameters when a
            // function is invoked.
            return new RfcDestination();
        }
    }

    public class RfcDestination
    {
        public RfcRepository Repository { get; } = new RfcRepository();
    }

    public class RfcRepository
    {
        /// <summary>
        /// Any name gives a function here, with no metadata. The real repository looks the function
        /// up in the SAP system and throws for one that does not exist.
        /// </summary>
        public IRfcFunction CreateFunction(string name) => new RfcFunction(name);
    }

    public interface IRfcStructure
    {
        string GetString(string name);
        void SetValue(string name, string value);
    }

    public interface IRfcTable : IRfcStructure, IEnumerable<IRfcStructure>
    {
        int Count { get; }
        int RowCount { get; }
        int CurrentIndex { get; set; }
        void Append();
    }

    public interface IRfcFunction
    {
        void SetValue(string name, string value);
        IRfcTable GetTable(string name);
        IRfcStructure GetStructure(string name);
        void Invoke(RfcDestination destination);
    }

    internal class RfcStructure : IRfcStructure
    {
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

        /// <summary>
        /// A name that was never set reads as an empty string here. The real connector checks the
        /// name against the function's metadata and throws for one it does not know.
        /// </summary>
        public string GetString(string name) => Fields.TryGetValue(name, out var value) ? value : "";

        public void SetValue(string name, string value) => Fields[name] = value;

        public override string ToString() => string.Join(" ", Fields.Select(f => $"{f.Key}={f.Value}"));
    }

    internal class RfcTable : IRfcTable
    {
        internal readonly List<RfcStructure> Rows = new List<RfcStructure>();

        public int Count => Rows.Count;
        public int RowCount => Rows.Count;
        public int CurrentIndex { get; set; }

        public void Append()
        {
            Rows.Add(new RfcStructure());
            CurrentIndex = Rows.Count - 1;
        }

        public string GetString(string name) => Rows[CurrentIndex].GetString(name);
        public void SetValue(string name, string value) => Rows[CurrentIndex].SetValue(name, value);
        public override string ToString() => Rows[CurrentIndex].ToString();

        public IEnumerator<IRfcStructure> GetEnumerator() => Rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal class RfcFunction : IRfcFunction
    {
        internal readonly string Name;
        internal readonly RfcStructure Imports = new RfcStructure();
        private readonly Dictionary<string, RfcStructure> structures = new Dictionary<string, RfcStructure>();
        private readonly Dictionary<string, RfcTable> tables = new Dictionary<string, RfcTable>();

        internal RfcFunction(string name)
        {
            Name = name;
        }

        public void SetValue(string name, string value) => Imports.SetValue(name, value);

        public IRfcTable GetTable(string name) => Table(name);

        public IRfcStructure GetStructure(string name)
        {
            if (!structures.TryGetValue(name, out var structure))
                structures[name] = structure = new RfcStructure();
            return structure;
        }

        public void Invoke(RfcDestination destination) => SapSystem.Call(this);

        internal RfcTable Table(string name)
        {
            if (!tables.TryGetValue(name, out var table))
                tables[name] = table = new RfcTable();
            return table;
        }
    }
}
