using System.ComponentModel.Design;

namespace Belvefen.Drawing.Packages
  {
  /// <summary>
  /// Every command the add-in exposes pairs the guidObjects group with one numeric id from
  /// CommandIds, so a button and its handler meet only when both sides build the same pair.
  /// </summary>
  public static class Commands /* static so no need to use "@ 'Commands.name'"! */
    {
    /// <summary>
    /// The uint id is cast to int for CommandID; values stay small hex constants, so the cast never
    /// changes the number, e.g. 0x2013 stays 8211.
    /// </summary>
    internal static CommandID Create (uint id)
      {
      return new CommandID (GuidList.guidObjects, (int) id);
      }

    /// <summary>
    /// These are static fields, not constants, so each pair is built once when the class is first
    /// touched and then shared by every caller.
    /// </summary>
    public static CommandID ZoomIn             = Create (CommandIds.ZoomIn);
    public static CommandID ZoomOut            = Create (CommandIds.ZoomOut);
    public static CommandID CenterSelection    = Create (CommandIds.CenterSelection);
    public static CommandID ZoomLevel          = Create (CommandIds.ZoomLevel);
    public static CommandID ZoomLevelGetList   = Create (CommandIds.ZoomLevelGetList);
    /// <summary>
    /// ShowGrid has no ControlID entry, so no CustomCommand is registered for it through the enum
    /// loop.
    /// </summary>
    public static CommandID ShowGrid           = Create (CommandIds.ShowGrid);
    public static CommandID SnapPointsToGrid   = Create (CommandIds.SnapPointsToGrid);
    public static CommandID BringForward       = Create (CommandIds.BringForward);
    public static CommandID SendBackward       = Create (CommandIds.SendBackward);
    public static CommandID Group              = Create (CommandIds.Group);
    public static CommandID Ungroup            = Create (CommandIds.Ungroup);
    /// <summary>
    /// ActiveGroup and ZoomLevel each have a matching GetList id; the drop-down asks the GetList
    /// command for its items and the main command for the current value.
    /// </summary>
    public static CommandID ActiveGroup        = Create (CommandIds.ActiveGroup);
    public static CommandID ActiveGroupGetList = Create (CommandIds.ActiveGroupGetList);
    public static CommandID EditPoints         = Create (CommandIds.EditPoints);
    public static CommandID ApplyTransformation= Create (CommandIds.ApplyTransformation);
    public static CommandID ReversePoints      = Create (CommandIds.ReversePoints);
    public static CommandID ConvertToPath      = Create (CommandIds.ConvertToPath);
    public static CommandID JoinShapes         = Create (CommandIds.JoinShapes);
    public static CommandID SplitPath          = Create (CommandIds.SplitPath);
    public static CommandID MakeActiveGroup    = Create (CommandIds.MakeActiveGroup);
    public static CommandID ExitActiveGroup    = Create (CommandIds.ExitActiveGroup);
    public static CommandID ExitCreate         = Create (CommandIds.ExitCreate);
    public static CommandID ExitEditPoints     = Create (CommandIds.ExitEditPoints);
    public static CommandID DeletePoint        = Create (CommandIds.DeletePoint);
    public static CommandID JoinNextFigure     = Create (CommandIds.JoinNextFigure);
    public static CommandID LineSegment        = Create (CommandIds.LineSegment);
    public static CommandID BezierSegment      = Create (CommandIds.BezierSegment);
    public static CommandID StartSegment       = Create (CommandIds.StartSegment);
    public static CommandID ClosedFigure       = Create (CommandIds.ClosedFigure);
    public static CommandID AddLines           = Create (CommandIds.AddLines);
    public static CommandID AddSplines         = Create (CommandIds.AddSplines);
    }
  }
