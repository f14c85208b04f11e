/*
 * Contracts for a ruler drawn over the map. Nodes hold a map point, a screen position and a total
 * distance; segments join pairs of nodes; commands reset the ruler or drop its last node.
 */
using System.ComponentModel;
using System.Windows;
using Brabenex.Geom;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace Brabenex.ViewModel.Map
{
    public interface IRulerViewModel
    {
        IList<IRulerWayNode> WayNodes { get; }
        IList<IRulerWaySegment> WaySegments { get; }
        RelayCommand ResetCommand { get; }
        RelayCommand RemoveLastNodeCommand { get; }

        /// <summary>
        /// Sets position of the last node if it is active and not fixed
        /// </summary>
        /// <param name="newPosition">Point coordinates in canvas</param>
        void SetLastNodePosition(System.Windows.Point newPosition);

        bool IsActive { get; set; }

        /// <summary>
        /// Takes a canvas point, in the same coordinates that SetLastNodePosition uses.
        /// </summary>
        void AddNewNode(System.Windows.Point pos);
    }

    public interface IRulerWayNode : INotifyPropertyChanged
    {
        Brabenex.Geom.Point Point { get; }
        double ScreenX { get; }
        double ScreenY { get; }
        double TotalDistance { get; }
        bool IsActive { get; }
        bool IsPositiveDistance { get; }
        bool IsLastFixed { get; }
    }

    public interface IRulerWaySegment : INotifyPropertyChanged
    {
        IRulerWayNode From { get; }
        IRulerWayNode To { get; }
    }
}
