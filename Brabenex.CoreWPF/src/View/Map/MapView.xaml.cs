/*
 * Code-behind for the map control: it turns mouse, wheel and keyboard input into panning and
 * zooming calls on the view model, and runs storyboard animations of the map image's Viewport
 * property when the view model raises ZoomViewportTo. The drag handling shares dragState,
 * dragPrevPoint and waitingForSingleClick. A button press captures the mouse and arms Ready, a
 * move past DragThreshold switches to Dragging, and the release either ends the drag or is treated
 * as a click. A click is first broadcast as a MapClickedMessage through Messenger, and the view
 * model acts on it only if no recipient set Handled. While a drag or animation runs, antialiasing,
 * 3D buildings and labels are switched off on mapImage and mapLabelsImage, and they are restored
 * when it ends.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight;
using Brabenex.ViewModel.Map;
using Brabenex.View.Map.Messages;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map
{
  public partial class MapView
  {
    #region Drag state enum declaration

    /// <summary>
    /// Goes None to Ready on button press, Ready to Dragging once the pointer moves past
    /// DragThreshold, and back to None on release.
    /// </summary>
    private enum DragState
    {
      None, Ready, Dragging
    }

    #endregion

    /// <summary>
    /// True from Begin until the completion handler runs; the mouse handlers ignore input while it
    /// is set.
    /// </summary>
    private bool isViewportAnimating;

    private readonly Storyboard zoomStoryBoard = new Storyboard();
    /// <summary>
    /// Holds the completion handler of the running animation, so that a new ZoomViewportTo can
    /// finish the old animation by calling it directly.
    /// </summary>
    private EventHandler zoomAnimationCompleted;

    /// <summary>
    /// Guards the Loaded handler so that repeated Loaded events do not subscribe to the view model
    /// twice.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Compared strictly on each axis: a 6 px move in X starts a drag, a 5 px move does not.
    /// </summary>
    private const double DragThreshold = 5;
    private DragState dragState;
    private Point dragPrevPoint;
    /// <summary>
    /// Set by a single-click press and read on left-button release to decide whether to report a
    /// click.
    /// </summary>
    private bool waitingForSingleClick;

    /// <summary>
    /// Pixel offset passed to ShiftViewport for each arrow key press.
    /// </summary>
    private const double KeyboardShiftStep = 20;

    /// <summary>
    /// Casts DataContext, so it is null when no DataContext is set and throws if the DataContext is
    /// another type.
    /// </summary>
    private Brabenex.ViewModel.Map.MapViewModelBase VM { get { return (Brabenex.ViewModel.Map.MapViewModelBase)DataContext; } }

    #region Constructor

    public MapView()
    {
      InitializeComponent();
    
      // Subscriptions wait for Loaded because they need the view model from DataContext.
      Loaded += MapViewLoaded;
    }

    #endregion

    private void MapViewLoaded(object sender, RoutedEventArgs e)
    {
      if (!initialized)
      {
        // Когда меняется набор объектов, подсвеченных на карте
        VM.SelectedMapObjects.CollectionChanged += (s, args) =>
          mapImage.SelectMapObjects((System.Collections.Generic.IEnumerable<IMapObject>)s);

        // Запрос на перемещение области видимости на заданную позицию
        VM.ZoomViewportTo += (s, args) => ZoomViewportTo(args.TargetMapCenter, args.TargetZoom, args.Done);

        initialized = true;
      }

      // Чтобы работали горячие клавиши (+ и -)
      Keyboard.Focus(this);
    }

    #region Zooming and scrolling map by mouse

    /// <summary>
    /// Calls done at once when the viewport is already at the target. Otherwise it finishes any
    /// running animation, picks a pan or a parabolic flight, lowers rendering quality and starts
    /// the storyboard. The completion handler calls done, writes the exact target, restores quality
    /// and calls OnViewportFixed.
    /// </summary>
    private void ZoomViewportTo(Brabenex.Geom.Point mapCenter, double zoom, System.Action done = null)
    {
      var viewport = (Brabenex.ViewModel.Map.MapViewport)VM.Viewport;

      // Exact equality; in this case done runs synchronously and OnViewportFixed is not called.
      if (viewport.MapCenter == mapCenter && viewport.Zoom == zoom)
      {
        if (done != null)
          done();
        return;
      }

      // Если мы на полпути анимации начали новую, добиваем вид до конца перед этим
      zoomStoryBoard.Stop(mapImage);
      // Stop raises no Completed, so the running animation's handler is called here.
      if (isViewportAnimating)
        zoomAnimationCompleted(this, EventArgs.Empty);

      MapViewportAnimationBase animation = null;
      // Example: zoom 12 to 12.5 with the target inside the current extents gives a linear pan; 12
      // to 13, or a target outside the extents, gives the parabolic flight.
      if (Math.Abs(viewport.Zoom - zoom) <= 0.51)
        if (viewport.GetExtents().Contains(mapCenter))
          animation = new MapViewportLinearPanAnimation
            {
              FromMapCenter = viewport.MapCenter,
              FromZoom = viewport.Zoom,
              TargetMapCenter = mapCenter,
              TargetZoom = zoom
            };
      if (animation == null)
        animation = new MapViewportParabolicAnimation
          {
            FromMapCenter = viewport.MapCenter,
            FromZoom = viewport.Zoom,
            TargetMapCenter = mapCenter,
            TargetZoom = zoom
          };

      // Собираем историю анимации
      zoomStoryBoard.Children.Clear();
      zoomStoryBoard.Children.Add(animation);
      // The storyboard targets the Viewport property of mapImage, which is the object passed to
      // Begin below.
      Storyboard.SetTargetProperty(animation, new PropertyPath("Viewport"));
      // With Stop, the animated value is dropped when the animation ends, so the completion
      // handler sets the final zoom and centre itself.
      zoomStoryBoard.FillBehavior = FillBehavior.Stop;

      // Выключаем всю обработку рисунка, чтобы было быстрее
      mapImage.Antialiasing = false;
      mapLabelsImage.Antialiasing = false;
      mapImage.ForceFlatBuildings = true;
      mapLabelsImage.ForceHideLabels = true;

      // Действия после окончания анимации области видимости
      zoomAnimationCompleted = (s1, e1) =>
        {
          // done runs before the viewport receives its exact final values and before quality is
          // restored.
          if (done != null)
            done();

          // Устанавливаем итоговые значения области видимости
          viewport.Zoom = zoom;
          viewport.MapCenter = mapCenter;

          // Включаем обработку изображения
          mapImage.Antialiasing = true;
          mapLabelsImage.Antialiasing = true;
          mapLabelsImage.ForceHideLabels = false;
          mapImage.ForceFlatBuildings = false;

          isViewportAnimating = false;

          VM.OnViewportFixed();
        };
      // The handler is attached to the new animation object, so handlers from earlier calls stay
      // on their own discarded animations.
      animation.Completed += zoomAnimationCompleted;

      // Запускаем анимацию свойства Viewport у mapImage
      zoomStoryBoard.Begin(mapImage, true);
      isViewportAnimating = true;
    }

    // Прокручиваем карту колесиком мыши
    private void MapContainerMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Integer division by 120: a delta of 120 gives 1 and -240 gives -2, while any delta under
      // 120 in size gives 0.
      var zoomDiff = e.Delta/Mouse.MouseWheelDeltaForOneLine;  // 120... see http://msdn.microsoft.com/en-us/library/system.windows.input.mousewheeleventargs.delta.aspx
      var pos = e.GetPosition(mapImage);

      // Focus lets the + and - keys reach UserControl_KeyDown after wheel use.
      Keyboard.Focus(this);

      // The cursor position fills the same argument in which the keyboard handler passes the
      // viewport centre.
      VM.AdjustZoom(zoomDiff, pos);
    }

    // Это событие происходит, когда окно загружается в первый раз и далее при каждой изменении размеров окна
    private void MapContainerSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // SizeChanged can arrive before a DataContext is set, hence the null check.
      if (VM != null)
        VM.ResizeViewport(e.NewSize.Width, e.NewSize.Height);
    }

    // Прокручиваем карту при перемещении мыши с нажатой кнопкой
    private void MapContainerMouseMove(object sender, MouseEventArgs e)
    {
      if (isViewportAnimating)
        return;

      var leftPressed = e.LeftButton == MouseButtonState.Pressed;
      var rightPressed = e.RightButton == MouseButtonState.Pressed;
      var mousePressed = leftPressed || rightPressed;

      // Measured against mapContainer, the same element used for dragPrevPoint on press.
      var pos = e.GetPosition(mapContainer);

      // Проверяем превышение порога активации (если мы в режиме Ready)
      if (dragState == DragState.Ready && mousePressed)
        if (Math.Abs(pos.X - dragPrevPoint.X) > DragThreshold ||
            Math.Abs(pos.Y - dragPrevPoint.Y) > DragThreshold)
          StartDrag();

      // Если все в порядке, прокручиваем карту
      if (dragState == DragState.Dragging && mousePressed)
      {
        // Shift is previous minus current, so moving the mouse 10 px right passes (-10, 0);
        // updating dragPrevPoint each time keeps the shifts incremental.
        VM.ShiftViewport(Point.Subtract(dragPrevPoint, pos));
        dragPrevPoint = pos;
      }
    }

    public MapImage MapImage { get { return mapImage; } }

    #endregion

    #region Showing adjacent fias  objects

    // Определение указанного объекта и подсвечивание
    private void MapContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (!mapContainer.IsMouseCaptured && !isViewportAnimating)
      {
        if (e.ClickCount == 2)
        {
          var clickPos = e.GetPosition(mapContainer);
          // The true flag marks a double click; the view model handles it only when no recipient
          // set Handled and an object lies under the cursor.
          var msg = new MapClickedMessage(clickPos, true);
          Messenger.Default.Send(msg);
          if (!msg.Handled)
          {
            var mapObj = mapImage.QueryMapObject(clickPos);
            if (mapObj != null)
            {
              VM.HandleMapObjectDoubleClick(mapObj, clickPos);
            }
          }
        }
        else
        {
          // A double-click press does not capture the mouse, so its release is skipped by the
          // left-button-up handler.
          dragPrevPoint = e.GetPosition(mapContainer);
          dragState = DragState.Ready;
          mapContainer.CaptureMouse();
        }
        if (e.ClickCount == 1)
        {
          waitingForSingleClick = true;
        }
      }
    }

    private void MapContainerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (mapContainer.IsMouseCaptured)
      {
        mapContainer.ReleaseMouseCapture();

        if (dragState != DragState.Dragging)  // Был только клик
        {
          var clickPos = e.GetPosition(mapContainer);
          if (waitingForSingleClick && !isViewportAnimating)
          {
            var msg = new MapClickedMessage(clickPos, false);
            Messenger.Default.Send(msg);
            if (!msg.Handled)
            {
              var mapObj = mapImage.QueryMapObject(clickPos);
              // Unlike the double-click path, a null mapObj is passed to the view model as well.
              VM.HandleQueryMapObject(mapObj, clickPos);
            }
          }
          dragState = DragState.None;
        }
        else
          EndDrag();
      }
    }

    #endregion

    #region Scrolling map by mouse

    // Переводим фоновый рисунок в режим прокрутки
    private void StartDrag()
    {
      dragState = DragState.Dragging;

      // Переводим картинку в режим максимальной производительности
      mapImage.Antialiasing = false;
      mapLabelsImage.Antialiasing = false;
      mapLabelsImage.ForceHideLabels = true;
      mapImage.ForceFlatBuildings = true;

      // Меняем курсор
      Cursor = Cursors.ScrollAll;
    }

    // Отключаем режим прокрутки и возвращаем всё, что отключали на время прокрутки
    private void EndDrag()
    {
      dragState = DragState.None;

      mapImage.Antialiasing = true;
      mapLabelsImage.Antialiasing = true;
      mapLabelsImage.ForceHideLabels = false;
      mapImage.ForceFlatBuildings = false;

      Cursor = Cursors.Arrow;

      // Called once per drag rather than on every move.
      VM.OnViewportFixed();
    }

    // Зажали правую кнопку
    private void MapContainerMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Arms a drag as the left button does, but without click counting.
      if (!mapContainer.IsMouseCaptured && !isViewportAnimating)
      {
        dragPrevPoint = e.GetPosition(mapContainer);
        dragState = DragState.Ready;
        mapContainer.CaptureMouse();
      }
    }

    // Отпустим правую кнопку мыши
    private void MapContainerMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (mapContainer.IsMouseCaptured)
      {
        mapContainer.ReleaseMouseCapture();

        var vm = DataContext as MapViewModelBase;

        if (dragState != DragState.Dragging)  // Был только клик
        {
          if (vm != null && !isViewportAnimating)
            if (vm.MapAdsVisible)
              e.GetPosition(mapContainer);

          // A right click without a drag only resets the state.
          dragState = DragState.None;
        }
        else
        {
          EndDrag();
          //Это обязательно, так как если при отжатии находитесь не на квадрате, вызывается контекстное меню
          e.Handled = true;
        }
      }
    }

    public static bool CopyPointToClipboardOnRightClick = false;

    #endregion

    #region Keyboard interface

    private void UserControl_KeyDown(object sender, KeyEventArgs e)
    {
      // Arrow keys accumulate into shift; + and - zoom at once and leave shift zero.
      Vector shift = new Vector();

      if (e.Key == Key.Right)
        shift.X += KeyboardShiftStep;
      else if (e.Key == Key.Left)
        shift.X -= KeyboardShiftStep;
      else if (e.Key == Key.Up)
        shift.Y -= KeyboardShiftStep;
      else if (e.Key == Key.Down)
        shift.Y += KeyboardShiftStep;
      else if (e.Key == Key.OemPlus || e.Key == Key.Add)
      {
        // Zooms one step around the viewport centre.
        VM.AdjustZoom(1, new Point(VM.Viewport.Width / 2, VM.Viewport.Height / 2));
        e.Handled = true;
      }
      else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
      {
        VM.AdjustZoom(-1, new Point(VM.Viewport.Width / 2, VM.Viewport.Height / 2));
        e.Handled = true;
      }

      // Other keys leave Handled unset and keep bubbling.
      if (!shift.Equals(new Vector()))
      {
        VM.ShiftViewport(shift);
        e.Handled = true;
      }
    }
    #endregion
  }
}
