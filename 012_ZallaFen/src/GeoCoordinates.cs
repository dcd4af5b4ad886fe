/*
 * Holds a point's latitude and longitude plus optional address text, a tooltip and a checked flag.
 * It supplies the geometry tours build on: haversine great-circle distances, computed in C# or as
 * a SQL query over tblCities, and rhumb-line bearings. Instance helpers pass this as the first
 * point to the static versions. Equality and hashing use only the coordinates, and ToParamString
 * and FillFromParamString share eight keys so a point can round-trip through that format.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace ZallaFen
{
    public class GeoCoordinates
    {
        //X & Y
        private double dblLongitude = 0;
        private double dblLatitude = 0;
        private string msCity;
        private string msZip;
        private string msState;
        private string msStreet;
        private string msTooltip = "";
        /// <summary>
        /// New points are checked; FillFromParamString keeps that when the Checked value is empty.
        /// </summary>
        private bool mbChecked = true;

        public GeoCoordinates()
        {
        }

        public GeoCoordinates(double Latitude, double Longitude)
        {
            dblLongitude = Longitude;
            dblLatitude = Latitude;
        }

        public GeoCoordinates(double Latitude, double Longitude, string City, string Zip)
        {
            dblLongitude = Longitude;
            dblLatitude = Latitude;
            msCity = City;
            msZip = Zip;
        }

        public GeoCoordinates(double Latitude, double Longitude, string City, string Zip, string Street)
        {
            dblLongitude = Longitude;
            dblLatitude = Latitude;
            msCity = City;
            msZip = Zip;
            msStreet = Street;
        }

        public GeoCoordinates(ParamString ps)
        {
            FillFromParamString(ps);
        }
        
        public double Longitude
        {
            set { dblLongitude = value; }
            get { return dblLongitude; }
        }

        public double Latitude
        {
            set { dblLatitude = value; }
            get { return dblLatitude; }
        }

        public string City
        {
            set { msCity = value; }
            get { return msCity; }
        }

        public string Zip
        {
            set { msZip = value; }
            get { return msZip; }
        }

        public string Street
        {
            set { msStreet = value; }
            get { return msStreet; }
        }

        public string State
        {
            set { msState = value; }
            get { return msState; }
        }

        public string Tooltip
        {
            set { msTooltip = value; }
            get { return msTooltip; }
        }

        public  bool IsChecked
        {
            set { mbChecked = value; }
            get { return mbChecked; }
        }

        /// <summary>
        /// Haversine: a is the squared half-chord and c the central angle; radius × c is divided by
        /// 1000 and rounded to two decimals. Example: (0,0) to (1,0) gives c ≈ 0.0174533 and
        /// 6376500 × 0.0174533 ≈ 111290.9, so 111.29. Any exception leaves the result at 0.
        /// </summary>
        public  static double GetDistance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double Distance = 0;

            try
            {
                var degreesToRadians = (Math.PI / 180.0);
                var dLat1InRad = latitude1 * degreesToRadians;
                var dLong1InRad = longitude1 * degreesToRadians;
                var dLat2InRad = latitude2 * degreesToRadians;
                var dLong2InRad = longitude2 * degreesToRadians;
                var dLongitude = dLong2InRad - dLong1InRad;
                var a = Math.Pow(Math.Sin((dLat2InRad - dLat1InRad) / 2), 2)
                        + Math.Cos(dLat1InRad) * Math.Cos(dLat2InRad) * Math.Pow(Math.Sin(dLongitude / 2), 2);

                // GetQuery's SQL uses this same radius literal, so both paths give matching
                // distances.
                double EARTH_RADIUS = 6.3765E6;

                var c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
                Distance = Math.Round((EARTH_RADIUS * c) / 1000.0, 2);
            }
            catch (Exception ex)
            {
            }
            return (Distance);
        }

        public static double GetDistance(GeoCoordinates place1, GeoCoordinates place2)
        {
            return GetDistance(place1.Latitude, place1.Longitude, place2.Latitude, place2.Longitude);
        }

        public static double GetBearing(GeoCoordinates place1, GeoCoordinates place2)
        {
            return GetBearing(place1.Latitude, place1.Longitude, place2.Latitude, place2.Longitude);
        }

        /// <summary>
        /// Rhumb-line bearing in degrees, clockwise from north, where y is the difference of
        /// Mercator latitudes ln(tan(φ/2 + π/4)). Example: (0,0) to (0,1) gives y = 0 and dLon ≈
        /// 0.01745, so atan2 is π/2 and the bearing is 90.
        /// </summary>
        public static double GetBearing(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            var dLon = ToRad(longitude2 - longitude1);
            var y = Math.Log(Math.Tan(ToRad(latitude2) / 2 + Math.PI / 4) / Math.Tan(ToRad(latitude1) / 2 + Math.PI / 4));
            // Takes the shorter way over the ±180° meridian: from longitude 170 to -170, dLon is
            // -340°, which becomes 2π + dLon, i.e. +20° eastward.
            if (Math.Abs(dLon) > Math.PI)
                dLon = dLon > 0 ? -(2 * Math.PI - dLon) : (2 * Math.PI + dLon);
            return ToBearing(Math.Atan2(dLon, y));
        }

        private static double ToRad(double degrees)
        {
            return (degrees * (Math.PI / 180));
        }

        private static double ToDegrees(double radians)
        {
            return (radians * 180) / Math.PI;
        }


        /// <summary>
        /// Adding 360 before the modulo lifts negative angles into range, so -90 becomes 270.
        /// </summary>
        private static double ToBearing(double radians)
        {
            // convert radians to degrees (as bearing: 0...360)
            return (ToDegrees(radians) + 360) % 360;
        }

        /// <summary>
        /// Returns SQL that lists every tblCities row with a Distance column from the given point,
        /// repeating GetDistance in nested derived tables. BQ1 adds the point as LatDestination and
        /// LongDestination, BQ2 converts to radians, BQ3 takes the longitude difference, BQ4 the
        /// haversine term d3, BQ5 Y = √d3 and X = √(1−d3), and BQ6 an ArcTan2 built from IIF, ATN
        /// and SGN. The outer select scales and rounds like GetDistance; rows come back unordered.
        /// </summary>
        public static string GetQuery(double latitude1, double longitude1)
        {
            // The coordinates are inlined as literals; turning a decimal comma into a dot keeps
            // them valid SQL numbers when the current culture formats 50,7 instead of 50.7.
            string Query =
                "SELECT Country, City, Zip, State, Longitude, Latitude, ROUND((6376500.0 * (2.0 * ArcTan2)) / 1000.0, 2) AS Distance FROM (SELECT BQ5.*,IIF(X=0, 1.5707963267949 * sgn(y),IIF(x>0, ATN((Y/X)), IIF(y=0, ATN((Y/X)) + 3.14159265358979 * sgn(Y) + 3.14159265358979, ATN((Y/X)) + 3.14159265358979 * sgn(Y)))) AS ArcTan2 FROM (SELECT BQ4.*, Sqr(d3) AS Y, SQR(1.0 - d3) AS X FROM (SELECT BQ3.*, (SIN((d2 -d1) / 2.0))^2.0  + COS(d1)* COS(d2) * (SIN(num2/ 2.0) ^2.0) AS d3  FROM (Select BQ2.*, Longitude * (3.14159265358979 / 180.00) - num1 AS num2 FROM (SELECT BQ1.*, LatDestination * (3.14159265358979 / 180.00) AS  d1, LongDestination * (3.14159265358979 / 180.00) AS num1,Latitude  * (3.14159265358979 / 180.00) AS d2 FROM (SELECT ID, Country, City, Zip, State, Longitude, Latitude, " +
                latitude1.ToString().Replace(",", ".") + " AS LatDestination, " +
                longitude1.ToString().Replace(",", ".") +
                " AS LongDestination FROM tblCities) AS BQ1) AS BQ2) AS BQ3) AS BQ4) AS BQ5) AS BQ6";
            return Query;
        }

        public static string GetQuery(GeoCoordinates place1)
        {
            return GetQuery(place1.Latitude, place1.Longitude);
        }

        public double GetDistance(double latitude2, double longitude2)
        {
            return GetDistance(this, new GeoCoordinates(latitude2, longitude2));
        }
        public double GetDistance(GeoCoordinates place2)
        {
            return GetDistance(this, place2);
        }

        public double GetBearing(double latitude2, double longitude2)
        {
            return GetBearing(this, new GeoCoordinates(latitude2, longitude2));
        }

        public double GetBearing(GeoCoordinates place2)
        {
            return GetBearing(this, place2);
        }



        /// <summary>
        /// Compares only Latitude and Longitude, ignoring City, Zip, Street, State, Tooltip and
        /// IsChecked, so two records at the same spot are equal; double.Equals, unlike ==, treats
        /// NaN as equal to NaN.
        /// </summary>
        protected bool Equals(GeoCoordinates other)
        {
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((GeoCoordinates)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same two fields Equals compares, so equal points share a hash;
                // unchecked lets the multiplication by 397 wrap.
                return (Latitude.GetHashCode() * 397) ^ Longitude.GetHashCode();
            }
        }

        public GeoCoordinates Copy()
        {
            // Copies all eight properties into a new instance, so changing the copy leaves this
            // point untouched.
            return new GeoCoordinates(Latitude, Longitude, City, Zip) { State = State, Tooltip = Tooltip, Street = Street, IsChecked = IsChecked };
        }

        #region Formatting

        /// <summary>
        /// Formats as "City: latitude - longitude", e.g. Bonn, 50.7, 7.1 gives "Bonn: 50.7 - 7.1".
        /// A coordinate of exactly 0 counts as unset and is left out, so latitude 0 gives "Bonn -
        /// 7.1"; decimal commas become dots.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            if (!string.IsNullOrEmpty(msCity))
            {
                s = msCity;
            }
            if (dblLatitude != 0)
            {
                if (s != "")
                {
                    s += ": ";
                }
                s += dblLatitude.ToString().Replace(",", ".");
            }
            if (dblLongitude != 0)
            {
                if (s != "")
                {
                    s += " - ";
                }
                s += dblLongitude.ToString().Replace(",", ".");
            }
            return s;

        }

        /// <summary>
        /// Produces "latitude, longitude", e.g. "50.7, 7.1"; zero coordinates are omitted, so (0,
        /// 7.1) gives "7.1" and (0, 0) an empty string.
        /// </summary>
        public string ToShortString()
        {
            string s = "";
            if (dblLatitude != 0)
            {
                s += dblLatitude.ToString().Replace(",", ".");
            }
            if (dblLongitude != 0)
            {
                if (s != "")
                {
                    s += ", ";
                }
                s += dblLongitude.ToString().Replace(",", ".");
            }
            return s;
        }


        /// <summary>
        /// Builds "Tooltip (Zip - City) ", e.g. Office, 53111, Bonn gives "Office (53111 - Bonn) "
        /// with a trailing space; without a tooltip it is "53111 - Bonn". City appears only when
        /// Zip is set.
        /// </summary>
        public string Description()
        {
            string s = "";
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                s += this.Tooltip;
            }

            if (!string.IsNullOrEmpty(this.Zip))
            {
                if (s != "")
                {
                    s += " (";
                }
                s += this.Zip;
                if (!string.IsNullOrEmpty(this.City))
                {
                    if (s != "")
                    {
                        s += " - ";
                    }
                    s += this.City;
                }
                if (s.Contains(" ("))
                {
                    s += ") ";
                }
            }

            return s;
        }

        #endregion

        #region ParamString

        /// <summary>
        /// Writes exactly the keys FillFromParamString reads, so a point survives the round trip.
        /// </summary>
        public ParamString ToParamString()
        {
            ParamString ps = new ParamString("");
            ps.SetValue("City", this.City);
            ps.SetValue("Longitude", this.Longitude);
            ps.SetValue("Latitude", this.Latitude);
            ps.SetValue("Tooltip", this.Tooltip);
            ps.SetValue("State", this.State);
            ps.SetValue("Street", this.Street);
            ps.SetValue("Zip", this.Zip);
            ps.SetValue("Checked", this.IsChecked);

            return ps;
        }

        public void FillFromParamString(ParamString ps)
        {
            City = ps.GetValue("City").ToString();
            Zip = ps.GetValue("Zip").ToString();
            Street = ps.GetValue("Street").ToString();
            State = ps.GetValue("State").ToString();
            Tooltip = ps.GetValue("Tooltip").ToString();

            Longitude = DataHandler.CDouble(ps.GetValue("Longitude"));
            Latitude = DataHandler.CDouble(ps.GetValue("Latitude"));
            // Checked is applied only when present, so input without it keeps the current
            // IsChecked, which is true for a new instance.
            if (!string.IsNullOrEmpty(DataHandler.CString(ps.GetValue("Checked"))))
            {
                IsChecked = DataHandler.CBoolean(ps.GetValue("Checked"));
            }
        }

        public void FillFromParamString(string paramstring)
        {
            ParamString ps = new ParamString(paramstring);
            this.FillFromParamString(ps);
        }
	
	#endregion
    }
}
