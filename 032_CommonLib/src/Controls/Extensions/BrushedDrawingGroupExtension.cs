/*
 * Yields a deep copy of DrawingGroup in which each top-level GeometryDrawing takes Brush and Pen,
 * leaving the shared source group and nested groups unchanged.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;

namespace CommonLib.Controls.Extensions;

public class BrushedDrawingGroupExtension : MarkupExtension
{
    public DrawingGroup DrawingGroup { get; set; }

    public Brush Brush { get; set; }
    public Pen? Pen { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var result = DrawingGroup.Clone();
        foreach (var drawing in result.Children)
        {
            if (drawing is GeometryDrawing geoDrawing)
            {
                geoDrawing.Brush = Brush;
                geoDrawing.Pen = Pen;
            }
        }
        return result;
    }
}
