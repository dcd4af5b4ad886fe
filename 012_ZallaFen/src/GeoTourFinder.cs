/*
 * Searches for a short ordering of points by random restarts. Each iteration shuffles a fresh copy
 * of the starting tour, not of the best one so far, and keeps it only if its Distance is strictly
 * shorter. With fixed start and end, the caller's order is the start and ShuffleSpecial keeps both
 * ends in place; otherwise a copy sorted by latitude then longitude is the start and any point may
 * move.
 */
using System;
using System.Collections.Generic;

namespace ZallaFen
{
    public class GeoTourFinder
    {
        private GeoTour _bestTour;
        private List<GeoCoordinates> _TourCoordinates { get; set; }
        private double _distance = -1;
        private int _iterations = 200;

        public GeoTourFinder(List<GeoCoordinates> list)
        {
            _TourCoordinates = list;
        }
        public GeoTourFinder(List<GeoCoordinates> list,int iterations)
        {
            _TourCoordinates = list;
            _iterations = iterations;
        }

        public GeoTour FoundTour
        {
            get{ return _bestTour; }
        }

        public int Iterations
        {
            get { return _iterations; }
            set { _iterations = value; }
        }

        public void FindTour(bool hasStartAndEnd)
        {
            GeoTour t1 = null;
            if (hasStartAndEnd)
            {
                t1 = new GeoTour(_TourCoordinates);
            }
            else
            {
                List<GeoCoordinates> tempList  = new List<GeoCoordinates>(_TourCoordinates.ToArray());
                tempList.Sort(new CoordinatesBasedComparer());
                t1 = new GeoTour(tempList);
            }

            // With zero iterations the starting tour is the result; FoundTour stays null until
            // FindTour runs.
            _bestTour = t1;
            _distance = _bestTour.Distance;

            for (int i = 0; i < _iterations; i++)
            {
                var t2 = t1.Copy();
                if (hasStartAndEnd)
                {
                    t2.ShuffleSpecial();
                }
                else
                {
                    t2.Shuffle();
                }
                if (t2.Distance < _distance)
                {
                    _bestTour = t2;
                    _distance = t2.Distance;
                }
            }
        }
    }
}
