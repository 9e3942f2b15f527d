using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;

namespace Belvefen.Drawing.Packages
  {
  /// <summary>
  /// Values are never persisted here; the registration loop walks every member, so adding one
  /// without a case in ToCommandID makes registration throw.
  /// </summary>
  [CLSCompliant (false)]
  public enum ControlID : uint
    {
    ZoomIn = 0,
    ZoomOut,
    CenterSelection,
    ZoomLevel,
    Group,
    Ungroup,
    MakeActiveGroup,
    ExitActiveGroup,
    SnapPointsToGrid,
    EditPoints,
    ApplyTransformation,
    ReversePoints,
    JoinNextFigure,
    ConvertToPath,
    JoinShapes,
    SplitPath,
    ExitCreate,
    ExitEditPoints,
    DeletePoint,
    AddLines,
    AddSplines,
    ClosedFigure,
    LineSegment,
    BezierSegment,
    StartSegment,
    BringForward,
    SendBackward,
    BringToFront,
    SendToBack,
    ActiveGroup
    }

  /// <summary>
  /// Wraps an OleMenuCommand so handlers can tell which button fired by ControlID rather than by
  /// comparing CommandID pairs.
  /// </summary>
  [CLSCompliant (false)]
  public sealed class CustomCommand : OleMenuCommand
    {
    private readonly ControlID _controlId;

    /// <summary>
    /// BringToFront and SendToBack map to the shared designer commands in StandardCommands, not to
    /// the guidObjects group, so they route through the standard command set.
    /// </summary>
    private static CommandID ToCommandID (ControlID controlId)
      {
      switch (controlId)
        {
        case ControlID.ZoomIn             : return Commands.ZoomIn;
        case ControlID.ZoomOut            : return Commands.ZoomOut;
        case ControlID.CenterSelection    : return Commands.CenterSelection;
        case ControlID.ZoomLevel          : return Commands.ZoomLevel;
        case ControlID.Group              : return Commands.Group;
        case ControlID.Ungroup            : return Commands.Ungroup;
        case ControlID.MakeActiveGroup    : return Commands.MakeActiveGroup;
        case ControlID.ExitActiveGroup    : return Commands.ExitActiveGroup;
        case ControlID.SnapPointsToGrid   : return Commands.SnapPointsToGrid;
        case ControlID.EditPoints         : return Commands.EditPoints;
        case ControlID.ApplyTransformation: return Commands.ApplyTransformation;
        case ControlID.ReversePoints      : return Commands.ReversePoints;
        case ControlID.JoinNextFigure     : return Commands.JoinNextFigure;
        case ControlID.ConvertToPath      : return Commands.ConvertToPath;
        case ControlID.JoinShapes         : return Commands.JoinShapes;
        case ControlID.SplitPath          : return Commands.SplitPath;
        case ControlID.ExitCreate         : return Commands.ExitCreate;
        case ControlID.ExitEditPoints     : return Commands.ExitEditPoints;
        case ControlID.DeletePoint        : return Commands.DeletePoint;
        case ControlID.AddLines           : return Commands.AddLines;
        case ControlID.AddSplines         : return Commands.AddSplines;
        case ControlID.ClosedFigure       : return Commands.ClosedFigure;
        case ControlID.LineSegment        : return Commands.LineSegment;
        case ControlID.BezierSegment      : return Commands.BezierSegment;
        case ControlID.StartSegment       : return Commands.StartSegment;
        case ControlID.BringForward       : return Commands.BringForward;
        case ControlID.SendBackward       : return Commands.SendBackward;
        case ControlID.BringToFront       : return StandardCommands.BringToFront;
        case ControlID.SendToBack         : return StandardCommands.SendToBack;
        case ControlID.ActiveGroup        : return Commands.ActiveGroup;
        // Reached only for a ControlID value with no case above; during registration this aborts
        // the remaining AddCommand calls.
        default                           : throw new ArgumentOutOfRangeException ("controlId", "Unknown value: " + controlId);
        }
      }

    // this constructor for commands with no special status or arg handling
    public CustomCommand (ControlID controlId, EventHandler invokeHandler)
      : this (controlId, invokeHandler, null)
      {
      }

    /// <summary>
    /// The status handler is passed as the before-query-status callback and the change handler
    /// stays null, matching the base constructor order.
    /// </summary>
    public CustomCommand (ControlID controlId, EventHandler invokeHandler, EventHandler beforeQueryStatus)
      : base (invokeHandler, null, beforeQueryStatus, ToCommandID (controlId))
      {
      // Kept separately because the base class exposes only the CommandID, which for BringToFront
      // and SendToBack lies outside this package's group.
      _controlId = controlId;
      }

    // read-only properties

    public ControlID ControlID
      {
      get {return _controlId;}
      }
    }
  }
