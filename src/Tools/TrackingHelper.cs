using System;

namespace SolriRel.Tools
{
    public static class TrackingHelper
    {
        /// <summary>
        /// Great-circle distance between two positions. unit 'M' gives kilometres (the point list
        /// multiplies it by 1000 to get metres), any other unit statute miles.
        /// </summary>
        public static double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            dist = Math.Acos(Math.Min(1.0, Math.Max(-1.0, dist)));
            dist = rad2deg(dist) * 60 * 1.1515;
            if (unit == 'M')
            {
                dist = dist * 1.609344;
            }
            return dist;
        }

        static double deg2rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        static double rad2deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }
    }
}
