/*
 * Mirrors a route as a tree of guidance objects: forward and reverse segment routes, the same pair
 * with overages, and a Nodes group holding one guidance point per named route node. Changes to the
 * route and to the working geodetics both lead to UpdateRouteNodes, which reconciles the node
 * points by Id and recomputes every segment list against the current working geodetics. The
 * overage pair is attached as children only while the route reports overages. Subscriptions to the
 * route and to the static geodesy event are released in OnDispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;
using ElleVo.Geodetics;

namespace ElleVo.Guidance.Models;

public class GuidanceRouteObject : GuidanceObject
{
    #region Fields

    private readonly GuidanceRoute forwardSegments;
    private readonly GuidanceRoute reverseSegments;
    private readonly GuidanceObject nodes;
    private readonly GuidanceRoute forwardSegmentsWithOverages;
    private readonly GuidanceRoute reverseSegmentsWithOverages;

    private Route route;

    #endregion

    public GuidanceRouteObject(Route route) : base(route)
    {
        if (route == null)
        {
            throw new ArgumentNullException(nameof(route));
        }

        // All four segment routes and the node group must exist before Route is assigned, because
        // the setter runs UpdateRouteNodes, which fills them; the overage routes are attached
        // later by UpdateRouteNodes only when needed.
        forwardSegments = new Guidance3DRoute(CreateUniqueName(route.Id, false, false), route);
        reverseSegments = new Guidance3DRoute(CreateUniqueName(route.Id, true, false), route);
        forwardSegmentsWithOverages = new Guidance3DRoute(CreateUniqueName(route.Id, false, true), route);
        reverseSegmentsWithOverages = new Guidance3DRoute(CreateUniqueName(route.Id, true, true), route);
        nodes = new GuidanceObject(UniqueName.CreateForNamespace(route.Id, "Nodes", "Nodes"));

        AddChild(forwardSegments);
        AddChild(reverseSegments);
        AddChild(nodes);

        Route = route;

        // Static event; OnDispose removes this handler.
        Geodesy.WorkingGeodeticsChanged += GeodesyOnWorkingGeodeticsChanged;
    }

    public static UniqueName CreateUniqueName(Guid routeId, bool isReverse, bool withOverage)
    {
        // Names are scoped to the route id, giving four distinct names per route, e.g. reverse
        // with overage uses the ReverseWithOverages key.
        if (isReverse)
        {
            if (!withOverage)
            {
                return UniqueName.CreateForNamespace(routeId, "Reverse", "Reverse");
            }
            return UniqueName.CreateForNamespace(routeId, "ReverseWithOverages", "Reverse with overages");
        }
        if (!withOverage)
            {
                return UniqueName.CreateForNamespace(routeId, "Forward", "Forward");
            }
            return UniqueName.CreateForNamespace(routeId, "ForwardWithOverages", "Forward with overages");
    }

    public override bool IsSelectable { get; set; }

    public Route Route
    {
        get => route;
        set
        {
            if (route != value)
            {
                // Node points of the old route are removed by Id and disposed before switching,
                // and the new route is reconciled before its Changed event is subscribed.
                if (route != null)
                {
                    route.Changed -= OnRouteChanged;
                    foreach (var routeNode in route.Nodes)
                    {
                        RemoveNode(routeNode);
                    }
                }

                route = value;

                if (route != null)
                {
                    UpdateRouteNodes();
                    route.Changed += OnRouteChanged;
                }
            }
        }
    }

    public GuidanceRoute Forward => forwardSegments;
    public GuidanceRoute Reverse => reverseSegments;
    public GuidanceRoute ForwardWithOverages => forwardSegmentsWithOverages;
    public GuidanceRoute ReverseWithOverages => reverseSegmentsWithOverages;

    #region Event Handling

    private void OnRouteChanged(object sender, EventArgs e)
    {
        if (sender is Route)
        {
            // Besides rebuilding, raises update and config notifications on this object and config
            // notifications on all four segment routes.
            Name = Route.Name;
            UpdateRouteNodes();

            NotifyUpdated();
            NotifyConfigChanged();
            NotifyRoutesConfigChanged();
        }
    }

    private void NotifyRoutesConfigChanged()
    {
        forwardSegments?.NotifyConfigChanged();
        reverseSegments?.NotifyConfigChanged();
        forwardSegmentsWithOverages?.NotifyConfigChanged();
        reverseSegmentsWithOverages?.NotifyConfigChanged();
    }

    private void GeodesyOnWorkingGeodeticsChanged(object sender, Common.Events.EventArgs<IProjectedCrs> eventArgs)
    {
        // Segments are computed with the working geodetics, so a change there recomputes them; any
        // exception is traced and rethrown to the event raiser.
        try
        {
            UpdateRouteNodes();
            NotifyUpdated();
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.WriteLine(e);
            throw;
        }
    }

    #endregion

    #region Utility Functions

    private void AddNode(Node node)
    {
        // Null nodes are ignored; each new point is created from the node, so it carries the
        // node's Id.
        if (node == null)
        {
            return;
        }

        var childNode = new RouteNodeGuidancePoint(node);
        nodes.AddChild(childNode);
    }

    private void RemoveNode(Node node)
    {
        // Matches by Id and disposes the removed point; the overload below matches by reference
        // instead.
        var childNode = nodes.Children.FirstOrDefault(i => i.Id == node.Id);
        if (childNode != null)
        {
            nodes.RemoveChild(childNode);
            childNode.Dispose();
        }
    }

    private void RemoveNode(IGuidanceObject node)
    {
        var childNode = nodes.Children.FirstOrDefault(i => i == node);
        if (childNode != null)
        {
            nodes.RemoveChild(childNode);
            childNode.Dispose();
        }
    }

    private void UpdateRouteNodes()
    {
        try
        {
            //Clone the list so that we can remove things from the original list and manage the live copy of the planned route
            var childNodes = nodes.Children.ToList();

            bool MatchNodes(Node current, IGuidanceObject newNode) => current.Id == newNode.Id;

            // Only nodes with a non-blank name get points. The full outer join pairs route nodes
            // with existing points by Id: route nodes A and B (blank name) against points A and C
            // update A in place, remove C and add nothing for B.
            var joined = route.Nodes
                .Where(i => !string.IsNullOrWhiteSpace(i.Name))
                .FullOuterJoin(childNodes, MatchNodes).ToList();

            foreach (var node in joined)
            {
                if (node.Item1 == null)
                {
                    RemoveNode(node.Item2);
                }
                else if (node.Item2 == null)
                {
                    AddNode(node.Item1);
                }
                else
                {
                    // Existing points are updated in place only when they are
                    // RouteNodeGuidancePoint instances.
                    if (node.Item2 is RouteNodeGuidancePoint rn)
                    {
                        rn.UpdateNode(node.Item1);
                    }
                }
            }

            // A failure computing either direction replaces both lists with a single
            // LineSegment.None rather than leaving the old segments.
            try
            {
                forwardSegments.UpdateSegments(
                    route.GetForwardSegments(Geodesy.Instance.Working, true, true));
                reverseSegments.UpdateSegments(
                    route.GetReverseSegments(Geodesy.Instance.Working, true, true));
            }
            catch
            {
                forwardSegments.UpdateSegments(new[] { LineSegment.None});
                reverseSegments.UpdateSegments(new[] { LineSegment.None});
            }
                
            // The overage routes are recomputed and attached only when the route implements
            // IWithOverage with a non-empty overage list; otherwise they are detached from the
            // tree.
            if (route is IWithOverage withOverage && withOverage.Overages is IEnumerable<Overage> overages && overages.Any())
            {
                try
                { 
                    forwardSegmentsWithOverages.UpdateSegments(
                        withOverage.GetForwardSegmentsWithOverage(Geodesy.Instance.Working, true, true));
                    reverseSegmentsWithOverages.UpdateSegments(
                        withOverage.GetReverseSegmentsWithOverage(Geodesy.Instance.Working, true, true));
                }
                catch
                {
                    forwardSegmentsWithOverages.UpdateSegments(new[] { LineSegment.None });
                    reverseSegmentsWithOverages.UpdateSegments(new[] { LineSegment.None });
                }

                if (!Children.Contains(forwardSegmentsWithOverages))
                {
                    AddChild(forwardSegmentsWithOverages);
                }

                if (!Children.Contains(reverseSegmentsWithOverages))
                {
                    AddChild(reverseSegmentsWithOverages);
                }
            }
            else
            {
                RemoveChild(forwardSegmentsWithOverages);
                RemoveChild(reverseSegmentsWithOverages);
            }
        }
        catch
        {
        }
    }

    #endregion

    #region Graphics View Support

    //We are inserting the corridor "between" the two route segment guidance objects
    public IList<PolylineNodeR> GetCorridorNodes(Length corridorWidth, IProjectedCrs projectedCrs)
    {
        // Returns an empty list unless the width is valid and non-empty and both directions have
        // segments.
        if (!corridorWidth.IsValid ||
            corridorWidth == Length.Empty ||
            forwardSegments?.Segments == null ||
            forwardSegments.Segments.Count == 0 ||
            reverseSegments?.Segments == null ||
            reverseSegments.Segments.Count == 0)
        {
            return new List<PolylineNodeR>();
        }

        var corridorPolylineForward =
            forwardSegments.Segments.CreateOffsetSegments(corridorWidth, true).ToPolyline(projectedCrs.UoM);
        // Unlike GuidanceRoute, the second side comes from the reverse segments offset by the same
        // positive width and is appended without reversing; the first forward node then closes the
        // outline.
        var corridorPolylineReverse =
            reverseSegments.Segments.CreateOffsetSegments(corridorWidth, true).ToPolyline(projectedCrs.UoM);

        var outlineNodes = new List<PolylineNodeR>(corridorPolylineForward);
        outlineNodes.AddRange(corridorPolylineReverse);

        outlineNodes.Add(corridorPolylineForward.First());

        return outlineNodes;
    }

    #endregion

    protected override void OnDispose()
    {
        // Releases both subscriptions taken in the constructor and the Route setter.
        route.Changed -= OnRouteChanged;

        Geodesy.WorkingGeodeticsChanged -= GeodesyOnWorkingGeodeticsChanged;
    }
}
