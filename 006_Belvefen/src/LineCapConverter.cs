/*
 * Converts between LineCapCode and GDI+ LineCap by matching the ten member names in each
 * direction, falling back to Flat for any value not listed.
 */
using GdiLineCap=System.Drawing.Drawing2D.LineCap;sealed class LineCapConverter{LineCapConverter(){}internal static GdiLineCap ToLineCap(LineCapCode code){switch(code){
 case LineCapCode.ArrowAnchor:return GdiLineCap.ArrowAnchor;
 case LineCapCode.Custom:return GdiLineCap.Custom;
 case LineCapCode.DiamondAnchor:return GdiLineCap.DiamondAnchor;
 case LineCapCode.Flat:return GdiLineCap.Flat;
 case LineCapCode.NoAnchor:return GdiLineCap.NoAnchor;
 case LineCapCode.Round:return GdiLineCap.Round;
 case LineCapCode.RoundAnchor:return GdiLineCap.RoundAnchor;
 case LineCapCode.Square:return GdiLineCap.Square;
 case LineCapCode.SquareAnchor:return GdiLineCap.SquareAnchor;
 case LineCapCode.Triangle:return GdiLineCap.Triangle;
 }return GdiLineCap.Flat;}
/// <summary>
/// Because code starts as Flat, any GDI+ cap without a case below, such as AnchorMask, converts to
/// Flat, the same fallback ToLineCap uses.
/// </summary>
internal static LineCapCode ToCapCode(GdiLineCap cap){LineCapCode code=LineCapCode.Flat;switch(cap){
 case GdiLineCap.ArrowAnchor:code=LineCapCode.ArrowAnchor;break;
 case GdiLineCap.Custom:code=LineCapCode.Custom;break;
 case GdiLineCap.DiamondAnchor:code=LineCapCode.DiamondAnchor;break;
 case GdiLineCap.Flat:code=LineCapCode.Flat;break;
 case GdiLineCap.NoAnchor:code=LineCapCode.NoAnchor;break;
 case GdiLineCap.Round:code=LineCapCode.Round;break;
 case GdiLineCap.RoundAnchor:code=LineCapCode.RoundAnchor;break;
 case GdiLineCap.Square:code=LineCapCode.Square;break;
 case GdiLineCap.SquareAnchor:code=LineCapCode.SquareAnchor;break;
 case GdiLineCap.Triangle:code=LineCapCode.Triangle;break;
 }return code;}
 }
