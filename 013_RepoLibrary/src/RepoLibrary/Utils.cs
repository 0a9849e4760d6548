using System;
using System.Windows;
using System.Windows.Media;

namespace RepoLibrary
{
    public static class Utils
    {
        /// <summary>
        /// Штрихи линии по её типу: 0 - сплошная, 1 - штриховая, 2 - пунктирная (cbLineStyle).
        /// </summary>
        public static DoubleCollection GetArrByType(int drawType)
        {
            switch (drawType)
            {
                case 1:
                    return new DoubleCollection { 4, 2 };
                case 2:
                    return new DoubleCollection { 1, 2 };
            }
            return new DoubleCollection();
        }

        /// <summary>
        /// Coordinate as the editor keeps it: on the 0.5 px grid that the arrow keys move by.
        /// Applying it again gives the same value, so a file saved from the editor loads unchanged.
        /// </summary>
        public static float GetWildCoord(float coord)
        {
            return (float)(Math.Round(coord * 2, MidpointRounding.AwayFromZero) / 2);
        }

        /// <summary>
        /// Coordinate as shown to the user: rounded to hundredths.
        /// </summary>
        public static float GetNormal(float coord)
        {
            return (float)Math.Round(coord, 2, MidpointRounding.AwayFromZero);
        }

        public static double GetNormal(double coord)
        {
            return Math.Round(coord, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Orders the corners so that (x0, y0) is the top-left one and (x1, y1) the bottom-right.
        /// </summary>
        public static void Normalize(ref float x0, ref float y0, ref float x1, ref float y1)
        {
            if (x0 > x1) { float t = x0; x0 = x1; x1 = t; }
            if (y0 > y1) { float t = y0; y0 = y1; y1 = t; }
        }

        public static void Normalize(ref double x0, ref double y0, ref double x1, ref double y1)
        {
            if (x0 > x1) { double t = x0; x0 = x1; x1 = t; }
            if (y0 > y1) { double t = y0; y0 = y1; y1 = t; }
        }

        /// <summary>
        /// Freezes the brushes, transforms and other freezables set on the element and on every
        /// element below it, so the page can be handed to the printing thread.
        /// </summary>
        public static void FreezeDeep(DependencyObject obj)
        {
            if (obj == null) return;
            LocalValueEnumerator values = obj.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                Freezable f = values.Current.Value as Freezable;
                if (f != null && !f.IsFrozen && f.CanFreeze)
                    f.Freeze();
            }
            if (obj is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                    FreezeDeep(VisualTreeHelper.GetChild(obj, i));
            }
        }
    }
}
