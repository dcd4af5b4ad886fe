/*
 * Represents an ordered visiting sequence of GeoCoordinates and its open-path length, the sum of
 * consecutive GetDistance legs with no leg back to the start. The length is cached in Distance and
 * recomputed after each shuffle, which reorders the list in place. AsString and GenerateFile
 * serialise the sequence as pipe-separated key=value lines after a configuration header.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using static ZallaFen.AnsiFileHandler;

namespace ZallaFen
{
    public class GeoTour
    {
        private static readonly Random random = new Random();

        public List<GeoCoordinates> TourCoordinates { get; private set; }
        public double Distance { get; private set; }

        /// <summary>
        /// Keeps the caller's list object rather than a copy, so shuffling this tour reorders that
        /// list too; Copy makes a separate list.
        /// </summary>
        public GeoTour(List<GeoCoordinates> list)
        {
            TourCoordinates = list;
            Distance = calcDist();
        }

        /// <summary>
        /// Fisher–Yates: each step swaps position n with a random k in 0..n, giving every ordering
        /// an equal chance; 0 or 1 points are left as they are.
        /// </summary>
        public void Shuffle()
        {
            int n = TourCoordinates.Count;

            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                GeoCoordinates value = TourCoordinates[k];
                TourCoordinates[k] = TourCoordinates[n];
                TourCoordinates[n] = value;
            }
            Distance = calcDist();
        }

        public void ShuffleSpecial()
        {
            int n = TourCoordinates.Count;

            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                // k != 0 keeps the first point in place, and n != Count-1 skips the round for the
                // last position, so both ends stay fixed. Example with 4 points: n=3 is skipped,
                // and at n=2 or n=1 a k of 0 skips the swap.
                if (k != 0 && n != TourCoordinates.Count - 1)
                {
                    GeoCoordinates value = TourCoordinates[k];
                    TourCoordinates[k] = TourCoordinates[n];
                    TourCoordinates[n] = value;
                }
            }
            Distance = calcDist();
        }

        /// <summary>
        /// New list holding the same GeoCoordinates objects: shuffling the copy leaves this order
        /// alone, but editing a point shows in both.
        /// </summary>
        public GeoTour Copy()
        {
            return new GeoTour(new List<GeoCoordinates>(TourCoordinates));
        }

        public string AsString()
        {
            string s = "";
            for (int i=0; i < TourCoordinates.Count; i++)
            {
                if (s != "")
                {
                    s += Environment.NewLine;
                }
                s += "Street=" + TourCoordinates[i].Street + "|City=" + TourCoordinates[i].City + "|Zip=" + TourCoordinates[i].Zip + "|Tooltip=" + TourCoordinates[i].Tooltip + "|State=" + TourCoordinates[i].State + "|Longitude=" + DataHandler.CString(TourCoordinates[i].Longitude) + "|Latitude=" + DataHandler.CString(TourCoordinates[i].Latitude);

                // The first line is marked StartCoordinate and the last EndCoordinate; a one-point
                // tour gets both.
                if (i==0)
                {
                    s += "|StartCoordinate=true";
                }
                if (i == TourCoordinates.Count - 1)
                {
                    s += "|EndCoordinate=true";
                }

            }
            
            return s;
        }

        /// <summary>
        /// Replaces any file at sPath with a header line starting SDMapConfigFile=1|Version=1,
        /// followed by AsString's point lines, written as UTF-8. Colors equal to Color.Empty and a
        /// true showRoute are left out of the header, while DifferentColorFirstAndLast and
        /// Iterations are always written. Returns false if any step throws.
        /// </summary>
        public bool GenerateFile(string sPath, Color startColor, Color endColor, bool showRoute, bool geoCodeEmptyEntries, string skinName, int iterations, bool differentColorFirstAndLast, bool fullScreen, bool topMost)
        {
            bool bRetVal = false;

            try
            {
                if (System.IO.File.Exists(sPath))
                {
                    System.IO.File.Delete(sPath);
                }

                String configLine = "SDMapConfigFile=1|Version=1";

                if (startColor != Color.Empty)
                {
                    configLine += "|StartColor=" + ColorUtilities.ColorToRGB(startColor);
                }
                if (endColor!=Color.Empty)
                {
                    configLine += "|EndColor=" + ColorUtilities.ColorToRGB(endColor);
                }

                if (showRoute == false)
                {
                    configLine += "|ShowRoute=False";
                }

                if (fullScreen)
                {
                    configLine += "|FullScreen=True";
                }

                if (topMost)
                {
                    configLine += "|TopMost=True";
                }
                if (geoCodeEmptyEntries)
                {
                    configLine += "|GeoCodeEmptyEntries=True";
                }

                if (!string.IsNullOrEmpty(skinName))
                {
                    configLine += "|SkinName=" + skinName;
                }

                if (differentColorFirstAndLast)
                {
                    configLine += "|DifferentColorFirstAndLast=True";
                }
                else
                {
                    configLine += "|DifferentColorFirstAndLast=False";
                }

                configLine += "|Iterations=" + iterations.ToString();

                configLine += Environment.NewLine;

                configLine += this.AsString();
                
                AnsiFileHandler.Writer writer = new AnsiFileHandler.Writer(sPath, System.IO.FileMode.Create);

                writer.Codepage = enuCodepages.utf8;

                writer.WriteText(configLine);

                writer.Dispose();

                bRetVal = true;
            }
            catch (Exception e)
            {
            }
            return (bRetVal);
        }

        public bool GenerateFile(string sPath, string skinName, bool showRoute, bool geoCodeEmptyEntries, bool differentColorFirstAndLast)
        {
            // Defaults: no colors, 300 iterations, not full screen, top-most.
            return GenerateFile(sPath, Color.Empty, Color.Empty, showRoute, geoCodeEmptyEntries, skinName, 300, differentColorFirstAndLast, false, true);
        }

        public bool GenerateFile(string sPath)
        {
            // Empty skin, route shown, empty entries geocoded, first and last colored differently.
            return GenerateFile(sPath, "", true, true, true);
        }

        /// <summary>
        /// For n points this sums n−1 legs, so 0 or 1 points give 0.
        /// </summary>
        private double calcDist()
        {
            double dist = 0;
            for (int i = 0; i < TourCoordinates.Count - 1; i++)
                dist = dist + TourCoordinates[i].GetDistance(TourCoordinates[i + 1]);
            return dist;
        }
    }
}
