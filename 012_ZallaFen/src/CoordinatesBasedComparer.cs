/*
 * Sorts coordinates ascending by latitude, breaking ties by longitude; points equal in both
 * compare as 0, so duplicates end up adjacent.
 */
using System.Collections.Generic;

namespace ZallaFen
{
    public class CoordinatesBasedComparer : IComparer<GeoCoordinates>
    {
        public int Compare(GeoCoordinates a, GeoCoordinates b)
        {
            if (a.Latitude == b.Latitude && a.Longitude == b.Longitude)
                return 0;

            if (a.Latitude < b.Latitude || (a.Latitude == b.Latitude && a.Longitude < b.Longitude))
                return -1;


            return 1;
        }
    }
}
