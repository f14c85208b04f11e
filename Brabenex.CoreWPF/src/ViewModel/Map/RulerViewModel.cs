/*
 * Models an on-map distance ruler as an ordered list of nodes and the segments joining consecutive
 * nodes. While IsActive is true, the last node is a floating node that SetLastNodePosition moves
 * with the pointer. AddNewNode fixes that node in place and appends a fresh floating node. Each
 * node stores the cumulative map distance from the first node, so TotalDistance is the last node's
 * value. Screen positions are recomputed from map points whenever the viewport raises
 * PropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.ViewModel.Messages;
using Point = System.Windows.Point;

namespace Brabenex.ViewModel.Map
{
  public class RulerViewModel : ViewModelBase, IRulerViewModel
  {
    readonly IMapViewport viewport;
    private bool isActive;

    public RulerViewModel(IMapViewport viewport)
    {
      this.viewport = viewport;      
      WayNodes = new ObservableCollection<IRulerWayNode>();
      WaySegments = new ObservableCollection<IRulerWaySegment>();
      
      viewport.PropertyChanged += (s, e) => 
      { 
        AdjustNodesScreenPosition();
      };

      // Both commands are enabled only while at least one fixed node exists; each method that
      // changes the nodes raises CanExecuteChanged itself.
      ResetCommand = new RelayCommand(Reset, () => FixedTotalCount > 0);
      RemoveLastNodeCommand = new RelayCommand(RemoveLastNode, () => FixedTotalCount > 0);
    }

    private void Reset()
    {
      if (FixedTotalCount > 0)
      {
        WaySegments.Clear();
        foreach (var node in WayNodes.Where(n => !n.IsActive).ToList())
          WayNodes.Remove(node);
        // The floating node is left alone, so its path starts again from 0.
        foreach (RulerWayNode node in WayNodes)
          node.TotalDistance = 0;

        RaisePropertyChanged(() => FixedTotalCount);
        RaisePropertyChanged(() => TotalDistance);
        ResetCommand.RaiseCanExecuteChanged();
        RemoveLastNodeCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// When active, this removes the last fixed node rather than the floating one and rejoins the
    /// floating node to the node before it. Segments are removed from the end, which relies on them
    /// being kept in node order.
    /// </summary>
    private void RemoveLastNode()
    {
      if (FixedTotalCount > 0)
      {
        if (IsActive)
        {
          // FixedTotalCount > 0 plus a floating node means at least two nodes, so i - 2 is a valid
          // index.
          var i = WayNodes.Count;
          var lastNode = (RulerWayNode) WayNodes[i - 1];
          var fixedLastNode = (RulerWayNode) WayNodes[i - 2];
          var preFixedLastNode = (i >= 3) ? (RulerWayNode)WayNodes[i - 3] : null;

          WayNodes.Remove(fixedLastNode);
          WaySegments.Remove(WaySegments.Last());

          if (preFixedLastNode != null)
          {
            WaySegments.Remove(WaySegments.Last());
            // Example: fixed A, B and floating F become A and F, and F's total is A's total plus
            // the straight distance from A to F.
            WaySegments.Add(new RulerWaySegment(preFixedLastNode, lastNode));
            lastNode.TotalDistance =
              preFixedLastNode.TotalDistance + Projection.DistanceBetweenPoints(preFixedLastNode.Point, lastNode.Point);
            preFixedLastNode.IsLastFixed = true;
          }
          else
          {
            // With no fixed node left, the floating node restarts at zero distance.
            lastNode.TotalDistance = default(double);
          }
        }
        else
        {
          // Inactive case: drop the last node and its segment, then mark the new last node as the
          // last fixed one.
          WayNodes.Remove(WayNodes.Last());
          if (WaySegments.Any())
            WaySegments.Remove(WaySegments.Last());
          var lastNode = (RulerWayNode) WayNodes.LastOrDefault();
          if (lastNode != null)
            lastNode.IsLastFixed = true;
        }

        RaisePropertyChanged(() => FixedTotalCount);
        RaisePropertyChanged(() => TotalDistance);
        ResetCommand.RaiseCanExecuteChanged();
        RemoveLastNodeCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Runs on any viewport property change and only rewrites screen coordinates; map points stay
    /// unchanged.
    /// </summary>
    private void AdjustNodesScreenPosition()
    {
      foreach (RulerWayNode node in WayNodes)
      {
        var p = viewport.MapToScreen(node.Point, 0);
        node.ScreenX = p.X;
        node.ScreenY = p.Y;
      }
    }

    public IList<IRulerWayNode> WayNodes { get; private set; }
    public IList<IRulerWaySegment> WaySegments { get; private set; }

    public RelayCommand ResetCommand { get; private set; }
    public RelayCommand RemoveLastNodeCommand { get; private set; }

    /// <summary>
    /// Ignored unless active. The floating node follows the screen point, and its total is the
    /// previous node's total plus the map distance to it: a previous total of 120 plus 30 more
    /// gives 150.
    /// </summary>
    public void SetLastNodePosition(Point newPosition)
    {
      if (IsActive)
      {
        var lastPoint = (RulerWayNode)WayNodes.Last();
        var mapPosition = viewport.ScreenToMap(newPosition);
        lastPoint.ScreenX = newPosition.X;
        lastPoint.ScreenY = newPosition.Y;
        var lastPointIndex = WayNodes.Count > 0 ? (WayNodes.Count - 1) : 0;

        var distance = lastPointIndex > 0
                              ? WayNodes[lastPointIndex - 1].TotalDistance + Projection.DistanceBetweenPoints(WayNodes[lastPointIndex - 1].Point, mapPosition)
                              : 0.0;
        lastPoint.Point = mapPosition;
        lastPoint.TotalDistance = distance;
        RaisePropertyChanged(() => TotalDistance);
      }
    }

    public bool IsActive
    {
      get { return isActive; }
      set
      {
        // Switching on appends a floating node that copies the last node's point, screen position
        // and total, and links the two with a new segment.
        if (!isActive && value)
        {
          var lastPoint = (RulerWayNode)WayNodes.LastOrDefault();
          var newPoint = new RulerWayNode() { IsActive = true };
          if (lastPoint != null)
          {
            newPoint.Point = lastPoint.Point;
            newPoint.ScreenX = lastPoint.ScreenX;
            newPoint.ScreenY = lastPoint.ScreenY;
            newPoint.TotalDistance = lastPoint.TotalDistance;
          }
          else
          {
            // With no nodes yet, the floating node sits at the map origin with screen coordinates
            // of double.MinValue and gets no segment.
            newPoint.IsActive = true;
            newPoint.Point = new Geom.Point(0, 0);
            newPoint.ScreenX = double.MinValue;
            newPoint.ScreenY = double.MinValue;
          }
          WayNodes.Add(newPoint);
          if (lastPoint != null)
          {
            WaySegments.Add(new RulerWaySegment(lastPoint, newPoint));
          }
        }
        else if (isActive && !value)
        {
          // Switching off removes the floating node and its segment, if there is one.
          WayNodes.Remove(WayNodes.Last());
          if (WaySegments.Any())
            WaySegments.Remove(WaySegments.Last());
        }
        // The lists are changed before Set, so handlers of the IsActive change see them in their
        // new state.
        Set(() => IsActive, ref isActive, value);
        RaisePropertyChanged(() => TotalDistance);
      }
    }

    /// <summary>
    /// Fixes the floating node at the clicked point and appends a new floating node there with the
    /// same total. Example: with fixed A and floating F, a click 50 away from A makes F fixed with
    /// a total of A plus 50, and the new floating node starts at F with that total.
    /// </summary>
    public void AddNewNode(Point pos)
    {
      if (!isActive)
        return;

        var lastPointIndex = WayNodes.Count > 0 ? (WayNodes.Count - 1) : 0;
        var mapPosition = viewport.ScreenToMap(pos);
        var distance = lastPointIndex > 0 ? WayNodes[lastPointIndex - 1].TotalDistance + Projection.DistanceBetweenPoints(WayNodes[lastPointIndex - 1].Point, mapPosition) : 0.0;

        var lastPoint = (RulerWayNode)WayNodes[lastPointIndex];
        lastPoint.Point = mapPosition;
        lastPoint.ScreenX = pos.X;
        lastPoint.ScreenY = pos.Y;
        lastPoint.TotalDistance = distance;
        lastPoint.IsActive = false;

        // resetting IsLastFixed flag that belongs to the second from the end fixed node
        foreach (RulerWayNode node in WayNodes.Where(node => node.IsLastFixed))
          node.IsLastFixed = false;

        lastPoint.IsLastFixed = true;

        var newPoint = new RulerWayNode() { IsActive = true, Point = mapPosition, ScreenX = pos.X, ScreenY = pos.Y, TotalDistance = distance };

        WayNodes.Add(newPoint);
        WaySegments.Add(new RulerWaySegment(lastPoint, newPoint));

        RaisePropertyChanged(() => FixedTotalCount);
        RaisePropertyChanged(() => TotalDistance);
        ResetCommand.RaiseCanExecuteChanged();
        RemoveLastNodeCommand.RaiseCanExecuteChanged();
    }

    public double TotalDistance
    {
      get
      {
        // While active, this is the floating node's total, so it includes the live leg to the
        // pointer.
        if (!WayNodes.Any())
          return 0;
        return WayNodes.Last().TotalDistance;
      }
    }

    public int FixedTotalCount
    {
      get
      {
        if (IsActive)
          return WayNodes.Count - 1;
        return WayNodes.Count;
      }
    }
  }

  class RulerWayNode : ViewModelBase, IRulerWayNode
  {
    private Geom.Point point;
    private double screenX;
    private double screenY;
    private double totalDistance;
    private bool isActive;
    private bool isLastFixed;

    public Geom.Point Point
    {
      get { return point; }
      set { Set(() => Point, ref point, value); }
    }

    public double ScreenX
    {
      get { return screenX; }
      set { Set(() => ScreenX, ref screenX, value); }
    }

    public double ScreenY
    {
      get { return screenY; }
      set { Set(() => ScreenY, ref screenY, value); }
    }

    public double TotalDistance
    {
      get
      {
        return totalDistance;
      }
      set
      {
        Set(() => TotalDistance, ref totalDistance, value);
        // IsPositiveDistance derives from TotalDistance, so it is raised on every assignment, even
        // one that leaves the value unchanged.
        RaisePropertyChanged(() => IsPositiveDistance);
      }
    }

    public bool IsActive
    {
      get { return isActive; }
      set { Set(() => IsActive, ref isActive, value); }
    }

    public bool IsPositiveDistance
    {
      get
      {
        return TotalDistance > 0;
      }
    }

    public bool IsLastFixed
    {
      get { return isLastFixed; }
      set { Set(() => IsLastFixed, ref isLastFixed, value); }
    }
  }

  /// <summary>
  /// Holds node references, so later changes to a node's point or screen position are visible
  /// through the segment.
  /// </summary>
  class RulerWaySegment : ViewModelBase, IRulerWaySegment
  {
    public IRulerWayNode From { get; private set; }
    public IRulerWayNode To { get; private set; }

    public RulerWaySegment(IRulerWayNode from, IRulerWayNode to)
    {
      From = from;
      To = to;
    }
  }
}
