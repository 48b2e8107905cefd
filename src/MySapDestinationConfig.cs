/*
 * Supplies SAP RFC connection settings by destination name to the connector. The name PROD gets
 * one fixed parameter set, any other name gets null, and change events are not supported.
 */
using SAP.Middleware.Connector;

public class MySapDestinationConfig : IDestinationConfiguration
{
    public RfcConfigParameters GetParameters(string destinationName)
    {
        // The comparison is exact and case-sensitive, so "prod" or "Prod" falls through to null.
        if (destinationName == "PROD")
        {
            RfcConfigParameters parms = new RfcConfigParameters();
            parms.Add("NAME", "PROD");
            parms.Add("ASHOST", "10.100.2.6");   // Application server
            parms.Add("SYSNR", "42");            // Instance number
            parms.Add("USER", "RFCUSER");
            parms.Add("PASSWD", "<PASSWORD>");
            parms.Add("CLIENT", "010");          // SAP client
            parms.Add("LANG", "FR");
            return parms;
        }
        return null;
    }

    /// <summary>
    /// Returning false tells the connector not to expect ConfigurationChanged notifications.
    /// </summary>
    public bool ChangeEventsSupported()
    {
        return false;
    }

    public event RfcDestinationManager.ConfigurationChangeHandler ConfigurationChanged;
}
