/*
 * Holds as-laid fit nodes ordered by station and answers queries about the nodes within a search
 * range of a station. Each query builds two probe nodes that carry only a station. It uses them as
 * bounds for an inclusive GetViewBetween and then works on that slice: fitting a PolynomialRoute,
 * picking the nearest node in one direction, or picking the newest node by timestamp. Failures in
 * these queries are written to trace output and returned as null or default. The cull methods trim
 * nodes by station and can then thin the rest to the newest node in each fixed-width station bin.
 */
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Linq.Enumerable;


namespace ElleVo.NavViewCore.Routes
{
    public class AsLaidRoute<T> : SortedSet<T> where T : IRouteFitNode
    {


        /// <summary>
        /// Creates a T through its parameterless constructor, which Activator needs, and sets only
        /// the station, so the result serves only as a bound for GetViewBetween.
        /// </summary>
        public T InvalidWithStation(Length station)
        {
            var item = Activator.CreateInstance<T>();
            item.Station = station;
            return item;
        }




        /// <summary>
        /// For example, station 100 m with range 10 m takes nodes from 90 m to 110 m inclusive. If
        /// the window has fewer than two nodes, the fit throws, and the caller gets null.
        /// </summary>
        public QueryResult Query(Length station, Length searchRange)
        {
            try
            {
                var lower = InvalidWithStation(station - searchRange);
                var upper = InvalidWithStation(station + searchRange);
                var r = new PolynomialRoute<T>(GetViewBetween(lower, upper).ToList());
                return r.Query(station, true);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error querying polynomical route node" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Forward picks the lowest station at or after the given one, and backward picks the
        /// highest at or before it. The result is default when the window has no such node.
        /// </summary>
        public T GetClosestNode(Length station, Length searchRange,bool isForward)
        {
            try
            {
                var lower = InvalidWithStation(station - searchRange);
                var upper = InvalidWithStation(station + searchRange);


                var list = GetViewBetween(lower, upper).ToList();

                if(isForward)
                {
                    var qresult = list.OrderBy(s => s.Station).FirstOrDefault(s => s.Station >= station);

                    return qresult;
                }
                else
                {
                    var qresult = list.OrderByDescending(s => s.Station).FirstOrDefault(s => s.Station <= station);

                    return qresult;
                }
             


            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error getting closest polynomial route node" + ex.Message);
                return default;
            }
        }

        public T GetNewestNode(Length station, Length searchRange)
        {
            try
            {
                var lower = InvalidWithStation(station - searchRange);
                var upper = InvalidWithStation(station + searchRange);


                var nodesInRange = GetViewBetween(lower, upper).ToList();
                  
                

               // OrderBy is stable, so among nodes with equal timestamps the last one, which has
               // the highest station, wins.
               return nodesInRange.OrderBy(s=>s.Timestamp).LastOrDefault();



            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error getting closest polynomial route node" + ex.Message);
                return default;
            }
        }


        public void CullBelow(Length minValue, Length? minimumInterval)
        {
            RemoveWhere(s => s.Station < minValue);
            if (minimumInterval.HasValue) { KeepNewestWithinInterval(minimumInterval.Value); }
        }


        public void CullAbove(Length maxValue, Length? minimumInterval)
        {
            RemoveWhere(s => s.Station >maxValue);
            if (minimumInterval.HasValue) { KeepNewestWithinInterval(minimumInterval.Value); }

        }

        /// <summary>
        /// Bins each node by station/interval truncated to int. With a 5 m interval, stations 12 m
        /// and 14 m both fall in bin 2, and only the one with the later timestamp survives. On
        /// equal timestamps the lower station, seen first, is kept.
        /// </summary>
        public void KeepNewestWithinInterval(Length interval)
        {
            var itemDict = new Dictionary<int, T>();
            foreach (var s in this)
            {
                int key = (int)(s.Station.Metres / interval.Metres);

                if (itemDict.TryGetValue(key, out T storedS))
                {
                    if (s.Timestamp > storedS.Timestamp)
                    {
                        itemDict[key] = s;
                    }
                }
                else
                {
                    itemDict.Add(key, s);
                }
            }

            RemoveWhere(s => !itemDict.Values.Contains(s));
        }
    }
}
