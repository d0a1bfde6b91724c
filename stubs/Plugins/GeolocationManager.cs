// Stand-in for the device location service (no device here): latitude and longitude from env STANDIN_LOCATION "lat,lon" (default 0,0).
using System;
using System.Collections;
using System.Globalization;

public class GeolocationManager
{
    public static readonly GeolocationManager instance = new GeolocationManager();

    public double latitude, longitude;

    GeolocationManager() => Read();

    /// <summary>Reads the location again; a coroutine that ends at once.</summary>
    public IEnumerator Start()
    {
        Read();
        yield break;
    }

    void Read()
    {
        string[] parts = (Environment.GetEnvironmentVariable("STANDIN_LOCATION") ?? "").Split(',');
        latitude = longitude = 0;
        if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
            && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
        {
            latitude = lat;
            longitude = lon;
        }
    }
}
